/*
 * Drives the misc page on a test phone: table rows open a web page inside the app or hand an
 * address to the device. Links follow the chosen language. The in-app browser forwards its back
 * button to the web view and can pass its address on to the device.
 */
using System;
using QUAVIVIK.Views.Pages;
using Xamarin.Forms;
using Xunit;

namespace QUAVIVIK.Tests
{
    public class MiscTests
    {
        /// <summary>
        /// Selects a table row through the table's model, waits for the page to settle, and returns
        /// the new page's title followed by the web view's address.
        /// </summary>
        private static string OpenCell(Phone oPhone, int nSection, int nRow)
        {
            oPhone.Find<TableView>("table_misk").Model.RowSelected(nSection, nRow);
            Assert.True(oPhone.Screen.Settle());
            string strAddress = ((UrlWebViewSource)oPhone.Find<WebView>("webView").Source).Url;
            return oPhone.Screen.CurrentPage.Title + " " + strAddress;
        }

        [Fact]
        public void LinksOpenTheBrowserWithTheAddressOfTheLanguage()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 7");
                // The table has five sections.
                Assert.Equal(5, oPhone.Find<TableView>("table_misk").Root.Count);
                Assert.Equal("Opening hours https://en.university.example/campus-service/library/", OpenCell(oPhone, 1, 1));
                oPhone.Do("back");
                Assert.Equal("Moodle https://moodle.university.example/", OpenCell(oPhone, 2, 1));
                oPhone.Do("back");
                // This row opens nothing in the app; its PDF address goes to the device instead.
                oPhone.Find<TableView>("table_misk").Model.RowSelected(0, 1);
                Assert.Equal(new Uri("https://studentunion.example/images/West-PDF/WEST_aktuell.pdf"), oPhone.Platform.OpenedUris[0]);

                oPhone.Do("menu 8");
                // Picker index 1 switches to German, and the same row then leads to the German
                // page.
                oPhone.Pick("PickerLanguages", 1);
                oPhone.Do("menu 7");
                Assert.Equal("Öffnungszeiten https://www.university.example/campus-service/bibliothek/", OpenCell(oPhone, 1, 1));
            }
        }

        [Fact]
        public void BrowserFollowsTheWebViewAndHandsTheAddressToTheDevice()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 7");
                // Section 4, row 0 opens the in-app browser.
                OpenCell(oPhone, 4, 0);
                Assert.IsType<Browser>(oPhone.Screen.CurrentPage);
                WebView oWebView = oPhone.Find<WebView>("webView");
                // Going back stays disabled until the web view reports a page to go back to.
                Assert.False(oPhone.Find<Button>("btnGoBack").IsEnabled);
                // The web view's renderer tells when there is a page to go back to.
                ((IWebViewController)oWebView).CanGoBack = true;
                bool bWentBack = false;
                ((IWebViewController)oWebView).GoBackRequested += (sender, e) => bWentBack = true;
                oPhone.Tap("btnGoBack");
                Assert.True(bWentBack);

                // The browser button hands the address to the device, which records it in
                // OpenedUris.
                oPhone.Tap("btnToBrowser");
                Assert.Equal(new Uri("https://www.facebook.com/ExampleUniversity"), oPhone.Platform.OpenedUris[0]);
            }
        }
    }
}
