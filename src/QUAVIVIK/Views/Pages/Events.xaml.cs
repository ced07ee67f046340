/*
 * Shows a list of events, loading them off the UI thread from a local cache or, when the cache is
 * empty, from a web service. The constructor sets the localized texts and the row template, then
 * starts the load. DownloadDataAsync swaps the page content for a spinner and fills m_oEvents on a
 * worker thread. It then hands control back to the main thread, where ProcessData hides the
 * spinner and shows either the sorted list or a no-data message.
 */
using QUAVIVIK.Logic;
using QUAVIVIK.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QUAVIVIK.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Events : ContentPage
    {
        public Events()
        {
            InitializeComponent();
            this.label_loading.Text = AppResources.x_Loading;
            labelEventsTitle.Text = AppResources.events_title;
            this.labelNoDataAvailable.Text = AppResources.events_noData;

            // Each row stacks four labels bound to an Event's Title, Description, FormattedDate
            // and Location; the cell is disabled, so rows cannot be selected.
            this.oEventList.ItemTemplate = new DataTemplate(() =>
            {
                var txtTitle = new Label { FontSize = 18, FontAttributes = FontAttributes.Bold };
                txtTitle.SetBinding(Label.TextProperty, "Title");

                var txtDescription = new Label { FontSize = 15 };
                txtDescription.SetBinding(Label.TextProperty, "Description");

                var txtTime = new Label { FontSize = 18 };
                txtTime.SetBinding(Label.TextProperty, "FormattedDate");

                var txtLocation = new Label { FontSize = 18 };
                txtLocation.SetBinding(Label.TextProperty, "Location");

                return new ViewCell
                {
                    IsEnabled = false,
                    View = new StackLayout
                    {
                        Padding = new Thickness(0, 10),
                        Orientation = StackOrientation.Horizontal,
                        Children =
                    {
                        new StackLayout
                        {
                            VerticalOptions = LayoutOptions.Center,
                            Spacing = 0,
                            Children = {txtTitle, txtDescription,txtTime,txtLocation}
                        }
                    }
                    }
                };
            });

            // Called last, so the template and texts are already in place; it returns once the
            // worker is scheduled, and the constructor does not wait for the data.
            DownloadDataAsync();
        }

        private void DownloadDataAsync()
        {
            this.oSpinnerGrid.IsVisible = true;
            this.label_loading.IsVisible = true;
            this.oSpinner.IsVisible = true;
            this.oSpinner.IsEnabled = true;
            this.oSpinner.IsEnabled = true;
            this.oSpinner.IsRunning = true;

            this.labelEventsTitle.IsVisible = false;
            this.oSeperator.IsVisible = false;
            this.labelNoDataAvailable.IsVisible = false;
            this.oEventList.IsVisible = false;

            // The cache read, download and JSON parsing run on a worker thread, so every control
            // change inside it goes through BeginInvokeOnMainThread.
            Task.Run(() =>
            {
                try
                {
                    var oLocalCache = new CacheHandler();
                   var EventsData = oLocalCache.GetStringFromCache("event_data", false);
                    // A null or empty cache entry triggers a download; the spinner turns blue
                    // while the download runs and back to black once the result is cached.
                    if (string.IsNullOrEmpty(EventsData))
                    {
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            this.oSpinner.Color = Color.Blue;
                        });
                        var oWebClient = new WebClient();
                        EventsData = oWebClient.DownloadString(@"https://events-app.example/api/v1/events");

                        oLocalCache.SaveToCache("event_data", EventsData, 1);
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            this.oSpinner.Color = Color.Black;
                        });
                    }
                    m_oEvents.Clear();
                    // Clear runs before deserializing, so if parsing throws, the list is left
                    // empty and ProcessData shows the no-data message instead of stale events.
                    // An empty body or a JSON null parses to null, which counts as no events.
                    m_oEvents = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Event>>(EventsData) ?? new List<Event>();
                    // Sorts ascending by Start_date; OrderBy is stable, so events with the same
                    // start keep their order from the JSON.
                    m_oEvents = m_oEvents.OrderBy(x => x.Start_date).ToList();
                }
                catch (Exception)
                {
                    var oCacheHandler = new CacheHandler();
                    oCacheHandler.Empty("event_data");
                }

                // Runs whether or not loading failed, so the spinner is always taken down.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    ProcessData();
                });
            });
        }

        private void ProcessData()
        {
            this.oSpinnerGrid.IsVisible = false;
            this.label_loading.IsVisible = false;
            this.oSpinner.IsVisible = false;
            this.oSpinner.IsEnabled = false;
            this.oSpinner.IsRunning = false;

            this.labelEventsTitle.IsVisible = true;
            this.oSeperator.IsVisible = true;
            this.labelNoDataAvailable.IsVisible = true;
            this.oEventList.IsVisible = true;

            // An empty list means there are no events or the load failed; the message shows and
            // the list stays hidden.
            if (m_oEvents.Count == 0)
            {
                this.labelNoDataAvailable.Text = AppResources.events_noData;
                this.labelNoDataAvailable.IsVisible = true;
                this.oEventList.IsVisible = false;
                return;
            }

            this.labelNoDataAvailable.IsVisible = false;
            this.oEventList.IsVisible = true;
            this.oEventList.ItemsSource = m_oEvents;
        }

        /// <summary>
        /// The worker thread replaces this list before ProcessData reads it on the main thread.
        /// </summary>
        private List<Event> m_oEvents = new List<Event>();
    }
}
