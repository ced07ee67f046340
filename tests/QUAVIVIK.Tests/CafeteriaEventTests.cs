/*
 * Drives the cafeteria and events pages on a test phone and checks the chosen dates, the list rows
 * and the no-data texts. Cached entries are written directly to change what the pages load. The
 * same pages are then opened with no server behind the port.
 */
using System;
using System.Linq;
using QUAVIVIK.Logic;
using QUAVIVIK.Resources;
using Xamarin.Forms;
using Xunit;

namespace QUAVIVIK.Tests
{
    public class CafeteriaEventTests
    {
        [Fact]
        public void CafeteriaStartsAtTheServedDayNearestTodayAndKnowsDaysWithoutPlan()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 4");
                // Days since Monday are (DayOfWeek + 6) % 7: Sunday (0) gives 6, so it goes back
                // six days, and Wednesday (3) gives 2.
                DateTime oMonday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
                // A weekend date moves to the nearest weekday: Saturday goes back to Friday and
                // Sunday goes forward to Monday.
                DateTime oNearest = DateTime.Today.DayOfWeek == DayOfWeek.Saturday ? DateTime.Today.AddDays(-1)
                    : DateTime.Today.DayOfWeek == DayOfWeek.Sunday ? DateTime.Today.AddDays(1) : DateTime.Today;
                DatePicker oPicker = oPhone.Find<DatePicker>("oDatePicker");
                Assert.Equal(oNearest, oPicker.Date);
                Assert.Equal(oMonday, oPicker.MinimumDate);
                Assert.NotEmpty(oPhone.Rows<CafeteriaDish>("oCafeteriaList"));
                // Opening the page stores the cafeteria data in the cache.
                Assert.NotNull(new CacheHandler().GetStringFromCache("cafeteria_data"));

                // Monday of next week has a plan; each row shows the name and the price with a
                // euro sign.
                oPhone.Date("oDatePicker", oMonday.AddDays(7));
                Assert.Equal(new[] { "Lentil soup 2.10 €", "Schnitzel with fries 4.50 €" }, oPhone.Rows<CafeteriaDish>("oCafeteriaList").Select(x => x.Name + " " + x.FormattedPrice));

                // Monday plus five is Saturday of this week, which has no plan, so the list is
                // hidden and the label explains why.
                oPhone.Date("oDatePicker", oMonday.AddDays(5));
                Assert.False(oPhone.Find<ListView>("oCafeteriaList").IsVisible);
                Assert.Equal(AppResources.cafeteria_noDataToday, oPhone.Find<Label>("labelNoDataAvailable").Text);
            }
        }

        [Fact]
        public void EventsAreSortedByStart()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 5");
                Assert.Equal(new[] { "Welcome day", "Career fair", "Summer party" }, oPhone.Rows<Event>("oEventList").Select(x => x.Title));
                // The date is shown as day-month-year with a 24-hour time.
                Assert.Equal("01-02-2027 09:00", oPhone.Rows<Event>("oEventList")[0].FormattedDate);

                // A JSON null from the service means no events.
                new CacheHandler().SaveToCache("event_data", "null", 1);
                // The events come from the one-day cache entry written just above, so they show
                // the no-data text.
                oPhone.Do("menu 5");
                Assert.Equal(AppResources.events_noData, oPhone.Find<Label>("labelNoDataAvailable").Text);
            }
        }

        [Fact]
        public void WithoutTheServiceEventsAndCafeteriaShowTheirNoDataTexts()
        {
            // No server listens on the chosen port, so every request fails.
            using (Phone oPhone = new Phone(bServer: false))
            {
                oPhone.Do("menu 5");
                Assert.False(oPhone.Find<ListView>("oEventList").IsVisible);
                Assert.True(oPhone.Find<Label>("labelNoDataAvailable").IsVisible);
                Assert.Equal(AppResources.events_noData, oPhone.Find<Label>("labelNoDataAvailable").Text);

                oPhone.Do("menu 4");
                Assert.False(oPhone.Find<DatePicker>("oDatePicker").IsEnabled);
                Assert.Equal(AppResources.cafetiera_noDataAtAll, oPhone.Find<Label>("labelNoDataAvailable").Text);
                // A failed load leaves nothing in the cache.
                Assert.Null(new CacheHandler().GetStringFromCache("cafeteria_data"));
            }
        }
    }
}
