using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QUAVIVIK.Resources;

namespace QUAVIVIK.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FreeRooms : ContentPage
    {
        private DateTime m_oStart;
        private DateTime m_oEnd;

        List<string> m_oFreeRooms = new List<string>();

        /// <summary>
        /// oStart and oEnd bound the slot to check; oEnd is expected to be after oStart.
        /// </summary>
        public FreeRooms(DateTime oStart, DateTime oEnd)
        {
            InitializeComponent();

            // At first set the variables
            this.m_oStart = oStart;
            this.m_oEnd = oEnd;

            // Set the current title
            Title = AppResources.nav_rooms;

            // Configure view
            label_loading.Text = AppResources.x_Loading;
            // Invariant culture keeps the day and times fixed in this layout whatever the device
            // language; only the end time is shown, as the slot is assumed to lie on the start
            // day.
            labelOccupationsTitle.Text = AppResources.rooms_view_free_rooms + " " + m_oStart.ToString("dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.x_from + " " + m_oStart.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture) + " " + AppResources.x_until + " " + m_oEnd.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture) + " ";
            labelNoDataAvailable.Text = AppResources.rooms_view_free_rooms_none_available;

            // And download everything async
            DownloadDataAsync();
        }

        /// <summary>
        /// Starts the work and returns at once; the result is applied later on the main thread, so
        /// the page shows the spinner meanwhile.
        /// </summary>
        private void DownloadDataAsync()
        {
            // Configure view
            oSpinnerGrid.IsVisible = true;
            label_loading.IsVisible = true;
            oSpinner.IsVisible = true;
            oSpinner.IsEnabled = true;
            oSpinner.IsRunning = true;
            labelOccupationsTitle.IsVisible = false;
            oSeperator.IsVisible = false;
            labelNoDataAvailable.IsVisible = false;
            oFreerooms.IsVisible = false;

            // Spawn async task for download
            Task.Run(() =>
            {
                bool bFailed = false;
                // Any failure reading the cache or parsing the room list ends up here, so the page
                // still finishes loading and shows the error text.
                try
                {
                    // Controls may only be touched on the main thread, so every view change from
                    // this task is marshalled back.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        this.oSpinner.Color = Color.Blue;
                    });

                    // Configure client for download
                    System.Net.WebClient oClient = new System.Net.WebClient();

                    // The room list comes only from the cache; if it is missing or empty no room
                    // is checked and the page shows no free rooms.
                    Logic.CacheHandler oCache = new Logic.CacheHandler();

                    // Get room list from cache
                    string oJson = oCache.GetStringFromCache("room_list", false);

                    // The list is shared with the main-thread callback below, so it is rebuilt
                    // from empty on every run before rooms are added.
                    m_oFreeRooms.Clear();

                    // Make sure it is not empty
                    if (!string.IsNullOrEmpty(oJson))
                    {
                        // Parse it
                        List<string> oRoomListInner = JsonConvert.DeserializeObject<List<string>>(oJson);

                        // Iterate through
                        foreach (string oRoom in oRoomListInner)
                        {
                            // A failed download or parse for one room only skips that room; the
                            // remaining rooms are still checked, and if none is free the error
                            // text is shown.
                            try
                            {
                                // We need a room id
                                if (oRoom.Length == 3)
                                {
                                    // Download the occupations
                                    string oJsonInner = oClient.DownloadString("https://rooms.example/api/v1/rooms/data/" + oRoom);

                                    // Parse it
                                    List<Logic.RoomOccupation> oOccupations = JsonConvert.DeserializeObject<List<Logic.RoomOccupation>>(oJsonInner);

                                    // Check if it is available
                                    bool bDateFree = true;

                                    // A room is free only if no booking overlaps the slot: start
                                    // inside a booking, end inside a booking, or the slot covering
                                    // a booking whole. Bookings that merely touch the slot edge do
                                    // not block it, e.g. a booking ending at 10:00 leaves a 10:00
                                    // slot free.
                                    foreach(Logic.RoomOccupation oOccupation in oOccupations)
                                    {
                                        // Is start between of one of the rooms reservations
                                        if(m_oStart > oOccupation.Start && m_oStart < oOccupation.End)
                                        {
                                            bDateFree = false;
                                            break;
                                        }

                                        // Is end between one of the rooms reservations
                                        if (m_oEnd > oOccupation.Start && m_oEnd < oOccupation.End)
                                        {
                                            bDateFree = false;
                                            break;
                                        }

                                        // Is the reservation between the blocking reservation
                                        if (m_oStart <= oOccupation.Start && m_oEnd >= oOccupation.End)
                                        {
                                            bDateFree = false;
                                            break;
                                        }
                                    }

                                    // Check if it is free
                                    if (bDateFree)
                                    {
                                        // This runs on a worker thread; the list is only handed to
                                        // the ListView after the loop finishes, in the main-thread
                                        // callback.
                                        m_oFreeRooms.Add(oRoom);
                                    }
                                }
                            }
                            catch(Exception)
                            {
                                bFailed = true;
                            }
                        }
                    }
                }
                catch(Exception)
                {
                    bFailed = true;
                }

                // When done finish the page
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Configure view
                    oSpinnerGrid.IsVisible = false;
                    label_loading.IsVisible = false;
                    oSpinner.IsVisible = false;
                    oSpinner.IsEnabled = false;
                    oSpinner.IsRunning = false;
                    labelOccupationsTitle.IsVisible = true;
                    oSeperator.IsVisible = true;
                    // These general settings are overridden just below depending on whether any
                    // free room was found.
                    labelNoDataAvailable.IsVisible = true;
                    oFreerooms.IsVisible = true;

                    // Check if we have data
                    if (m_oFreeRooms.Count == 0)
                    {
                        labelNoDataAvailable.Text = bFailed ? AppResources.x_unknownerror : AppResources.rooms_view_free_rooms_none_available;
                        labelNoDataAvailable.IsVisible = true;
                        oFreerooms.IsVisible = false;
                        return;
                    }

                    // First hide the label
                    labelNoDataAvailable.IsVisible = false;
                    oFreerooms.IsVisible = true;

                    // Create the source
                    oFreerooms.ItemsSource = m_oFreeRooms;
                });
            });
        }
    }
}
