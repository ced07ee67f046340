/*
 * Builds a rooms page with two tasks: finding free rooms in a time window on a chosen date, and
 * showing one room's occupation for a chosen day. The constructor fills labels and pickers with
 * defaults, wires both buttons and starts loading the room list. The list is loaded on a
 * background task, from the cache or else from the web. The controls stay hidden behind a spinner
 * until that task ends, whether it succeeds or fails. Both buttons push a new page built from the
 * current picker values.
 */
using QUAVIVIK.Logic;
using QUAVIVIK.Resources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QUAVIVIK.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Rooms : ContentPage
    {
        /// <summary>
        /// Sorted room names, replaced on the background task and then handed to the room picker on
        /// the main thread.
        /// </summary>
        List<string> m_oRooms = new List<string>();

        // Constructor
        public Rooms()
        {
            InitializeComponent();

            label_loading.Text = AppResources.x_Loading;
            label_rooms_find_free.Text = AppResources.rooms_label_find_free;
            label_rooms_showOccupation.Text = AppResources.rooms_label_show_occupation;
            labelDate.Text = AppResources.rooms_date;
            labelStart.Text = AppResources.rooms_time_start;
            labelEnd.Text = AppResources.rooms_time_end;
            oDatePicker.Date = DateTime.Today;
            // Seconds are dropped so the picker shows whole minutes, e.g. 14:37:52 becomes 14:37.
            oStartTimePicker.Time = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, 00);
            // From 23:00 on, adding an hour would pass midnight, so the end picker then keeps its
            // earlier value; otherwise 14:37 gives an end of 15:37.
            if (DateTime.Now.Hour < 23)
                oEndTimePicker.Time = oStartTimePicker.Time + TimeSpan.FromHours(1);

            oDatePickerShowRoom.Date = DateTime.Today;
            btnShowRoomOccupation.Text = AppResources.rooms_btn_ShowOccupation;
            btnShowRoomOccupation.Clicked += BtnShowRoomOccupation_Clicked;

            btnFindFreeRooms.Text = AppResources.rooms_btn_FindFreeRooms;
            btnFindFreeRooms.Clicked += BtnFindFreeRoom_Clicked;

            // The call is not awaited; the constructor returns while the list is still loading on
            // a background task.
            DownloadRoomListAsync();
        }

        private void BtnFindFreeRoom_Clicked(object sender, System.EventArgs e)
        {
            // The picker date is at midnight, so adding each time-of-day gives the start and end
            // on that same day.
            DateTime oStart = oDatePicker.Date;
            DateTime oEnd = oDatePicker.Date;
            oStart += oStartTimePicker.Time;
            oEnd += oEndTimePicker.Time;

            Navigation.PushAsync(new FreeRooms(oStart, oEnd));
        }

        private void BtnShowRoomOccupation_Clicked(object sender, System.EventArgs e)
        {
            // With no room selected the click does nothing.
            if (oSelectRoom.SelectedItem == null)
                return;

            Navigation.PushAsync(new RoomOccupation(oSelectRoom.SelectedItem.ToString(), oDatePickerShowRoom.Date));
        }

        /// <summary>
        /// Returns void despite its name, so callers cannot await completion; all control changes
        /// on the page go through the main thread.
        /// </summary>
        public void DownloadRoomListAsync()
        {
            // Show spinner
            oSpinnerGrid.IsVisible = true;
            label_loading.IsVisible = true;
            oSpinner.IsVisible = true;
            oSpinner.IsEnabled = true;
            oSpinner.IsRunning = true;
            label_rooms_find_free.IsVisible = false;
            oFindRoomGrid.IsVisible = false;
            label_rooms_showOccupation.IsVisible = false;
            oSeperator.IsVisible = false;
            label_rooms_showOccupation.IsVisible = false;
            oShowRoom.IsVisible = false;
            btnShowRoomOccupation.IsVisible = false;
            btnFindFreeRooms.IsVisible = false;

            Task.Run(() =>
            {
                try
                {
                    CacheHandler oHandler = new CacheHandler();

                    // A null or empty result means nothing usable is cached and triggers the
                    // download below.
                    string sResult = oHandler.GetStringFromCache("room_list", false);

                    // no cache, download
                    if (String.IsNullOrEmpty(sResult))
                    {
                        // Change spinner color
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The spinner turns blue only while a network download is running.
                            oSpinner.Color = Color.Blue;
                        });

                        WebClient oWebClient = new WebClient();

                        sResult = oWebClient.DownloadString("https://campus-app.example/api/v1/rooms/list");

                        // The raw JSON text is cached, not the parsed list, so a cache hit is
                        // parsed again on the next load.
                        oHandler.SaveToCache("room_list", sResult, 7);

                        // Change spinner color
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            oSpinner.Color = Color.Black;
                        });
                    }

                    m_oRooms = JsonConvert.DeserializeObject<List<string>>(sResult);
                    // Sorting uses the default string comparer before the list reaches the picker.
                    m_oRooms.Sort();

                    // Fill room picker
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        oSelectRoom.ItemsSource = m_oRooms;
                        // Preselects the first room so the occupation button works without a
                        // manual choice.
                        oSelectRoom.SelectedIndex = 0;
                    });
                }
                catch (Exception)
                {
                    CacheHandler oHandler = new CacheHandler();
                    // Any failure, including bad JSON, clears the cached entry, so the next load
                    // downloads again instead of reusing it.
                    oHandler.Empty("room_list");
                    // The failure is told, not left behind controls with no data.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DisplayAlert(AppResources.x_error, AppResources.x_unknownerror, AppResources.x_ok);
                    });
                }

                // Runs after both success and failure, so the controls reappear even when the room
                // list is empty.
                Device.BeginInvokeOnMainThread(() =>
                {
                    oSpinnerGrid.IsVisible = false;
                    label_loading.IsVisible = false;
                    oSpinner.IsVisible = false;
                    oSpinner.IsEnabled = false;
                    oSpinner.IsRunning = false;
                    label_rooms_find_free.IsVisible = true;
                    oFindRoomGrid.IsVisible = true;
                    label_rooms_showOccupation.IsVisible = true;
                    oSeperator.IsVisible = true;
                    label_rooms_showOccupation.IsVisible = true;
                    oShowRoom.IsVisible = true;
                    btnShowRoomOccupation.IsVisible = true;
                    btnFindFreeRooms.IsVisible = true;
                });
            });
        }
    }
}
