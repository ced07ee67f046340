/*
 * Shows the lectures of the user's modules for one chosen day. The constructor sets the texts from
 * resources and builds the row template in code. It then binds the list to one shared collection
 * and starts a load for today. The date picker and the return from the module manager each start
 * another load. Each load fetches and filters on a worker thread, then fills the collection on the
 * main thread. A load counter lets only the newest load touch the screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using QUAVIVIK.Logic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace QUAVIVIK.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Lectures : ContentPage
    {
        /// <summary>
        /// The list's ItemsSource for the page's whole life; loads only clear and refill this one
        /// instance, so the binding set below never has to be replaced.
        /// </summary>
        ObservableCollection<Lecture> m_oLectures = new ObservableCollection<Lecture>();
        //number of the latest load, the only one that may fill the list
        int m_nLoad = 0;
        public Lectures()
        {
            InitializeComponent();

            label_loading.Text = QUAVIVIK.Resources.AppResources.x_Loading;

            labelLectureDatePicker.Text = QUAVIVIK.Resources.AppResources.lecture_dateLabel;
            labelNoDataAvailable.Text = QUAVIVIK.Resources.AppResources.lecture_noDataAvailableAtAll;

            btnManageModules.Text = QUAVIVIK.Resources.AppResources.lecture_adjustModules;
            btnManageModules.Clicked += async (sender, e) =>
            {
                // A new manager page is created on each click, so each visit attaches its own
                // reload handler.
                ModuleManager oModuleManager = new ModuleManager();

                //event-handler so sobald wieder zur Lehrveranstaltungsseite gewechselt wird, soll das neu geladen werden
                oModuleManager.Disappearing += (sender2, e2) =>
                {
                    // Reloads for the date still shown in the picker, not for today, so the user
                    // stays on the day they were viewing.
                    LoadLectureplanAsync(oDatePicker.Date);
                };

                await Navigation.PushAsync(oModuleManager);
            };

            // Past days cannot be picked. The date is set before the handler is attached, so this
            // assignment starts no load of its own; the explicit call at the end of the
            // constructor does that.
            oDatePicker.MinimumDate = System.DateTime.Today;
            oDatePicker.Date = System.DateTime.Today;
            oDatePicker.DateSelected += DatePicker_DateSelected;

            // Each row stacks four labels bound by property name to the Lecture; a misspelled name
            // leaves its label blank rather than failing.
            oLectureList.ItemTemplate = new DataTemplate(() => {
                Label oTitelLabel = new Label {
                    FontSize = 15,
                    FontAttributes = FontAttributes.Bold
                };
                oTitelLabel.SetBinding(Label.TextProperty, "Title");

                Label oPersonLabel = new Label {
                    FontSize = 14
                };
                oPersonLabel.SetBinding(Label.TextProperty, "Person");

                Label oTimeAndRoomLabel = new Label {
                    FontSize = 14
                };
                oTimeAndRoomLabel.SetBinding(Label.TextProperty, "FormattedTimeAndRoom");

                Label oFormattedNote = new Label {
                    FontSize = 14
                };
                oFormattedNote.SetBinding(Label.TextProperty, "FormattedNote");

                // A disabled cell cannot be selected, so the list only displays entries.
                var oCellTemplate = new ViewCell
                {
                    IsEnabled=false,
                    View = new StackLayout
                    {
                        Padding = new Thickness(0, 5),
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new StackLayout
                            {
                                VerticalOptions = LayoutOptions.Center,
                                Spacing = 0,
                                Children =
                                {
                                    oTitelLabel,
                                    oPersonLabel,
                                    oTimeAndRoomLabel,
                                    oFormattedNote
                                }
                            }
                        }
                    },
                };
                return oCellTemplate;
            });

            oLectureList.ItemsSource = m_oLectures;

            // The first load matches the date the picker was just set to.
            LoadLectureplanAsync(System.DateTime.Today);
        }

        private void DatePicker_DateSelected(object sender, DateChangedEventArgs e) {
            // Every pick starts a new load; older loads still run, but their results are dropped.
            LoadLectureplanAsync(e.NewDate);
        }

        /// <summary>
        /// Hides the list and the empty-data label and shows the spinner until loading finishes;
        /// rapid date changes can overlap, but only the latest load fills the list.
        /// </summary>
        private void LoadLectureplanAsync(DateTime oDay) {
            // Example: picking Monday starts load 1, then picking Tuesday starts load 2; if load 1
            // finishes last, 1 != 2 and it leaves the list alone.
            int nLoad = ++m_nLoad;
            oSpinnerGrid.IsVisible = true;
            label_loading.IsVisible = true;
            oSpinner.IsVisible = true;
            oSpinner.IsEnabled = true;
            oSpinner.IsRunning = true;
            labelNoDataAvailable.IsVisible = false;
            oLectureList.IsVisible = false;

            // Download, filter and sort run on a worker thread so the network calls never block
            // the UI; filling the list and the visibility changes are marshalled back to the main
            // thread.
            Task.Run(() => {
                // These start empty so the main-thread step has usable values even when reading
                // the cache throws.
                List<Module> oModules = new List<Module>();
                List<Lecture> oLecturesAfterLINQ = new List<Lecture>();
                bool bFailed = false;
                try {
                    CacheHandler oCacheHandler = new CacheHandler();
                    oModules = oCacheHandler.GetModules();

                    List<Lecture> oLectures = new List<Lecture>();

                    foreach (Module oModule in oModules) {
                        // A failed download or parse for one module does not stop the remaining
                        // modules; that module contributes no entries, and a day left empty shows
                        // the error text.
                        try {
                            WebClient oWebClient = new WebClient();
                            // Only entries on the same calendar day count, compared without the
                            // time of day.
                            foreach (Lecture oLecture in JsonConvert.DeserializeObject<List<Lecture>>(oWebClient.DownloadString("https://lecture-app.example/api/v1/timetable/modules/" + oModule.ModuleNumber))) {
                                if (oLecture.Date.Date == oDay.Date
                                    && !oLectures.Any(x => x.Title == oLecture.Title && x.Begin.Hour == oLecture.Begin.Hour)) {
                                    oLectures.Add(oLecture);
                                }
                            }
                        } catch (Exception) { bFailed = true; }
                    }

                    // Sorted by start time, then title: 8:00 B, 10:00 A, 8:00 A becomes 8:00 A,
                    // 8:00 B, 10:00 A.
                    oLecturesAfterLINQ =
                        (from Lecture x in oLectures
                        orderby x.Begin, x.Title
                        select x
                    ).ToList();

                } catch (Exception) { bFailed = true; }

                Device.BeginInvokeOnMainThread(() => {
                    // A load that a later one has overtaken changes nothing.
                    if (nLoad != m_nLoad)
                        return;

                    // The list view is notified on the main thread only.
                    m_oLectures.Clear();
                    // Items are added one at a time, and each add notifies the list.
                    oLecturesAfterLINQ.ForEach(x => m_oLectures.Add(x));

                    // The spinner is hidden whatever the outcome, but only by the newest load.
                    oSpinnerGrid.IsVisible = false;
                    label_loading.IsVisible = false;
                    oSpinner.IsVisible = false;
                    oSpinner.IsEnabled = false;
                    oSpinner.IsRunning = false;

                    // The error texts appear only on an empty list; if some modules failed but
                    // others gave entries, the list shows without a failure notice.
                    if (m_oLectures.Count == 0) {
                        labelNoDataAvailable.IsVisible = true;

                        //wenn keine Module geladen wurden, dann sagt das der Betreffzeile
                        if (bFailed) {
                            // Any failure wins over the other texts, so a failed cache read shows
                            // this text and not the no-modules one.
                            labelNoDataAvailable.Text = QUAVIVIK.Resources.AppResources.x_unknownerror;
                        } else if (oModules.Count == 0) {
                            labelNoDataAvailable.Text = QUAVIVIK.Resources.AppResources.lecture_noData;
                        } else {
                            // Modules exist and loaded, but none of them has a lecture on this
                            // day.
                            labelNoDataAvailable.Text = QUAVIVIK.Resources.AppResources.lecture_noDataAvailableToday;
                        }

                        oLectureList.IsVisible = false;
                    } else {
                        labelNoDataAvailable.IsVisible = false;
                        oLectureList.IsVisible = true;
                    }
                });
            });
        }
    }
}
