using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using QUAVIVIK.Logic;
using QUAVIVIK.Resources;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Page = QUAVIVIK.Logic.Page;

namespace QUAVIVIK.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings : ContentPage
    {
        //A collection of all supported Languages
        public ObservableCollection<Language> Languages { get; }
        /// <summary>
        /// Filled by RepopulateList with one entry per start page, in the order the main menu also
        /// checks its names.
        /// </summary>
        public ObservableCollection<Page> StartupPages { get; }

        //ctor
        public Settings()
        {
             // The named labels and pickers exist only after this call, so it has to run before
             // any of them is touched.
             InitializeComponent();
             label_settings_title.Text = AppResources.settings_title;
             label_settings_lang.Text = AppResources.settings_lang+":";
             label_settings_startpage.Text = AppResources.settings_startpage+":";
             StartupPages = new ObservableCollection<Page>();

             //Populate langueages
             Languages = new ObservableCollection<Language>
             {
                 new Language { DisplayName = "English", ShortName = "en"},
                 new Language { DisplayName = "German", ShortName = "de"},
                 new Language { DisplayName = "Chinese (Simple)", ShortName = "zh"}
             };

             //Set our data context
             BindingContext = this;

             //select the current application language in the picker
             int i = 0;
             // No match leaves the picker unselected; with several matches the last one wins.
             foreach (var item in Languages)
             {
                 if (item.ShortName ==
                     CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName)
                 {
                     // This runs before the change handler is attached, so selecting the current
                     // language here neither saves it nor resends the menu notice.
                     PickerLanguages.SelectedIndex = i;
                 }

                 i++;

             }

             //Apply the selected language if the picker changes
             PickerLanguages.SelectedIndexChanged += (sender, e) =>
             {
                 // get the Language object for the picked entry
                 var pickLanguage = Languages[PickerLanguages.SelectedIndex];

                 //try to change language in our app
                 //if changing the culture fails, the existing language is kept
                 try
                 {
                     //create the culture for the selected language
                     CultureInfo ci = new CultureInfo(pickLanguage.ShortName);
                     //apply our new language on the app resources
                     AppResources.Culture =  ci;
                     //apply our new language on the application system level
                     CrossMultilingual.Current.CurrentCultureInfo = ci;
                     //cache our changed languages on the mobile phone for startup
                     CacheHandler oHandler = new CacheHandler();
                     // The saved value is the two-letter code, which is what the language loop
                     // compares against on startup.
                     oHandler.SaveToCache("cfg_startup_lang", pickLanguage.ShortName, 10000);
                 }
                 catch (Exception)
                 {
                 }

                 //lets notify our MenuItem which is responsible for update MainMenu items and TitleNames
                 MessagingCenter.Send(new MenuNotifiy(), MenuNotifiy.Key);
                 // AppResources now reads the new culture, so every visible text is read again
                 // here.
                 Title = AppResources.nav_settings;

                 label_settings_title.Text = AppResources.settings_title;
                 label_settings_lang.Text = AppResources.settings_lang+":";
                 label_settings_startpage.Text = AppResources.settings_startpage+":";
                 // Rebuilds the start page names in the new language and keeps the index that was
                 // selected.
                 RepopulateList();
                 
                 // Setting ItemsSource again makes the picker show the freshly translated display
                 // names.
                 PickerStartPage.ItemsSource = StartupPages;
             };

             //Startup Page
             RepopulateList();  //Populating StartupPages Instances

             CacheHandler cacheHandler = new CacheHandler();
             // Holds a page's SystemName, such as "rooms", written by the start page handler
             // below.
             string cachedResult = cacheHandler.GetStringFromCache("cfg_startup_page", true);


             //Select the cached start page if one has been set before
             if (!string.IsNullOrEmpty(cachedResult))
             {
                 // A cached name that matches no entry leaves the picker unselected.
                 int position = 0;
                 foreach (Page item in StartupPages)
                 {
                     if (item.SystemName == cachedResult)
                     {
                         PickerStartPage.SelectedIndex = position;
                     }
                     position++;
                 }
             }
             else
             {
                 // With nothing cached, entry 0 ("home") is selected before the handler is
                 // attached, so nothing gets saved.
                 PickerStartPage.SelectedIndex = 0;
             }

             //Selection Handler for Startpage
             PickerStartPage.SelectedIndexChanged += (sender, e) =>
             {
                 // Clearing the list in RepopulateList can raise this event with index -1 or an
                 // empty list; this check keeps the indexer from failing then.
                 if (StartupPages.Count > 0 && PickerStartPage.SelectedIndex >= 0)
                 {
                     var selectedPage = StartupPages[PickerStartPage.SelectedIndex];
                     CacheHandler oHandler = new CacheHandler();
                     oHandler.SaveToCache("cfg_startup_page", selectedPage.SystemName, 10000);
                 }
             };
        }

        public void RepopulateList()
        {
            // The index is read before Clear, because Clear can reset it to -1.
            int beforeIndex = PickerStartPage.SelectedIndex;


            // Entries are removed and added again instead of being replaced, so the collection
            // object stays the same for the binding.
            StartupPages.Clear();
            List<Page> allPages = new List<Page>();
            allPages.Add(new Page { SystemName = "home", DisplayName = AppResources.nav_home });
            allPages.Add(new Page { SystemName = "lectures", DisplayName = AppResources.nav_lectures });
            allPages.Add(new Page { SystemName = "rooms", DisplayName = AppResources.nav_rooms });
            allPages.Add(new Page { SystemName = "cafeteria", DisplayName = AppResources.nav_cafeteria });
            allPages.Add(new Page { SystemName = "events", DisplayName = AppResources.nav_events });
            allPages.Add(new Page { SystemName = "contactpersons", DisplayName = AppResources.nav_contactpersons });
            allPages.Add(new Page { SystemName = "misc", DisplayName = AppResources.nav_misc });


            allPages.ForEach(x => { StartupPages.Add(x); });

            // Both languages use the same list order, so the same index still picks the same
            // SystemName, for example 2 is "rooms".
            PickerStartPage.SelectedIndex = beforeIndex;
        }
    }
}
