/*
 * Shows a cafeteria menu for one day chosen in a date picker. The constructor sets the label texts
 * and the list's cell template, then starts DownloadDataAsync, which gets the menu JSON from the
 * cache on a background thread, or downloads and caches it when the cache is empty. The parsed day
 * plans reach ProcessData on the main thread. ProcessData bounds the picker by the first and last
 * plan dates, preselects the plan date nearest today and hooks the picker's event. DisplayFromDate
 * then binds the matching day's dishes to the list, or shows a no-data label instead.
 */
using QUAVIVIK.Logic;
using QUAVIVIK.Resources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QUAVIVIK.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Cafeteria : ContentPage
    {
        /// <summary>
        /// Day plans parsed from the JSON. This list stays empty when loading fails, and
        /// ProcessData treats that as no data at all.
        /// </summary>
        private List<CafeteriaDayPlan> m_oCafeteriaData = new List<CafeteriaDayPlan>();

        /// <summary>
        /// Midnight dates of the plans, filled by ProcessData in the same order as
        /// m_oCafeteriaData. Index i here names the plan at index i there, and DisplayFromDate
        /// relies on that.
        /// </summary>
        private List<DateTime> m_oAvailableDates = new List<DateTime>();

        public Cafeteria()
        {
            InitializeComponent();

            label_loading.Text = AppResources.x_Loading;

            labelCafeteriaDatePicker.Text = AppResources.cafeteria_dateLabel;

            labelNoDataAvailable.Text = AppResources.cafetiera_noDataAtAll;

            // Each row stacks the bold dish name above its price. The cell is disabled so rows
            // don't react to taps.
            oCafeteriaList.ItemTemplate = new DataTemplate(() =>
            {
                Label dishNameCell = new Label { FontSize = 16, FontAttributes = FontAttributes.Bold };
                dishNameCell.SetBinding(Label.TextProperty, "Name");

                Label dishPriceCell = new Label { FontSize = 16 };
                dishPriceCell.SetBinding(Label.TextProperty, new Binding("FormattedPrice", BindingMode.OneWay, stringFormat: "{0}"));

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
                             Children =
                             {
                                 dishNameCell,
                                 dishPriceCell
                             }
                         }
                    }
                    }
                };
            });

            DownloadDataAsync();
        }

        /// <summary>
        /// Only the part before Task.Run runs synchronously. It switches the page to its loading
        /// state and returns, while the fetch goes on in the background.
        /// </summary>
        private void DownloadDataAsync()
        {            
            oSpinnerGrid.IsVisible = true;
            label_loading.IsVisible = true;
            oSpinner.IsVisible = true;
            oSpinner.IsEnabled = true;
            oSpinner.IsRunning = true;

            oHeaderGrid.IsVisible = false;
            oSeperator.IsVisible = false;
            labelNoDataAvailable.IsVisible = false;
            oCafeteriaList.IsVisible = false;

            // This body runs on a pool thread, so UI controls are only touched through
            // BeginInvokeOnMainThread.
            Task.Run(() => 
            {
                try
                {
                    CacheHandler oCacheHandler = new CacheHandler();
                    string sJsonData = oCacheHandler.GetStringFromCache("cafeteria_data", false);
                    if(string.IsNullOrEmpty(sJsonData))
                    {
                        // A blue spinner marks a network download rather than a cache read. It
                        // turns back to black once the response is cached.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            oSpinner.Color = Color.Blue;
                        });

                        var webClient = new System.Net.WebClient();
                        sJsonData = webClient.DownloadString("https://campus-app.example/api/v1/cafeteria/menu");
                        oCacheHandler.SaveToCache("cafeteria_data", sJsonData, 1);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            oSpinner.Color = Color.Black;
                        });
                    }
                    m_oCafeteriaData = JsonConvert.DeserializeObject<List<CafeteriaDayPlan>>(sJsonData);
                }
                catch (Exception)
                {
                    var oCacheHandler = new CacheHandler();
                    oCacheHandler.Empty("cafeteria_data");                    
                }

                // This runs after both success and failure, so the loading state always ends.
                Device.BeginInvokeOnMainThread(() =>
                {
                    ProcessData();
                });
            });            
        }

        private void ProcessData()
        {
            oSpinnerGrid.IsVisible = false;
            label_loading.IsVisible = false;
            oSpinner.IsVisible = false;
            oSpinner.IsEnabled = false;
            oSpinner.IsRunning = false;

            oHeaderGrid.IsVisible = true;
            oSeperator.IsVisible = true;
            labelNoDataAvailable.IsVisible = true;
            oCafeteriaList.IsVisible = true;

            // With no plans, the picker is disabled and the general no-data text is shown. The
            // return also keeps the code below from indexing into an empty list.
            if (m_oCafeteriaData.Count == 0)
            {
                oDatePicker.IsEnabled = false;
                labelNoDataAvailable.Text = AppResources.cafetiera_noDataAtAll;
                oCafeteriaList.IsVisible = false;
                return;
            }            

            foreach (CafeteriaDayPlan oPlan in m_oCafeteriaData)
            {
                // Rebuilding the date from its day, month and year drops any time of day. A plan
                // stamped 11:30 on some day becomes that day at midnight, so it matches the
                // picker's dates.
                DateTime oDateTime = DateTime.ParseExact(oPlan.Date.Day.ToString() + "/" + oPlan.Date.Month.ToString() + "/" + oPlan.Date.Year.ToString(),
                   "d/M/yyyy", System.Globalization.CultureInfo.InvariantCulture);

                m_oAvailableDates.Add(oDateTime);
            }

            // The bounds come from the first and last plans in list order, not from a sort.
            oDatePicker.MinimumDate = m_oAvailableDates[0];
            oDatePicker.MaximumDate = m_oAvailableDates[m_oCafeteriaData.Count - 1];
            oDatePicker.Date = GetNearestDate(DateTime.Today, m_oAvailableDates.ToArray());
            // The handler is attached after Date is set, so the preselection above doesn't raise
            // it.
            oDatePicker.DateSelected += DatePicker_DateSelected;

            DisplayFromDate(oDatePicker.Date);
        }

        /// <summary>
        /// Finds the first stored date whose day, month and year all match and binds that plan's
        /// dishes. When none matches, such as a day inside the picker's range that has no plan, the
        /// day-specific no-data text replaces the list.
        /// </summary>
        public void DisplayFromDate(DateTime oDate)
        {
            int nArrayPos = -1;
            for (int nCounter = 0; nCounter < m_oAvailableDates.Count; nCounter++)
            {
                if(m_oAvailableDates[nCounter].Month == oDate.Month)
                {
                    if (m_oAvailableDates[nCounter].Day == oDate.Day)
                    {
                        if (m_oAvailableDates[nCounter].Year == oDate.Year)
                        {
                            nArrayPos = nCounter;
                            break;
                        }
                    }

                }
            }
                
            if(nArrayPos >= 0)
            {
                labelNoDataAvailable.IsVisible = false;
                oCafeteriaList.IsVisible = true;
                oCafeteriaList.ItemsSource = m_oCafeteriaData[nArrayPos].Dishes;
            }
            else
            {
                labelNoDataAvailable.IsVisible = true;
                labelNoDataAvailable.Text = AppResources.cafeteria_noDataToday;
                oCafeteriaList.IsVisible = false;
            }            
        }

        private void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            DisplayFromDate(e.NewDate);
        }

        /// <summary>
        /// Orders the dates by absolute distance to dateTime. OrderBy is stable, so on a tie the
        /// earlier array entry wins: with today the 10th and entries for the 8th and 12th in that
        /// order, the 8th is chosen. Callers must pass at least one date, since First throws on an
        /// empty sequence.
        /// </summary>
        private static DateTime GetNearestDate(DateTime dateTime, params DateTime[] dateTimes)
        {
            return dateTimes.OrderBy(d => (d - dateTime).Duration()).First();
        }
    }
}
