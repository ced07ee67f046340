/*
 * Shows the occupations of one room on one day. The constructor stores the room and date, fills
 * the labels from resources and builds a list row template bound to Occupation, FormattedBookedBy
 * and FormattedTime. It then starts DownloadDataAsync, which shows a spinner and fetches the
 * room's JSON on a background task. That task keeps only the entries that start on the chosen
 * date, in a list both threads share. The main thread then hides the spinner and shows either that
 * list or a message, which reads as an error after an exception and as no data when nothing
 * matched.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using QUAVIVIK.Logic;
using QUAVIVIK.Resources;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QUAVIVIK.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomOccupation : ContentPage
    {
        /// <summary>
        /// Filled by the background task and then handed to the list view as its ItemsSource on the
        /// main thread; it is cleared before each parse and again on any failure.
        /// </summary>
        private List<Logic.RoomOccupation> m_oOccupations = new List<Logic.RoomOccupation>();
        private string m_strRoom;
        /// <summary>
        /// Compared with each entry's Start.Date, so only a value whose time part is midnight can
        /// ever match; a value holding 14:00 would match no entry.
        /// </summary>
        private DateTime m_oDate;

        public RoomOccupation(string strRoom, DateTime oDate)
        {
            InitializeComponent();

            m_strRoom = strRoom;
            m_oDate = oDate;

            Title = AppResources.nav_rooms;
            label_loading.Text = AppResources.x_Loading;
            // The date is written with the invariant culture as day, month and four-digit year
            // joined by hyphens, the same on every device locale.
            labelOccupationsTitle.Text = AppResources.rooms_view_occupations + " " + m_strRoom + " " + AppResources.rooms_view_occupations_onThe + " " + m_oDate.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
            labelNoDataAvailable.Text = AppResources.rooms_view_occupations_noData;

            // Erstellt Template für Listenelement
            oOccupationList.ItemTemplate = new DataTemplate(() =>
            {
                // Label für Occupation
                Label description_label = new Label
                {
                    FontSize = 15,
                    FontAttributes = FontAttributes.Bold
                };
                // Binding paths are property names looked up on each Logic.RoomOccupation item; a
                // misspelt name leaves the label empty without raising an error.
                description_label.SetBinding(Label.TextProperty, "Occupation");

                // Label für gebucht von
                Label booked_label = new Label
                {
                    FontSize = 13
                };
                booked_label.SetBinding(Label.TextProperty, "FormattedBookedBy");

                // Label für Zeitraum
                Label time_label = new Label
                {
                    FontSize = 13
                };
                time_label.SetBinding(Label.TextProperty, "FormattedTime");

                // Erstellt ViewCell (Neue Listenzelle)
                ViewCell vwCell = new ViewCell
                {

                    IsEnabled = false, //Verhindert, dass man auf das ListView klicken kann / Entfernt default Clickanimation vom ListView
                    View = new StackLayout(){
                        Padding = new Thickness(0, 10),
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new StackLayout {
                                VerticalOptions = LayoutOptions.Center,
                                Spacing = 0,
                                Children = {
                                    description_label,
                                    booked_label,
                                    time_label
                                },
                            }
                        },
                    },
                };

                return vwCell;
            });

            // Called last, so that the labels and the template already exist when the loading view
            // changes their visibility.
            DownloadDataAsync();
        }

        private void DownloadDataAsync()
        {
            // The loading view is shown and all content hidden until the background task posts its
            // result.
            oSpinnerGrid.IsVisible = true;
            label_loading.IsVisible = true;
            oSpinner.IsVisible = true;
            oSpinner.IsEnabled = true;
            oSpinner.IsRunning = true;

            labelOccupationsTitle.IsVisible = false;
            oSeperator.IsVisible = false;
            labelNoDataAvailable.IsVisible = false;
            oOccupationList.IsVisible = false;


            // App soll nicht gänzlich laggen => Task-Runner benutzen
            Task.Run(() =>
            {
                // Lets the final step tell an empty list caused by an exception from one caused by
                // no matching entries.
                bool bFailed = false;

                try
                {
                    // Spinner blau anzeigen
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Colour changes go through the main thread because UI elements are not
                        // touched directly from the background task.
                        oSpinner.Color = Color.Blue;
                    });

                    // DownloadString blocks until the response arrives, which is why all of this
                    // runs inside Task.Run; the room name is appended to the path unchanged.
                    WebClient client = new WebClient();

                    // Zieladresse
                    Uri uri = new Uri("https://rooms.example/api/v1/rooms/data/" + m_strRoom);

                    // Lädt Daten in Variable
                    string details = client.DownloadString(uri);

                    // Spinner schwarz anzeigen
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        oSpinner.Color = Color.Black;
                    });

                    // Cleared before parsing so that nothing is kept from earlier entries; a
                    // failure clears it again below, so no partial list is shown.
                    m_oOccupations.Clear();

                    //Iteriert drüber (ohne JSON => Direkter Datentyp)
                    foreach (var occ in JsonConvert.DeserializeObject<List<Logic.RoomOccupation>>(details))
                    {
                        // Only entries whose start falls on the chosen date are kept; the end time
                        // is not checked.
                        if (occ.Start.Date == m_oDate)
                        {
                            m_oOccupations.Add(occ);
                        }
                    }

                }
                catch (Exception)
                {
                    // Any exception, whether from the URI, the network or the JSON, lands here;
                    // clearing drops entries already added before the failure.
                    bFailed = true;
                    m_oOccupations.Clear();
                }

                // Visibility and content changes are queued to the main thread only after the list
                // is final.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Ladebildschirm ausblenden
                    oSpinnerGrid.IsVisible = false;
                    label_loading.IsVisible = false;
                    oSpinner.IsVisible = false;
                    oSpinner.IsEnabled = false;
                    oSpinner.IsRunning = false;

                    labelOccupationsTitle.IsVisible = true;
                    oSeperator.IsVisible = true;
                    labelNoDataAvailable.IsVisible = true;
                    // The label and the list are both made visible here, and the branch below then
                    // hides one of them again.
                    oOccupationList.IsVisible = true;

                    // Überprüft, ob es Daten gibt
                    if (m_oOccupations.Count == 0)
                    {
                        // Zeigt Fehlermeldung: after a failure the error text, else the no-data text
                        labelNoDataAvailable.Text = bFailed ? AppResources.x_unknownerror : AppResources.rooms_view_occupations_noData;
                        labelNoDataAvailable.IsVisible = true;
                        // A room with entries only on other days gives an empty list with bFailed
                        // false, so the no-data text is shown.
                        oOccupationList.IsVisible = false;
                    }
                    else
                    {
                        // Blendet Fehlermeldung aus
                        labelNoDataAvailable.IsVisible = false;
                        // ItemsSource receives the field list itself, so the list view reads the
                        // same object the background task filled.
                        oOccupationList.IsVisible = true;

                        // Fügt Elemente hinzu
                        oOccupationList.ItemsSource = m_oOccupations;
                    }


                });
            });
        }
    }
}
