/*
 * Sets up the home page by filling the title, two logo images loaded from embedded resources and
 * two labels with resource strings, once the controls defined in XAML exist.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;

namespace QUAVIVIK.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Home : ContentPage
    {

        public Home()
        {
            // This call must come first, because the named controls used below are only assigned
            // inside it.
            InitializeComponent();
            this.Title = QUAVIVIK.Resources.AppResources.nav_home;

            imageHomeWelsazoLogo.Source = ImageSource.FromResource("QUAVIVIK.Resources.WELSAZO_Logo.png");
            imageHomeAstaLogo.Source = ImageSource.FromResource("QUAVIVIK.Resources.AStA_Logo.png");

            label_home_msg.Text = QUAVIVIK.Resources.AppResources.home_text_welcome;
            label_home_cooperation.Text = QUAVIVIK.Resources.AppResources.home_text_cooperation;
        }
    }
}
