/*
 * Shows one contact person's details on a page and lets the user start an email to them. The
 * constructor fills the labels from the ContactPerson, loads an optional photo from a URL, and
 * lists the additional responsibilities through a code-built item template. Each responsibility
 * string is wrapped in Dummy so the template can bind to it. Tapping the email label calls
 * OnEmailTapped, which reads the address back from labelEmail.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QUAVIVIK.Logic;
using QUAVIVIK.Resources;

namespace QUAVIVIK.Views.Pages
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPersonsDetail : ContentPage
    {
        /// <summary>
        /// Nur für die Darstellung des Textes in eine Listview benötigt
        /// </summary>        
        private class Dummy
        {
            /// <summary>
            /// The item template binds to this property by the path "Value", so renaming it breaks
            /// the binding without a compile error.
            /// </summary>
            public string Value { get; set; }

            public Dummy(string str)
            {
                this.Value = str;
            }
        };

        public ContactPersonsDetail(ContactPerson oPerson)
        {
            InitializeComponent();

            this.Title = oPerson.Name;

            // The image and its Aspect change only when a URL is given; otherwise oImage keeps
            // what the XAML set. A string that is not an absolute URI makes new Uri throw.
            if (!String.IsNullOrEmpty(oPerson.PlacedHoldedImage))
            {
                // Image wird hier nach dem allgemein bekannt Muster geladen siehe
                // https://developer.xamarin.com/guides/xamarin-forms/advanced/images/#How_to_load_an_Image
                oImage.Source = new UriImageSource
                {
                    Uri = new Uri(oPerson.PlacedHoldedImage),
                    CachingEnabled = true,
                    CacheValidity = new TimeSpan(30, 0, 0)
                };
                oImage.Aspect = Aspect.AspectFill;
            }

            labelName.Text = oPerson.Name;
            labelFaculty.Text = AppResources.contact_person_faculty + ": " + oPerson.Faculty;
            labelTelephone.Text = AppResources.contact_person_telephone + ": " + oPerson.Telephone;            
            // Unlike the other labels, this one gets no prefix, because OnEmailTapped builds the
            // mailto address straight from this text.
            labelEmail.Text = oPerson.Email;
            labelBuilding.Text = AppResources.contact_person_building + ": " + oPerson.Building;
            labelRoom.Text = oPerson.FormattedRoom;

            List<Dummy> oList = new List<Dummy>();

            // A null AdditionalResponsibilites list throws a NullReferenceException here.
            oPerson.AdditionalResponsibilites.ForEach(x =>
            {
                oList.Add(new Dummy(x));
            });

            oAdditionalResponsibilites.ItemTemplate = new DataTemplate(() =>
            {
                Label oListLabel = new Label()
                {
                    FontSize = 13,
                    TextColor = Color.FromHex("#0065AD"),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap
                };

                oListLabel.SetBinding(Label.TextProperty, "Value");

                return new ViewCell
                {
                    IsEnabled = false,
                    View = new StackLayout
                    {
                        Margin = new Thickness(0, 5),
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new StackLayout
                            {
                                Children =
                                {
                                    oListLabel
                                }
                            }
                        }
                    }
                };
            });

            oAdditionalResponsibilites.ItemsSource = oList;
        }

        /// <summary>
        /// Eine E-Mail senden
        /// </summary>
        /// <param name="sender">Objekt, das die Verknüpfung mit einer Methode verursacht. 
        /// Dieses Argument ist dann nützlich, wenn eine Methode an mehreren Ereignissen beteiligt ist.</param>
        /// <param name="args">Objekt, das Ereignisdaten enthält.</param>
        private void OnEmailTapped(object sender, EventArgs args)
        {
            Device.OpenUri(new Uri(String.Format("mailto:{0}", labelEmail.Text)));
        }
    }
}
