/*
 * Loads a directory of contact persons in the background and offers three ways to filter it, each
 * opening a ContactPersonsList page with the matches. The constructor localizes the texts, wires
 * the buttons and starts DownloadContactPersonListAsync. That method hides the search controls
 * behind a spinner, then reads three cache entries: the key list, the responsibility list and the
 * per-person data. It downloads whichever entries are missing and caches them. The click handlers
 * filter only m_oContactPersonData, so what they find depends on how far loading got.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using QUAVIVIK.Logic;
using QUAVIVIK.Resources;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QUAVIVIK.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPersons : ContentPage
    {
        /// <summary>
        /// Keys of the contact persons, read from the list payload; the loop below uses them to
        /// request each person's record when no cached person data exists.
        /// </summary>
        List<string> m_oContactPersons = new List<string>();
        /// <summary>
        /// Entries offered by the responsibility picker once loading has finished.
        /// </summary>
        List<string> m_oResponsibilites = new List<string>();
        /// <summary>
        /// Full records that all three searches filter; filled either by one request per key or
        /// from the cached "contact_data" JSON in one step.
        /// </summary>
        List<ContactPerson> m_oContactPersonData = new List<ContactPerson>();


        public ContactPersons()
        {
            this.InitializeComponent();

            // Texts come from AppResources, so the page follows the app's localization rather than
            // fixed strings.
            label_loading.Text = AppResources.x_Loading;
            label_persons_search.Text = AppResources.contact_person_label_search;
            label_addional_responsibilites.Text = AppResources.contact_person_label_selectAddionalResponsibilites;
            label_by_category.Text = AppResources.contac_persons_label_view_all;
            oSearchEdit.Placeholder = AppResources.contact_person_name;
            btnFindPerson.Text = AppResources.x_Go;
            btnFindByResponsibility.Text = AppResources.x_Go;
            btnListTechnic.Text = AppResources.contact_person_btn_view_all_tech;
            btnListEconomy.Text = AppResources.contact_person_btn_view_all_economy;
            btnListAdministration.Text = AppResources.contact_persons_btn_view_all_employees_tech;


            btnFindPerson.Clicked += BtnFindPerson_Clicked;
            btnFindByResponsibility.Clicked += BtnFindByResponsibility_Clicked;
            btnListTechnic.Clicked += BtnListTechnic_Clicked;
            btnListEconomy.Clicked += BtnListEconomy_Clicked;
            btnListAdministration.Clicked += BtnListAdministration_Clicked;

            // Returns right after hiding the controls and queuing the background work, so the
            // constructor does not wait for cache or network.
            DownloadContactPersonListAsync();
        }

        private void BtnListAdministration_Clicked(object sender, EventArgs e)
        {
            FindByFaculty("Verwaltung");
        }

        private void BtnListEconomy_Clicked(object sender, EventArgs e)
        {
            FindByFaculty("Wirtschaft");
        }

        private void BtnListTechnic_Clicked(object sender, EventArgs e)
        {
            FindByFaculty("Technik");
        }

        /// <summary>
        /// Both sides are lowercased and compared as substrings, so "Technik" also matches a
        /// Faculty value such as "Fakultät Technik". An empty result shows an alert instead of
        /// opening an empty list page.
        /// </summary>
        private void FindByFaculty(string strFaculty)
        {
            var oTemp = m_oContactPersonData.Where(x => x.Faculty.ToLower().Contains(strFaculty.ToLower())).ToList();
            if (oTemp.Count == 0)
            {

                DisplayAlert(AppResources.x_error,
                             AppResources.contact_person_not_found,
                             AppResources.x_ok);
                return;
            }
            Navigation.PushAsync(new ContactPersonsList(oTemp));
        }

        private void BtnFindByResponsibility_Clicked(object sender, EventArgs e)
        {
            // Without a selection there is nothing to match, so the click is ignored and no alert
            // is shown.
            if (oSelectResponsibility.SelectedItem == null)
            {
                return;
            }

            // The selected item's string form is looked up in each person's
            // AdditionalResponsibilites; the picker's items are the strings loaded into
            // m_oResponsibilites.
            var oTemp = m_oContactPersonData.Where(x => x.AdditionalResponsibilites.Contains(oSelectResponsibility.SelectedItem.ToString())).ToList();
            if (oTemp.Count == 0)
            {

                DisplayAlert(AppResources.x_error,
                             AppResources.contact_person_not_found,
                             AppResources.x_ok);
                return;
            }
            Navigation.PushAsync(new ContactPersonsList(oTemp));
        }

        void BtnFindPerson_Clicked(object sender, EventArgs e)
        {
            // A null or empty search text does nothing, not even the not-found alert.
            if (!string.IsNullOrEmpty(oSearchEdit.Text))
            {
                // The text and the Name, Key and Email fields are all lowercased, so "MUELLER"
                // finds a name containing "Mueller". A hit in any one field is enough.
                string strSearch = oSearchEdit.Text.ToLower();
                var oTemp = m_oContactPersonData.Where(x => x.Name.ToLower().Contains(strSearch) || 
                                                   x.Key.ToLower().Contains(strSearch) ||
                                                   x.Email.ToLower().Contains(strSearch)).ToList();
                if (oTemp.Count == 0)
                {
                    
                    DisplayAlert(AppResources.x_error,
                                 AppResources.contact_person_not_found,
                                 AppResources.x_ok);
                    return;
                }
                Navigation.PushAsync(new ContactPersonsList(oTemp));
            }
        }

        /// <summary>
        /// On the calling thread this only toggles visibility. All cache and network work runs
        /// inside Task.Run, and every UI change from there goes through
        /// Device.BeginInvokeOnMainThread.
        /// </summary>
        public void DownloadContactPersonListAsync()
        {
            oSpinnerGrid.IsVisible = true;
            label_loading.IsVisible = true;
            oSpinner.IsVisible = true;
            oSpinner.IsEnabled = true;
            oSpinner.IsRunning = true;

            label_persons_search.IsVisible = false;
            oSearchEdit.IsVisible = false;
            btnFindPerson.IsVisible = false;
            oSeperator.IsVisible = false;
            label_addional_responsibilites.IsVisible = false;
            oResponsibilityGrid.IsVisible = false;
            oSeperatorTwo.IsVisible = false;
            label_by_category.IsVisible = false;
            btnListTechnic.IsVisible = false;
            btnListEconomy.IsVisible = false;
            btnListAdministration.IsVisible = false;

            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    var oCache = new CacheHandler();
                    var oWebClient = new WebClient();
                    // Each of the three payloads is checked on its own, so a cached key list can
                    // be combined with responsibilities or person data that are downloaded fresh.
                    var strContactPersonInfo = oCache.GetStringFromCache("contact_list");
                    if (string.IsNullOrEmpty(strContactPersonInfo))
                    {
                        
                        
                        // A blue spinner marks that a download, not just a cache read, is under
                        // way.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            oSpinner.Color = Color.Blue;
                        });
                        strContactPersonInfo = oWebClient.DownloadString("https://campus-app.example/api/v1/contactpersons/list");
                        // Saved with 7 as the lifetime argument, the same value the other two
                        // entries use.
                        oCache.SaveToCache("contact_list", strContactPersonInfo, 7);
                    }

                    string strResponsibilites = oCache.GetStringFromCache("contact_responsibilites");
                    if (string.IsNullOrEmpty(strResponsibilites))
                    {

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            oSpinner.Color = Color.Blue;
                        });
                        strResponsibilites = oWebClient.DownloadString("https://campus-app.example/api/v1/contactpersons/addionalreponsibilities");
                        oCache.SaveToCache("contact_responsibilites", strResponsibilites, 7);
                    }

                    string strContactPersonData = oCache.GetStringFromCache("contact_data");
                    // Parsed before the branch because the per-person loop below needs the keys.
                    m_oContactPersons = JsonConvert.DeserializeObject<List<string>>(strContactPersonInfo);
                    if (string.IsNullOrEmpty(strContactPersonData))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            oSpinner.Color = Color.Blue;
                        });
                        // One request per key. Key is set from the list entry because the name
                        // search also matches on it.
                        foreach (string strKey in m_oContactPersons)
                        {
                            strContactPersonData = oWebClient.DownloadString("https://campus-app.example/api/v1/contactpersons/person/" + strKey);
                            var oContactPerson = JsonConvert.DeserializeObject<ContactPerson>(strContactPersonData);
                            oContactPerson.Key = strKey;
                            m_oContactPersonData.Add(oContactPerson);
                        }
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Black is set again only after the per-person requests; the earlier
                            // downloads leave the spinner blue.
                            oSpinner.Color = Color.Black;
                        });
                        
                        // The collected list is cached as one JSON array, so the next load takes
                        // the else branch and skips the per-person requests.
                        var strContactPersonCache = JsonConvert.SerializeObject(m_oContactPersonData);
                        oCache.SaveToCache("contact_data", strContactPersonCache, 7);

                    } else
                    {
                        m_oContactPersonData = JsonConvert.DeserializeObject<List<ContactPerson>>(strContactPersonData);
                    }

                    m_oResponsibilites = JsonConvert.DeserializeObject<List<string>>(strResponsibilites);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        oSelectResponsibility.ItemsSource = m_oResponsibilites;
                        // Preselecting the first entry lets the responsibility Go button search at
                        // once without the user choosing first.
                        oSelectResponsibility.SelectedIndex = 0;
                    });

                }
                catch (Exception)
                {
                    // Clearing all three entries makes the next load download everything again
                    // instead of reusing whatever part was cached before the failure.
                    var oCache = new CacheHandler();
                    oCache.Empty("contact_list");
                    oCache.Empty("contact_responsibilites");
                    oCache.Empty("contact_data");
                    // The failure is told, not left behind controls with no data.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert(AppResources.x_error, AppResources.x_unknownerror, AppResources.x_ok);
                    });
                }
                // Runs after both success and failure, so the search controls always reappear and
                // the spinner always stops once loading ends.
                Device.BeginInvokeOnMainThread(() =>
                {
                    oSpinnerGrid.IsVisible = false;
                    label_loading.IsVisible = false;
                    oSpinner.IsVisible = false;
                    oSpinner.IsEnabled = false;
                    oSpinner.IsRunning = false;

                    label_persons_search.IsVisible = true;
                    oSearchEdit.IsVisible = true;
                    btnFindPerson.IsVisible = true;
                    oSeperator.IsVisible = true;
                    label_addional_responsibilites.IsVisible = true;
                    oResponsibilityGrid.IsVisible = true;
                    oSeperatorTwo.IsVisible = true;
                    label_by_category.IsVisible = true;
                    btnListTechnic.IsVisible = true;
                    btnListEconomy.IsVisible = true;
                    btnListAdministration.IsVisible = true;
                });
            });
        }
    }
}
