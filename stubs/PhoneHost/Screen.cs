// Part of the phone platform stand-in: shows the current page as text, as a renderer would, and
// passes the user's taps and typing on to the controls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class Screen
    {
        //what a number on the screen stands for
        private class Target
        {
            public Element Element;
            public int Row;
            public int Section;
        }

        private readonly PhonePlatform m_oPlatform;
        private readonly Application m_oApp;
        private readonly List<Target> m_oTargets = new List<Target>();
        private Page m_oShownPage;

        //the alert waiting for an answer, or null
        public AlertArguments Alert { get; private set; }

        public Screen(PhonePlatform oPlatform, Application oApp)
        {
            m_oPlatform = oPlatform;
            m_oApp = oApp;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (oPage, oAlert) => Alert = oAlert);
            Render();
        }

        private MasterDetailPage Menu => (MasterDetailPage)m_oApp.MainPage;

        //the menu's list of entries
        private ListView MenuList => ((QUAVIVIK.Views.Menu.MainMenuMaster)Menu.Master).ListView;

        //the page the student sees: the current page of the Detail's navigation
        public Page CurrentPage => ((NavigationPage)Menu.Detail).CurrentPage;

        /// <summary>
        /// Runs the work posted to the main thread until the page has stopped loading and nothing
        /// came for a moment; oChanged gets each new screen. False when it was still loading after
        /// 15 seconds.
        /// </summary>
        public bool Settle(Action<string> oChanged = null)
        {
            string strLast = Render();
            Stopwatch oQuiet = Stopwatch.StartNew();
            Stopwatch oTotal = Stopwatch.StartNew();
            while (oTotal.ElapsedMilliseconds < 15000)
            {
                if (m_oPlatform.RunPosted(20))
                {
                    oQuiet.Restart();
                    string strNow = Render();
                    if (strNow != strLast)
                        oChanged?.Invoke(strNow);
                    strLast = strNow;
                }
                else if (oQuiet.ElapsedMilliseconds > 200 && (Alert != null || !IsLoading(CurrentPage)))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsLoading(Element oElement)
        {
            if (oElement is ActivityIndicator oSpinner)
                return oSpinner.IsRunning;
            return Children(oElement).Any(IsLoading);
        }

        private static IEnumerable<Element> Children(Element oElement)
        {
            switch (oElement)
            {
                case ContentPage oPage: return new Element[] { oPage.Content };
                case ScrollView oScroll: return new Element[] { oScroll.Content };
                case ContentView oView: return new Element[] { oView.Content };
                case Layout<View> oLayout: return oLayout.Children;
                default: return new Element[0];
            }
        }

        /// <summary>
        /// The current page as text, numbering what the student can act on. The page that has come
        /// to the front appears, and the one it replaced disappears, as on a phone.
        /// </summary>
        public string Render()
        {
            Page oPage = CurrentPage;
            if (oPage != m_oShownPage)
            {
                m_oShownPage?.SendDisappearing();
                m_oShownPage = oPage;
                oPage.IsPlatformEnabled = true;
                oPage.SendAppearing();
            }

            m_oTargets.Clear();
            StringBuilder oText = new StringBuilder();
            if (Menu.IsPresented)
            {
                // The open menu covers the page; its entries are chosen with "menu N".
                oText.AppendLine("== " + Menu.Master.Title + " ==");
                foreach (QUAVIVIK.Logic.MainMenu.MainMenuMenuItem oItem in (IList)MenuList.ItemsSource)
                    oText.AppendLine("menu " + (oItem.Id + 1) + ": " + oItem.Title);
                return oText.ToString();
            }
            oText.AppendLine("== " + oPage.Title + " ==");
            Walk(oPage, oText);
            if (Alert != null)
            {
                oText.AppendLine("ALERT " + Alert.Title + ": " + Alert.Message?.TrimEnd());
                oText.AppendLine(Alert.Accept == null ? "  ok: " + Alert.Cancel : "  ok: " + Alert.Accept + "  cancel: " + Alert.Cancel);
            }
            return oText.ToString();
        }

        private string Number(Element oElement, int nSection = 0, int nRow = 0)
        {
            m_oTargets.Add(new Target { Element = oElement, Section = nSection, Row = nRow });
            return "[" + m_oTargets.Count + "] ";
        }

        private void Walk(Element oElement, StringBuilder oText)
        {
            if (oElement is VisualElement oVisual && !oVisual.IsVisible)
                return;
            string strDisabled = oElement is VisualElement oEnabled && !oEnabled.IsEnabled ? " (disabled)" : "";

            switch (oElement)
            {
                case Label oLabel when !string.IsNullOrEmpty(oLabel.Text):
                    bool bTappable = oLabel.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
                    oText.AppendLine((bTappable ? Number(oLabel) : "") + oLabel.Text);
                    break;
                case Button oButton:
                    oText.AppendLine(Number(oButton) + "button: " + oButton.Text + strDisabled);
                    break;
                case Entry oEntry:
                    oText.AppendLine(Number(oEntry) + "entry: " + oEntry.Text + " (" + oEntry.Placeholder + ")");
                    break;
                case Picker oPicker:
                    string strItems = string.Join(", ", oPicker.Items.Select((x, i) => (i + 1) + " " + x));
                    string strSelected = oPicker.SelectedIndex >= 0 && oPicker.SelectedIndex < oPicker.Items.Count ? oPicker.Items[oPicker.SelectedIndex] : "-";
                    oText.AppendLine(Number(oPicker) + "picker: " + strSelected + strDisabled + "  {" + strItems + "}");
                    break;
                case DatePicker oDatePicker:
                    // Formats with the invariant culture, whereas a phone's date picker shows the
                    // Format in the device's culture.
                    oText.AppendLine(Number(oDatePicker) + "date: " + oDatePicker.Date.ToString(oDatePicker.Format, CultureInfo.InvariantCulture) + strDisabled);
                    break;
                case TimePicker oTimePicker:
                    oText.AppendLine(Number(oTimePicker) + "time: " + DateTime.Today.Add(oTimePicker.Time).ToString(oTimePicker.Format, CultureInfo.InvariantCulture));
                    break;
                case ListView oList:
                    for (int nRow = 0; nRow < oList.TemplatedItems.Count; nRow++)
                    {
                        Cell oCell = oList.TemplatedItems[nRow];
                        oText.AppendLine((oCell.IsEnabled ? Number(oList, 0, nRow) : "  - ") + CellText(oCell));
                    }
                    break;
                case TableView oTable:
                    for (int nSection = 0; nSection < oTable.Root.Count; nSection++)
                    {
                        oText.AppendLine("# " + oTable.Root[nSection].Title);
                        for (int nRow = 0; nRow < oTable.Root[nSection].Count; nRow++)
                            oText.AppendLine(Number(oTable, nSection, nRow) + CellText(oTable.Root[nSection][nRow]));
                    }
                    break;
                case WebView oWebView:
                    oText.AppendLine("web: " + (oWebView.Source as UrlWebViewSource)?.Url);
                    break;
                case Image oImage when oImage.Source != null:
                    oText.AppendLine("image: " + ImageText(oImage.Source));
                    break;
                default:
                    foreach (Element oChild in Children(oElement))
                        Walk(oChild, oText);
                    break;
            }
        }

        private static string CellText(Cell oCell)
        {
            switch (oCell)
            {
                case TextCell oTextCell:
                    return oTextCell.Text;
                case ViewCell oViewCell:
                    StringBuilder oText = new StringBuilder();
                    Labels(oViewCell.View, oText);
                    return oText.ToString().TrimEnd(' ', '|');
                default:
                    return "";
            }
        }

        private static void Labels(Element oElement, StringBuilder oText)
        {
            if (oElement is Label oLabel && !string.IsNullOrEmpty(oLabel.Text))
                oText.Append(oLabel.Text.Trim().Replace(Environment.NewLine, ", ") + " | ");
            foreach (Element oChild in Children(oElement))
                Labels(oChild, oText);
        }

        private static string ImageText(ImageSource oSource)
        {
            switch (oSource)
            {
                case UriImageSource oUri:
                    return oUri.Uri?.ToString();
                case StreamImageSource oStream:
                    using (Stream oData = ((IStreamImageSource)oStream).GetStreamAsync().Result)
                        return oData == null ? "(missing)" : "(" + oData.Length + " bytes)";
                default:
                    return oSource.ToString();
            }
        }

        /// <summary>
        /// Carries out one command of the student; returns what went wrong, or null.
        /// </summary>
        public string Run(string strLine)
        {
            string[] oWords = strLine.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (oWords.Length == 0 || oWords[0] == "show")
                return null;
            string strVerb = oWords[0];

            if (Alert != null)
            {
                if (strVerb != "ok" && strVerb != "cancel")
                    return "answer the alert first: ok or cancel";
                AlertArguments oAlert = Alert;
                Alert = null;
                oAlert.SetResult(strVerb == "ok" && oAlert.Accept != null);
                return null;
            }

            if (strVerb == "menu")
            {
                IList oItems = (IList)MenuList.ItemsSource;
                if (oWords.Length == 1)
                {
                    Menu.IsPresented = true;
                    return null;
                }
                if (!int.TryParse(oWords[1], out int nItem) || nItem < 1 || nItem > oItems.Count)
                    return "no menu entry " + oWords[1];
                MenuList.SelectedItem = oItems[nItem - 1];
                return null;
            }

            if (strVerb == "back")
            {
                NavigationPage oNavigation = (NavigationPage)Menu.Detail;
                if (oNavigation.Navigation.NavigationStack.Count < 2)
                    return "nothing to go back to";
                oNavigation.PopAsync();
                return null;
            }

            if (oWords.Length < 2 || !int.TryParse(oWords[1], out int nNumber) || nNumber < 1 || nNumber > m_oTargets.Count)
                return "unknown command or number: " + strLine;
            Target oTarget = m_oTargets[nNumber - 1];
            string strArgument = oWords.Length > 2 ? oWords[2] : "";
            if (oTarget.Element is VisualElement oVisual && !oVisual.IsEnabled)
                return "that is disabled";

            switch (strVerb + " " + oTarget.Element.GetType().Name)
            {
                case "tap Button":
                    ((Button)oTarget.Element).SendClicked();
                    return null;
                case "tap ListView":
                    ListView oList = (ListView)oTarget.Element;
                    oList.NotifyRowTapped(oTarget.Row, oList.TemplatedItems[oTarget.Row]);
                    return null;
                case "tap TableView":
                    ((TableView)oTarget.Element).Model.RowSelected(oTarget.Section, oTarget.Row);
                    return null;
                case "tap Label":
                    foreach (TapGestureRecognizer oTap in ((Label)oTarget.Element).GestureRecognizers.OfType<TapGestureRecognizer>())
                        oTap.SendTapped((Label)oTarget.Element);
                    return null;
                // Setting Text raises TextChanged but not Completed, unlike typing on a phone and
                // pressing return, so Completed handlers don't run.
                case "type Entry":
                    ((Entry)oTarget.Element).Text = strArgument;
                    return null;
                case "pick Picker":
                    Picker oPicker = (Picker)oTarget.Element;
                    if (!int.TryParse(strArgument, out int nIndex) || nIndex < 1 || nIndex > oPicker.Items.Count)
                        return "no item " + strArgument;
                    oPicker.SelectedIndex = nIndex - 1;
                    return null;
                case "date DatePicker":
                    if (!DateTime.TryParseExact(strArgument, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime oDate))
                        return "a date is written dd-MM-yyyy";
                    ((DatePicker)oTarget.Element).Date = oDate;
                    return null;
                case "time TimePicker":
                    if (!TimeSpan.TryParseExact(strArgument, "hh\\:mm", CultureInfo.InvariantCulture, out TimeSpan oTime))
                        return "a time is written HH:mm";
                    ((TimePicker)oTarget.Element).Time = oTime;
                    return null;
                default:
                    return "can't " + strVerb + " that";
            }
        }
    }
}
