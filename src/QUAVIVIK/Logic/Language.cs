namespace QUAVIVIK.Logic
{
    public class Language
    {
        public string DisplayName { get; set; }
        //the two-letter culture name, such as "de"
        public string ShortName { get; set; }
    }
}
