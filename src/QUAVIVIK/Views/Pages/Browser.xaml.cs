/*
 * Page that shows a given address in an embedded web view with back and forward buttons and can
 * pass that same address to the device's default browser.
 */
#pragma warning disable RCS1213 // Remove unused member declaration.
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QUAVIVIK.Resources;

namespace QUAVIVIK.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Browser : ContentPage
    {
        private readonly string _webseite;

        public Browser(string title, string webseite)
        {
            InitializeComponent();

            Title = title;
            btnGoBack.Text = "<-";
            btnGoForward.Text = "->";
            btnToBrowser.Text = AppResources.misc_browser_button_tobrowser;
            webView.Source = webseite;

            // Kept so the browser button opens the starting address, not whatever page the user
            // has navigated to since.
            _webseite = webseite;
        }

        void OnGoBackClicked(object sender, EventArgs args)
        {
            webView.GoBack();
        }

        void OnGoForwardClicked(object sender, EventArgs args)
        {
            webView.GoForward();
        }

        void DefaultBrowserOpen(object sender, EventArgs args)
        {
            // An address that isn't an absolute URI makes the Uri constructor throw here.
            Device.OpenUri(new Uri(_webseite));

        }
    }
}
