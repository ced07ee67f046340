namespace QUAVIVIK.Logic
{
    //a page that can be chosen as start page
    public class Page
    {
        //the name saved in the cache, such as "rooms"
        public string SystemName { get; set; }
        public string DisplayName { get; set; }
    }
}
