using System;

namespace QUAVIVIK.Logic.MainMenu
{
    public class MainMenuMenuItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        //the page created when the entry is chosen
        public Type TargetType { get; set; }
    }
}
