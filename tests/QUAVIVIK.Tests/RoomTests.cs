/*
 * Drives the rooms page on a test phone: its default inputs, the free-room search and the room
 * occupation page. Results are checked against the bookings on fixed weekdays. A room list written
 * to the cache with an unknown room checks that both lookups show an error instead of an empty
 * result.
 */
using System;
using System.Linq;
using QUAVIVIK.Logic;
using QUAVIVIK.Resources;
using Xamarin.Forms;
using Xunit;

namespace QUAVIVIK.Tests
{
    public class RoomTests
    {
        /// <summary>
        /// Sets the day and the time slot, then searches and returns the free rooms. When nothing
        /// is listed, it also checks the none-available text. It then goes back, so the next call
        /// starts on the rooms page again.
        /// </summary>
        private static string[] FreeRooms(Phone oPhone, DateTime oDay, string strStart, string strEnd)
        {
            oPhone.Date("oDatePicker", oDay);
            oPhone.Find<TimePicker>("oStartTimePicker").Time = TimeSpan.Parse(strStart);
            oPhone.Find<TimePicker>("oEndTimePicker").Time = TimeSpan.Parse(strEnd);
            oPhone.Tap("btnFindFreeRooms");
            string[] oRooms = oPhone.Find<ListView>("oFreerooms").IsVisible ? oPhone.Rows<string>("oFreerooms").ToArray() : new string[0];
            if (oRooms.Length == 0)
                Assert.Equal(AppResources.rooms_view_free_rooms_none_available, oPhone.Find<Label>("labelNoDataAvailable").Text);
            oPhone.Do("back");
            return oRooms;
        }

        [Fact]
        public void RoomsOffersTheSortedCachedListAndTheNextHour()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 3");
                Picker oRooms = oPhone.Find<Picker>("oSelectRoom");
                // The room picker is sorted and preselects the first room, and the room list is
                // cached.
                Assert.Equal(new[] { "A12", "Audimax", "B07", "C03", "D01" }, oRooms.Items);
                Assert.Equal(0, oRooms.SelectedIndex);
                Assert.NotNull(new CacheHandler().GetStringFromCache("room_list"));
                Assert.Equal(DateTime.Today, oPhone.Find<DatePicker>("oDatePicker").Date);
                TimeSpan oStart = oPhone.Find<TimePicker>("oStartTimePicker").Time;
                // The start time is the current time; two minutes allow for the test's running
                // time.
                Assert.True((DateTime.Now.TimeOfDay - oStart).TotalMinutes < 2);
                // The end time is the start plus one hour, checked only before 23:00 so that
                // adding an hour never crosses midnight.
                if (oStart.Hours < 23)
                    Assert.Equal(oStart.Add(TimeSpan.FromHours(1)), oPhone.Find<TimePicker>("oEndTimePicker").Time);
            }
        }

        [Fact]
        public void FreeRoomsAreTheRoomsWithNoOverlappingBooking()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 3");
                // Circuits Lab holds C03 from 08:15; Audimax is no room id and never listed.
                Assert.Equal(new[] { "B07", "A12", "D01" }, FreeRooms(oPhone, Phone.Next(DayOfWeek.Tuesday), "08:00", "09:00"));
                // Bookings ending at 09:45 only touch the slot.
                Assert.Equal(new[] { "B07", "A12", "C03", "D01" }, FreeRooms(oPhone, Phone.Next(DayOfWeek.Monday), "09:45", "10:15"));
                // A slot that lies inside the morning's bookings leaves no room free.
                Assert.Empty(FreeRooms(oPhone, Phone.Next(DayOfWeek.Monday), "09:00", "09:30"));
                // A slot that covers the bookings completely also leaves no room free.
                Assert.Empty(FreeRooms(oPhone, Phone.Next(DayOfWeek.Monday), "08:00", "10:00"));
            }
        }

        [Fact]
        public void RoomOccupationShowsThePickedDaysBookings()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 3");
                // Index 1 is the second room in the sorted list.
                oPhone.Pick("oSelectRoom", 1);
                oPhone.Date("oDatePickerShowRoom", Phone.Next(DayOfWeek.Tuesday));
                oPhone.Tap("btnShowRoomOccupation");

                Assert.Equal(new[] { "Physics Prof. Dr. Lund 10:00 - 11:30" }, oPhone.Rows<RoomOccupation>("oOccupationList").Select(x => x.Occupation + " " + x.FormattedBookedBy + " " + x.FormattedTime));

                oPhone.Do("back");
                // Saturday has no bookings, so the list is hidden and the no-data text is shown.
                oPhone.Date("oDatePickerShowRoom", Phone.Next(DayOfWeek.Saturday));
                oPhone.Tap("btnShowRoomOccupation");
                Assert.False(oPhone.Find<ListView>("oOccupationList").IsVisible);
                Assert.Equal(AppResources.rooms_view_occupations_noData, oPhone.Find<Label>("labelNoDataAvailable").Text);

                // A room that the service no longer knows is an error, not a day without bookings.
                new CacheHandler().SaveToCache("room_list", "[\"Z99\"]", 7);
                // Reopening the page loads the room list from the cache, which now holds only the
                // unknown room.
                oPhone.Do("menu 3");
                oPhone.Tap("btnShowRoomOccupation");
                Assert.Equal(AppResources.x_unknownerror, oPhone.Find<Label>("labelNoDataAvailable").Text);
                oPhone.Do("back");
                // The free-room search fails in the same way and shows the same error text.
                oPhone.Tap("btnFindFreeRooms");
                Assert.Equal(AppResources.x_unknownerror, oPhone.Find<Label>("labelNoDataAvailable").Text);
            }
        }
    }
}
