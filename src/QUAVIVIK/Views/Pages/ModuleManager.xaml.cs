/*
 * Lets the user keep a cached list of timetable modules: the constructor fills an observable
 * collection from CacheHandler and binds it to the list view. The add button checks the entered
 * number against a downloaded list of known module numbers, fetches that module's lectures, and
 * asks the user to confirm a display name built from their distinct titles. Tapping a row asks to
 * remove it. Network work runs on a background task, and every view change is posted back to the
 * main thread. The collection and the cache are updated together, and the empty-state label and
 * the list swap visibility as the count changes.
 */
using QUAVIVIK.Logic;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QUAVIVIK.Views.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModuleManager : ContentPage
    {
        /// <summary>
        /// Bound as the list's ItemsSource, so every Add or Remove here redraws the rows without
        /// rebinding; the cache is kept in step by hand.
        /// </summary>
        ObservableCollection<Module> m_oModules = new ObservableCollection<Module>();
        public ModuleManager()
        {
            InitializeComponent();

            label_loading.Text = QUAVIVIK.Resources.AppResources.x_Loading;

            labelAddModule.Text = QUAVIVIK.Resources.AppResources.lecture_module_labelAdd;
            btnAdd.Text = QUAVIVIK.Resources.AppResources.lecture_modules_btnAdd;
            Title = QUAVIVIK.Resources.AppResources.lecture_adjustModulesTitle;


            // Each row stacks a bold module number over the display name, which may run over
            // several lines.
            oModuleList.ItemTemplate = new DataTemplate(() =>
            {
                Label LbModuleNumber = new Label { FontSize = 18, FontAttributes = FontAttributes.Bold };
                // The localized prefix goes into the format string, so with a prefix "Module" and
                // ModuleNumber "4711" the row reads "Module: 4711".
                LbModuleNumber.SetBinding(Label.TextProperty, "ModuleNumber", stringFormat: QUAVIVIK.Resources.AppResources.lecture_module + ": {0}");

                Label LbDisplayName = new Label { FontSize = 15 };
                LbDisplayName.SetBinding(Label.TextProperty, "DisplayName");

                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Padding = new Thickness(10, 10),
                        Orientation = StackOrientation.Horizontal,
                        Children = {
                            new StackLayout
                            {
                                VerticalOptions = LayoutOptions.Center,
                                Spacing = 0,
                                Children =
                                {
                                    LbModuleNumber,
                                    LbDisplayName
                                }
                            }
                        }
                    }
                };
            });

            // Bound before the cached items are added, which works because the
            // ObservableCollection reports each Add to the list view.
            oModuleList.ItemsSource = m_oModules;

            CacheHandler oCashHandler = new CacheHandler();
            foreach (var item in oCashHandler.GetModules())
            {
                m_oModules.Add(item);
            }

            // Only one of the empty-state label and the list is visible at a time; the add and
            // remove paths keep the same rule.
            if (m_oModules.Count == 0)
            {
                labelNoModules.Text = QUAVIVIK.Resources.AppResources.lecture_noData;
                labelNoModules.IsVisible = true;
                oModuleList.IsVisible = false;
            }
            else
            {
                labelNoModules.IsVisible = false;
                oModuleList.IsVisible = true;
            }

            btnAdd.Clicked += BtnAdd_Clicked;

            oModuleList.ItemTapped += ModuleList_ItemSelectedAsync;

        }

        /// <summary>
        /// An empty or null entry does nothing, with no message; any other text, including blanks,
        /// goes to the server check.
        /// </summary>
        private void BtnAdd_Clicked(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(entryModuleNumber.Text))
            {
                oSpinnerGrid.IsVisible = true;
                label_loading.IsVisible = true;
                oSpinner.IsVisible = true;
                oSpinner.IsEnabled = true;
                oSpinner.IsRunning = true;

                // The number is taken as it is at the tap, so the one checked is the one stored.
                string strModuleNumber = entryModuleNumber.Text;

                // The downloads below block their thread, so they run off the UI thread; each UI
                // change is marshalled back with BeginInvokeOnMainThread.
                Task.Run(() =>
                {
                    try
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The spinner is blue while the lookups run and black once the
                            // module's lectures have arrived.
                            oSpinner.Color = Color.Blue;
                        });

                        WebClient client = new WebClient();

                        string strModuleNumbers = client.DownloadString("https://campus-app.example/api/v1/timetable/modules/list");
                        // The server's module list is read as a JSON array of strings.
                        List<string> lModuleNumbers = JsonConvert.DeserializeObject<List<string>>(strModuleNumbers);

                        // Contains needs an exact, case-sensitive match with no trimming, so
                        // "ab12" does not find "AB12".
                        if (lModuleNumbers.Contains(strModuleNumber))
                        {
                            string _uri = "https://campus-app.example/api/v1/timetable/modules/" + strModuleNumber;
                            string content = client.DownloadString(_uri);
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                oSpinner.Color = Color.Black;
                            });
                            // Any download or JSON failure up to this point jumps to the catch
                            // block below.
                            List<Lecture> oKnownLectures = JsonConvert.DeserializeObject<List<Lecture>>(content);

                            // Several lectures can share a title; this keeps the first of each in
                            // order, so ["Math","Math","Physics"] gives ["Math","Physics"].
                            List<string> lTitles = new List<string>();
                            foreach (var item in oKnownLectures)
                            {
                                if (!lTitles.Contains(item.Title))
                                {
                                    lTitles.Add(item.Title);
                                }
                            }

                            string strDisplayName = "";
                            foreach (var item in lTitles)
                            {
                                // Each title ends with a newline, trailing one included, so the
                                // example above becomes "Math\nPhysics\n".
                                strDisplayName += item + Environment.NewLine;
                            }

                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // The spinner is hidden before the confirm dialog, so the dialog
                                // doesn't show over the loading overlay.
                                oSpinnerGrid.IsVisible = false;
                                label_loading.IsVisible = false;
                                oSpinner.IsVisible = false;
                                oSpinner.IsEnabled = false;
                                oSpinner.IsRunning = false;

                                if (await DisplayAlert(QUAVIVIK.Resources.AppResources.lecture_addModuleConfirmTitle, QUAVIVIK.Resources.AppResources.lecture_addModuleConfirmDetail + strDisplayName, QUAVIVIK.Resources.AppResources.x_ok, QUAVIVIK.Resources.AppResources.x_cancel))
                                {
                                    CacheHandler oCashHandler = new CacheHandler();
                                    Module oModule = new Module
                                    {
                                        ModuleNumber = strModuleNumber,
                                        DisplayName = strDisplayName
                                    };
                                    // The cache is always written on confirm, but the visible list
                                    // only gains the module if its number is not already shown.
                                    oCashHandler.AddModule(oModule);

                                    if (!m_oModules.Any(o => o.ModuleNumber == oModule.ModuleNumber))
                                    {
                                        m_oModules.Add(oModule);
                                    }
                                    labelNoModules.IsVisible = false;
                                    oModuleList.IsVisible = true;
                                    // The entry is cleared only after a confirmed add; cancelling
                                    // leaves the number in place to retry.
                                    entryModuleNumber.Text = "";

                                }
                            }
                            );
                        }
                        else
                        {
                            // Unknown module number: the spinner is reset and a not-found message
                            // is shown.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                oSpinnerGrid.IsVisible = false;
                                label_loading.IsVisible = false;
                                oSpinner.IsVisible = false;
                                oSpinner.IsEnabled = false;
                                oSpinner.IsRunning = false;
                                await DisplayAlert(QUAVIVIK.Resources.AppResources.x_error, QUAVIVIK.Resources.AppResources.lectures_CouldNotFindMoldule, QUAVIVIK.Resources.AppResources.x_ok);
                            });
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception from the downloads or parsing resets the spinner and shows
                        // a generic error.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            oSpinnerGrid.IsVisible = false;
                            label_loading.IsVisible = false;
                            oSpinner.IsVisible = false;
                            oSpinner.IsEnabled = false;
                            oSpinner.IsRunning = false;
                            await DisplayAlert(QUAVIVIK.Resources.AppResources.x_error, QUAVIVIK.Resources.AppResources.x_unknownerror, QUAVIVIK.Resources.AppResources.x_cancel);
                        });
                    }
                });
            }

        }
        private void ModuleList_ItemSelectedAsync(object sender, ItemTappedEventArgs e)
        {
            // The task does nothing but post the work back to the main thread, so the dialog and
            // removal run there.
            Task.Run(() =>
            {
                // The try covers only the posting of the lambda; exceptions thrown later inside it
                // do not reach this catch.
                try
                {

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Rows come from m_oModules, so the tapped item is a Module.
                        Module oItem = (Module)e.Item;

                        if (await DisplayAlert(QUAVIVIK.Resources.AppResources.lecture_removeModuleConfirmTitle, oItem.DisplayName, QUAVIVIK.Resources.AppResources.x_ok, QUAVIVIK.Resources.AppResources.x_cancel))
                        {
                            // The row leaves the view first, then the cache, using the same object
                            // that was tapped.
                            m_oModules.Remove(oItem);

                            CacheHandler oCashHandler = new CacheHandler();
                            oCashHandler.RemoveModule(oItem);

                            // No else is needed here: if items remain, the list is already
                            // visible.
                            if (m_oModules.Count == 0)
                            {
                                labelNoModules.Text = QUAVIVIK.Resources.AppResources.lecture_noData;
                                labelNoModules.IsVisible = true;
                                oModuleList.IsVisible = false;
                            }
                        }
                    });
                }
                catch (Exception)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The removal path never shows the spinner; these lines match the add
                        // path's error reset.
                        oSpinnerGrid.IsVisible = false;
                        label_loading.IsVisible = false;
                        oSpinner.IsVisible = false;
                        oSpinner.IsEnabled = false;
                        oSpinner.IsRunning = false;
                        await DisplayAlert(QUAVIVIK.Resources.AppResources.x_error, QUAVIVIK.Resources.AppResources.x_unknownerror, QUAVIVIK.Resources.AppResources.x_cancel);
                    });
                }
            });
        }
    }
}
