/*
 * Picks the UI culture at startup from a cached language name, falling back to the device culture
 * when none is stored, then shows the main menu; the lifecycle hooks do nothing.
 */
using QUAVIVIK.Logic;
using QUAVIVIK.Resources;
using QUAVIVIK.Views.Menu;
using Newtonsoft.Json;
using Plugin.Multilingual;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QUAVIVIK
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            CacheHandler cache = new CacheHandler();

            string lang = cache.GetStringFromCache("cfg_startup_lang", true);

            if (string.IsNullOrEmpty(lang)) // cache leer benutze system preset
            {
                AppResources.Culture = CrossMultilingual.Current.DeviceCultureInfo;
            }
            else // von cache setzen
            {
                // An unrecognised culture name here throws CultureNotFoundException and stops app
                // construction.
                AppResources.Culture = new CultureInfo(lang);
                CrossMultilingual.Current.CurrentCultureInfo = AppResources.Culture;
            }

            // The menu is created only after the culture is set, so resource strings it reads
            // while being built use the chosen language.
            MainPage = new MainMenu();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
