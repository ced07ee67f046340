/*
 * Chooses which page the master-detail shell shows and swaps it when the menu is used. At
 * construction it reads the cached start-page key and sets the matching page, wrapped in a
 * NavigationPage, as Detail. It then hooks menu selection, so each picked item replaces Detail
 * with a new instance of that item's page type.
 */
using System;
using QUAVIVIK.Logic;
using QUAVIVIK.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QUAVIVIK.Views.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenu : MasterDetailPage
    {
        //ctor
        public MainMenu()
        {
            //init components
            InitializeComponent();
            CacheHandler oHandler = new CacheHandler();
            // The keys compared below are the same SystemName values the Settings page stores
            // under this cache key.
            string cachedStartpage = oHandler.GetStringFromCache("cfg_startup_page", true);

            if (!string.IsNullOrEmpty(cachedStartpage))
            {
                // Comparison is exact and case-sensitive; a non-empty key matching none of these
                // leaves Detail unassigned by this constructor.
                if (cachedStartpage == "home")
                {
                    Detail = new NavigationPage(new Pages.Home() {Title = AppResources.nav_home});
                }else if (cachedStartpage == "lectures")
                {
                    Detail = new NavigationPage(new Pages.Lectures() {Title = AppResources.nav_lectures});
                }else if (cachedStartpage == "rooms")
                {
                    Detail = new NavigationPage(new Pages.Rooms() {Title = AppResources.nav_rooms});
                }else if (cachedStartpage == "cafeteria")
                {
                    Detail = new NavigationPage(new Pages.Cafeteria() {Title = AppResources.nav_cafeteria});
                }else if (cachedStartpage == "events")
                {
                    Detail = new NavigationPage(new Pages.Events() {Title = AppResources.nav_events});
                }else if (cachedStartpage == "contactpersons")
                {
                    Detail = new NavigationPage(new Pages.ContactPersons() {Title = AppResources.nav_contactpersons});
                }else if (cachedStartpage == "misc")
                {
                    Detail = new NavigationPage(new Pages.Misc() {Title = AppResources.nav_misc});
                }
                
            }
            else
            {
                Detail = new NavigationPage(new Pages.Home() {Title = AppResources.nav_home});
            }

            // Subscribed only after the initial Detail is chosen, so menu picks always replace the
            // start page.
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
        }

        //Event triggered when users select an item from the MainMenu
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as Logic.MainMenu.MainMenuMenuItem;
            // Clearing SelectedItem at the end of this handler raises the event again with null,
            // which returns here.
            if (item == null)
                return;

            // TargetType needs a parameterless constructor and must derive from Page, or this line
            // throws.
            var page = (Xamarin.Forms.Page) Activator.CreateInstance(item.TargetType);
            page.Title = item.Title;

            // set the new view to Detail (NavigationPage as View since we nest it from Master)
            Detail = new NavigationPage(page);
            IsPresented = false; //hide master view

            //deselect item
            MasterPage.ListView.SelectedItem = null;
        }
    }
}
