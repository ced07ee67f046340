/*
 * Builds a page of tappable link entries grouped into titled sections. The constructor fills every
 * section title and item label from AppResources once, then attaches a tap handler to each item.
 * Most handlers push a new Browser page, passing the item's current label as its title and a fixed
 * address. One handler instead hands its address to the platform through Device.OpenUri. Several
 * handlers choose between two addresses by checking whether the current language is German.
 */
using Plugin.Multilingual;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QUAVIVIK.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Misc : ContentPage
    {
		public Misc()
		{
			// InitializeComponent creates the named sections and items from the XAML, so it must
			// run before any assignment below; moved later, those fields would still be null.
			InitializeComponent();

			// Labels are read from AppResources only here, so a language change after the page is
			// built leaves these texts as they were until a new page is created.
			section_asta.Title = QUAVIVIK.Resources.AppResources.misc_section_asta;
			item_asta_homepage.Text = QUAVIVIK.Resources.AppResources.misc_item_asta_homepage;
			// The handler reads item_asta_homepage.Text when tapped, not when attached, so the
			// Browser title always matches the label shown at that moment. PushAsync only works
			// when this page is hosted inside a NavigationPage.
			item_asta_homepage.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_asta_homepage.Text, "https://studentunion.example/"));
			};
			item_asta_west.Text = QUAVIVIK.Resources.AppResources.misc_item_asta_west;
			// This handler is not async and pushes no page; Device.OpenUri passes the address to
			// the platform, so the user leaves the app's own Browser page flow entirely.
			item_asta_west.Tapped += (object sender, EventArgs args) =>
			{
				Device.OpenUri(new Uri("https://studentunion.example/images/West-PDF/WEST_aktuell.pdf"));
			};

			section_library.Title = QUAVIVIK.Resources.AppResources.misc_section_library;
			item_library_opac.Text = QUAVIVIK.Resources.AppResources.misc_item_library_opac;
			item_library_opac.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_library_opac.Text, "http://vhlbs.ub.uni-kiel.de:8080/DB=7/LNG=DU/"));
			};
			item_library_time.Text = QUAVIVIK.Resources.AppResources.misc_item_library_time;
			// The address is chosen on each tap rather than at construction, so it follows
			// whatever CurrentCultureInfo holds at that time.
			item_library_time.Tapped += async (object sender, EventArgs args) =>
			{
				// The comparison is an exact match on the two-letter code: "de" picks the first
				// address, while "en", "fr" or any other language falls through to the second.
				if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName == "de")
					await Navigation.PushAsync(new Browser(item_library_time.Text, "https://www.university.example/campus-service/bibliothek/"));
				else
					await Navigation.PushAsync(new Browser(item_library_time.Text, "https://en.university.example/campus-service/library/"));
			};
			item_library_ebook.Text = QUAVIVIK.Resources.AppResources.misc_item_library_ebook;
			item_library_ebook.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_library_ebook.Text, "http://www.fritz.eblib.com/patron/Login.aspx?r=needlogin"));
			};
			item_library_onlinerental.Text = QUAVIVIK.Resources.AppResources.misc_item_library_onlinerental;
			// Same language switch as above, applied independently, so each branching item must be
			// kept in step by hand if the rule changes.
			item_library_onlinerental.Tapped += async (object sender, EventArgs args) =>
			{
				if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName == "de")
					await Navigation.PushAsync(new Browser(item_library_onlinerental.Text, "https://gso.gbv.de/"));
				else
					await Navigation.PushAsync(new Browser(item_library_onlinerental.Text, "https://gso.gbv.de/LNG=EN/"));
			};

			section_welsazo.Title = QUAVIVIK.Resources.AppResources.misc_section_welsazo;
			item_welsazo_homepage.Text = QUAVIVIK.Resources.AppResources.misc_item_welsazo_homepage;
			// Same two-way language choice; only German gets the first address.
			item_welsazo_homepage.Tapped += async (object sender, EventArgs args) =>
			{
				if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName == "de")
					await Navigation.PushAsync(new Browser(item_welsazo_homepage.Text, "https://www.university.example"));
				else
					await Navigation.PushAsync(new Browser(item_welsazo_homepage.Text, "https://en.university.example"));
			};
			item_welsazo_moodle.Text = QUAVIVIK.Resources.AppResources.misc_item_welsazo_moodle;
			item_welsazo_moodle.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_welsazo_moodle.Text, "https://moodle.university.example/"));
			};
			item_welsazo_his.Text = QUAVIVIK.Resources.AppResources.misc_item_welsazo_his;
			item_welsazo_his.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_welsazo_his.Text, "https://qis.university.example/"));
			};
			// This label's resource key omits the "item" part used by its siblings, so any
			// renaming of resource keys must keep this exact name.
			item_welsazo_semesterTermine.Text = QUAVIVIK.Resources.AppResources.misc_welsazo_semesterTermine;
			item_welsazo_semesterTermine.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_welsazo_semesterTermine.Text, "https://www.university.example/studierende/termine/"));
			};
			// Like its neighbours, this handler opens the page inside the app rather than handing
			// it to the platform.
			item_welsazo_formulars.Text = QUAVIVIK.Resources.AppResources.misc_welsazo_formulars;
			item_welsazo_formulars.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_welsazo_formulars.Text, "https://www.university.example/studierende/pruefungen/formular-download/"));
			};

			// Career service entries all share the same pattern of a fixed address with no
			// language branch.
			section_careerservice.Title = QUAVIVIK.Resources.AppResources.misc_section_careerservice;
			item_careerservice_general.Text = QUAVIVIK.Resources.AppResources.misc_item_careerservice_general;
			item_careerservice_general.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_careerservice_general.Text, "https://www.university.example/campus-service/career-service/"));
			};
			item_careerservice_studentjobs.Text = QUAVIVIK.Resources.AppResources.misc_item_careerservice_studentjobs;
			item_careerservice_studentjobs.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_careerservice_studentjobs.Text, "https://www.university.example/campus-service/career-service/studentenjobs/"));
			};
			item_careerservice_jobs.Text = QUAVIVIK.Resources.AppResources.misc_item_careerservice_jobs;
			item_careerservice_jobs.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_careerservice_jobs.Text, "https://www.university.example/campus-service/career-service/stellenangebote-stellensuche/"));
			};
			item_careerservice_interns.Text = QUAVIVIK.Resources.AppResources.misc_item_careerservice_interns;
			item_careerservice_interns.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_careerservice_interns.Text, "https://www.university.example/campus-service/career-service/praktika/"));
			};

			// The social entries also open in the in-app Browser, not in the services' own apps.
			section_social.Title = QUAVIVIK.Resources.AppResources.misc_section_social;
			item_social_facebook.Text = QUAVIVIK.Resources.AppResources.misc_item_social_facebook;
			item_social_facebook.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_social_facebook.Text, "https://www.facebook.com/ExampleUniversity"));
			};
			item_social_youtube.Text = QUAVIVIK.Resources.AppResources.misc_item_social_youtube;
			item_social_youtube.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_social_youtube.Text, "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID"));
			};
			item_social_xing.Text = QUAVIVIK.Resources.AppResources.misc_item_social_xing;
			item_social_xing.Tapped += async (object sender, EventArgs args) =>
			{
				await Navigation.PushAsync(new Browser(item_social_xing.Text, "https://www.xing.com/companies/exampleuniversity"));
			};
		}
	}
}
