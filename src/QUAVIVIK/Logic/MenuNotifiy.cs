namespace QUAVIVIK.Logic
{
    /// <summary>
    /// Sender of the MessagingCenter message that tells the main menu to rebuild its entries.
    /// </summary>
    public class MenuNotifiy
    {
        public const string Key = "MenuNotifiy";
    }
}
