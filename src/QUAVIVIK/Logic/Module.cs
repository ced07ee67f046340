namespace QUAVIVIK.Logic
{
    public class Module
    {
        public string ModuleNumber { get; set; }
        //the module's lecture titles, one per line
        public string DisplayName { get; set; }
    }
}
