/*
 * Checks how the app starts: the saved language and start page, the menu, the home page, and the
 * settings that change both. The saved choices are written to the cache directly or through the
 * settings page. Start then restarts the app on the same data.
 */
using System.Collections.Generic;
using System.Linq;
using QUAVIVIK.Logic;
using QUAVIVIK.Logic.MainMenu;
using QUAVIVIK.Resources;
using QUAVIVIK.Views.Menu;
using QUAVIVIK.Views.Pages;
using Xamarin.Forms;
using Xunit;

namespace QUAVIVIK.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The current page sits inside the main menu's detail, so its grandparent is the main
        /// menu. The main menu's master holds the list of menu items.
        /// </summary>
        private static List<string> MenuTitles(Phone oPhone)
        {
            ListView oList = ((MainMenuMaster)((MainMenu)oPhone.Screen.CurrentPage.Parent.Parent).Master).ListView;
            return ((IEnumerable<MainMenuMenuItem>)oList.ItemsSource).Select(x => x.Title).ToList();
        }

        [Fact]
        public void StartUsesTheSavedLanguageAndStartPage()
        {
            using (Phone oPhone = new Phone())
            {
                Assert.IsType<Home>(oPhone.Screen.CurrentPage);
                Assert.Equal("Home", oPhone.Screen.CurrentPage.Title);

                CacheHandler oCache = new CacheHandler();
                // A lifetime of 10000 keeps the entries valid, so the restart below reads both of
                // them.
                oCache.SaveToCache("cfg_startup_lang", "de", 10000);
                oCache.SaveToCache("cfg_startup_page", "events", 10000);
                oPhone.Start();

                Assert.IsType<Events>(oPhone.Screen.CurrentPage);
                Assert.Equal("Veranstaltungen", oPhone.Screen.CurrentPage.Title);
                Assert.Equal("Kommende Veranstaltungen", oPhone.Find<Label>("labelEventsTitle").Text);
                // The menu entries are translated as well, not only the page.
                Assert.Equal("Startseite", MenuTitles(oPhone)[0]);
            }
        }

        [Fact]
        public void MenuOpensTheChosenPageAndCloses()
        {
            using (Phone oPhone = new Phone())
            {
                Assert.Equal(new[] { "Home", "Lectures", "Rooms", "Cafeteria", "Events", "Contact persons", "Misc", "Settings" }, MenuTitles(oPhone));
                // The first command opens the menu and the second picks the seventh entry, after
                // which the menu is closed again.
                oPhone.Do("menu", "menu 7");

                Assert.IsType<Misc>(oPhone.Screen.CurrentPage);
                Assert.Equal("Misc", oPhone.Screen.CurrentPage.Title);
                Assert.False(((MainMenu)oPhone.Screen.CurrentPage.Parent.Parent).IsPresented);
            }
        }

        [Fact]
        public void HomeShowsTheTextsAndBothLogos()
        {
            using (Phone oPhone = new Phone())
            {
                Assert.Equal(AppResources.home_text_welcome, oPhone.Find<Label>("label_home_msg").Text);
                Assert.Equal(AppResources.home_text_cooperation, oPhone.Find<Label>("label_home_cooperation").Text);
                foreach (string strLogo in new[] { "imageHomeAstaLogo", "imageHomeWelsazoLogo" })
                    Assert.NotNull(((IStreamImageSource)oPhone.Find<Image>(strLogo).Source).GetStreamAsync().Result);
            }
        }

        [Fact]
        public void SettingsSwitchTheLanguageAtOnceAndKeepBothChoices()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 8");
                // Picker index 1 is German, and the page, the menu and the pickers change without
                // a restart.
                oPhone.Pick("PickerLanguages", 1);

                Assert.Equal("Einstellungen", oPhone.Screen.CurrentPage.Title);
                Assert.Equal("Sprache:", oPhone.Find<Label>("label_settings_lang").Text);
                Assert.Equal("Vorlesungen", MenuTitles(oPhone)[1]);
                Assert.Equal("Räume", oPhone.Find<Picker>("PickerStartPage").Items[2]);

                // The start-page picker follows the menu order, so index 5 is contact persons, the
                // page shown after the restart.
                oPhone.Pick("PickerStartPage", 5);
                oPhone.Start();

                Assert.IsType<ContactPersons>(oPhone.Screen.CurrentPage);
                Assert.Equal("Ansprechpartner", oPhone.Screen.CurrentPage.Title);
            }
        }
    }
}
