/*
 * Drives the contact search on a test phone: text search, search by faculty and by responsibility,
 * the not-found alert, and the detail page. Each search goes through a helper that returns to the
 * search page, so several searches can run one after another in a single test.
 */
using System;
using System.Linq;
using QUAVIVIK.Logic;
using QUAVIVIK.Resources;
using QUAVIVIK.Views.Pages;
using Xamarin.Forms;
using Xunit;

namespace QUAVIVIK.Tests
{
    public class ContactTests
    {
        /// <summary>
        /// Taps a search button and returns the names on the result page, or an empty array when no
        /// result page opened. It goes back afterwards, so the next search starts from the search
        /// page again.
        /// </summary>
        private static string[] Search(Phone oPhone, string strButton)
        {
            oPhone.Tap(strButton);
            if (!(oPhone.Screen.CurrentPage is ContactPersonsList))
                return new string[0];
            string[] oNames = oPhone.Rows<ContactPerson>("oPersonList").Select(x => x.Name).ToArray();
            oPhone.Do("back");
            return oNames;
        }

        [Fact]
        public void SearchFindsByNameKeyEmailAndResponsibility()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 6");
                // Upper case still finds the name, so the search ignores case.
                oPhone.Type("oSearchEdit", "BERG");
                Assert.Equal(new[] { "Prof. Dr. Anna Berg" }, Search(oPhone, "btnFindPerson"));
                // Mixed case again, this time matching a key.
                oPhone.Type("oSearchEdit", "El1");
                Assert.Equal(new[] { "Prof. Dr. Erik Lund" }, Search(oPhone, "btnFindPerson"));
                // A leading part of an email address is enough for a match.
                oPhone.Type("oSearchEdit", "clara.stein@");
                Assert.Equal(new[] { "Prof. Dr. Clara Stein" }, Search(oPhone, "btnFindPerson"));

                // The responsibility picker lists its entries in alphabetical order. The search
                // below runs with whatever entry the picker holds by default.
                Assert.Equal(new[] { "Examination board", "International office", "Student advisory service" }, oPhone.Find<Picker>("oSelectResponsibility").Items);
                Assert.Equal(new[] { "Prof. Dr. Anna Berg", "Prof. Dr. Clara Stein" }, Search(oPhone, "btnFindByResponsibility"));
            }
        }

        [Fact]
        public void SearchByFacultyAndWithoutMatchOrText()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 6");
                Assert.Equal(new[] { "Prof. Dr. Anna Berg", "Prof. Dr. Erik Lund" }, Search(oPhone, "btnListTechnic"));
                Assert.Equal(new[] { "Prof. Dr. Clara Stein" }, Search(oPhone, "btnListEconomy"));
                Assert.Equal(new[] { "Jonas Meyer" }, Search(oPhone, "btnListAdministration"));

                // An empty search text opens no result page and shows no alert.
                Assert.Empty(Search(oPhone, "btnFindPerson"));
                Assert.Null(oPhone.Screen.Alert);

                oPhone.Type("oSearchEdit", "nobody");
                // Text without a match opens no page but shows the not-found alert.
                Assert.Empty(Search(oPhone, "btnFindPerson"));
                Assert.Equal(AppResources.contact_person_not_found, oPhone.Screen.Alert.Message);
            }
        }

        [Fact]
        public void DetailShowsThePersonAndHandsTheMailAddressToTheDevice()
        {
            using (Phone oPhone = new Phone())
            {
                oPhone.Do("menu 6");
                oPhone.Type("oSearchEdit", "berg");
                oPhone.Tap("btnFindPerson");
                // Tapping the first result opens that person's detail page.
                oPhone.TapRow("oPersonList", 0);

                Assert.Equal("Prof. Dr. Anna Berg", oPhone.Screen.CurrentPage.Title);
                Assert.Equal(new[] { "anna.berg@university.example", "Faculty: Technik", "Telephone: 0461 805-1201", "Building: A", "Rooms: A12" },
                    new[] { "labelEmail", "labelFaculty", "labelTelephone", "labelBuilding", "labelRoom" }.Select(x => oPhone.Find<Label>(x).Text));
                Assert.Equal(2, oPhone.Rows<object>("oAdditionalResponsibilites").Count);

                // The device records the mailto address it is given in OpenedUris.
                oPhone.Do("tap 1");
                Assert.Equal(new Uri("mailto:anna.berg@university.example"), oPhone.Platform.OpenedUris.Single());
            }
        }
    }
}
