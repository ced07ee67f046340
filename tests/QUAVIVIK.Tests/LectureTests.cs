/*
 * Drives the lectures page and the module manager on a test phone. Modules are added through the
 * cache or through the manager's add and confirm steps. The lecture list is rebuilt when the date
 * changes or when the user returns from the manager, and a restart checks that the modules
 * persist.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using QUAVIVIK.Logic;
using QUAVIVIK.Resources;
using QUAVIVIK.Views.Pages;
using Xamarin.Forms;
using Xunit;

namespace QUAVIVIK.Tests
{
    public class LectureTests
    {
        /// <summary>
        /// The titles of the rows in the lecture list on the current page.
        /// </summary>
        private static string[] Titles(Phone oPhone)
        {
            return oPhone.Rows<Lecture>("oLectureList").Select(x => x.Title).ToArray();
        }

        [Fact]
        public void LecturesOfThePickedDayOncePerTitleAndHourSortedByBeginThenTitle()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 2");
                // With no modules saved, the page asks for modules instead of showing lectures.
                Assert.Equal(AppResources.lecture_noData, oPhone.Find<Label>("labelNoDataAvailable").Text);
                // The list view is only ever told of changes on the main thread.
                bool bOffMainThread = false;
                ((INotifyCollectionChanged)oPhone.Find<ListView>("oLectureList").ItemsSource).CollectionChanged += (oSender, oArgs) => bOffMainThread |= Device.IsInvokeRequired;

                // The modules go straight into the cache, and the date change below reloads the
                // list with them.
                new CacheHandler().AddModule(new Module { ModuleNumber = "1002" });
                new CacheHandler().AddModule(new Module { ModuleNumber = "1001" });
                // Next never returns today (a distance of 0 becomes 7), so the dates always fall
                // in the weeks the service provides.
                oPhone.Date("oDatePicker", Phone.Next(DayOfWeek.Tuesday));
                // Physics is held in both modules at 10:00 and is shown once.
                Assert.Equal(new[] { "Circuits Lab", "Physics" }, Titles(oPhone));

                oPhone.Date("oDatePicker", Phone.Next(DayOfWeek.Monday));
                Assert.Equal(new[] { "Electrical Engineering", "Mathematics 1" }, Titles(oPhone));
                // 8.25 hours after midnight is 08:15, the begin of the first lecture.
                Assert.Equal(Phone.Next(DayOfWeek.Monday).AddHours(8.25), oPhone.Rows<Lecture>("oLectureList")[0].Begin);

                // No lectures on Saturday: the list is hidden and the label shows the empty-day
                // text.
                oPhone.Date("oDatePicker", Phone.Next(DayOfWeek.Saturday));
                Assert.False(oPhone.Find<ListView>("oLectureList").IsVisible);
                Assert.Equal(AppResources.lecture_noDataAvailableToday, oPhone.Find<Label>("labelNoDataAvailable").Text);
                Assert.False(bOffMainThread);
            }
        }

        [Fact]
        public void ModuleManagerAddsKeepsAndRemovesModules()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 2");
                oPhone.Date("oDatePicker", Phone.Next(DayOfWeek.Thursday));
                oPhone.Tap("btnManageModules");
                oPhone.Type("entryModuleNumber", "1001");
                // Adding asks for confirmation first and lists the module's lecture titles, one
                // per line.
                oPhone.Tap("btnAdd");

                Assert.Equal(AppResources.lecture_addModuleConfirmTitle, oPhone.Screen.Alert.Title);
                Assert.Contains("Mathematics 1" + Environment.NewLine + "Physics" + Environment.NewLine + "Programming", oPhone.Screen.Alert.Message);
                oPhone.Do("ok");
                Assert.Equal(new[] { "1001" }, oPhone.Rows<Module>("oModuleList").Select(x => x.ModuleNumber));

                // Going back reloads the lectures with the new module.
                oPhone.Do("back");
                Assert.IsType<Lectures>(oPhone.Screen.CurrentPage);
                // Thursday with module 1001 only has Programming.
                Assert.Equal(new[] { "Programming" }, Titles(oPhone));

                // Start restarts the app without a new install, so the saved module must still be
                // there.
                oPhone.Start();
                oPhone.Do("menu 2");
                oPhone.Tap("btnManageModules");
                Assert.Equal(new[] { "1001" }, oPhone.Rows<Module>("oModuleList").Select(x => x.ModuleNumber));

                // Tapping a module row asks before removing; ok confirms, and the module leaves
                // both the list and the cache.
                oPhone.TapRow("oModuleList", 0);
                oPhone.Do("ok");
                Assert.Empty(oPhone.Rows<Module>("oModuleList"));
                Assert.Equal(AppResources.lecture_noData, oPhone.Find<Label>("labelNoModules").Text);
                Assert.Empty(new CacheHandler().GetModules());
            }
        }

        [Fact]
        public void ModuleManagerRefusesAnUnknownNumberAndIgnoresAnEmptyEntry()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 2");
                oPhone.Tap("btnManageModules");
                // An empty entry does nothing: no alert and no spinner.
                oPhone.Tap("btnAdd");
                Assert.Null(oPhone.Screen.Alert);
                Assert.False(oPhone.Find<Grid>("oSpinnerGrid").IsVisible);

                // An unknown number shows an error and stores nothing.
                oPhone.Type("entryModuleNumber", "9999");
                oPhone.Tap("btnAdd");
                Assert.Equal(AppResources.x_error, oPhone.Screen.Alert.Title);
                Assert.Equal(AppResources.lectures_CouldNotFindMoldule, oPhone.Screen.Alert.Message);
                oPhone.Do("ok");
                Assert.Empty(new CacheHandler().GetModules());
            }
        }
    }
}
