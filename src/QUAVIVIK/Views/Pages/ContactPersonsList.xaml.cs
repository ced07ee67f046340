/*
 * Shows the contact persons the caller passes in under a search-result heading, and opens a detail
 * page for whichever entry the user taps.
 */
using QUAVIVIK.Logic;
using QUAVIVIK.Resources;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QUAVIVIK.Views.Pages
{
    /// <summary>
    /// Contact person page 
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPersonsList : ContentPage
    {
        public ContactPersonsList(List<ContactPerson> oList)
        {
            InitializeComponent();
            Title = AppResources.x_SearchResult;
            labelListTitle.Text = AppResources.x_SearchResult;
            oPersonList.ItemsSource = oList;
            oPersonList.ItemTapped += OPersonList_ItemTapped;
        }
        private void OPersonList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast holds because the list's items come only from the constructor's list.
            ContactPerson oSelected = ((ContactPerson)e.Item);
            // The push is not awaited, so the handler returns before navigation finishes.
            Navigation.PushAsync(new ContactPersonsDetail(oSelected));
        }
    }
}
