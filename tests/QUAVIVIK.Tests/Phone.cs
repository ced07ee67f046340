using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CampusApi;
using PhoneHost;
using Plugin.Multilingual;
using QUAVIVIK;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QUAVIVIK.Tests
{
    /// <summary>
    /// A phone for one test: its own empty local data folder, English as the device's language,
    /// CampusApi on a free port (or no server at all) and the app started on the PhoneHost.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly CampusApiServer m_oServer;
        private readonly string m_strAddress;

        public PhonePlatform Platform { get; private set; }
        public Screen Screen { get; private set; }

        //a fresh local data folder, so each test starts as a new install
        public static void NewInstall()
        {
            string strFolder = Path.Combine(Path.GetTempPath(), "quavivik-tests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(strFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", strFolder);
            CrossMultilingual.Current.CurrentCultureInfo = new CultureInfo("en");
        }

        public Phone(bool bServer = true, bool bNewInstall = true)
        {
            if (bNewInstall)
                NewInstall();
            TcpListener oPort = new TcpListener(IPAddress.Loopback, 0);
            oPort.Start();
            m_strAddress = "http://127.0.0.1:" + ((IPEndPoint)oPort.LocalEndpoint).Port + "/";
            oPort.Stop();
            if (bServer)
                m_oServer = new CampusApiServer(m_strAddress);
            Start();
        }

        //starts the app, again on the same data after a restart
        public void Start()
        {
            Platform = new PhonePlatform(m_strAddress);
            Screen = new Screen(Platform, new App());
            Assert.True(Screen.Settle());
        }

        //carries out the student's commands, each until the page has settled
        public void Do(params string[] oCommands)
        {
            foreach (string strCommand in oCommands)
            {
                Assert.Null(Screen.Run(strCommand));
                Assert.True(Screen.Settle());
            }
        }

        public T Find<T>(string strName) where T : Element
        {
            return Screen.CurrentPage.FindByName<T>(strName);
        }

        public void Tap(string strButton)
        {
            Find<Button>(strButton).SendClicked();
            Assert.True(Screen.Settle());
        }

        public void Type(string strEntry, string strText)
        {
            Find<Entry>(strEntry).Text = strText;
        }

        public void Pick(string strPicker, int nIndex)
        {
            Find<Picker>(strPicker).SelectedIndex = nIndex;
            Assert.True(Screen.Settle());
        }

        public void Date(string strPicker, DateTime oDate)
        {
            Find<DatePicker>(strPicker).Date = oDate;
            Assert.True(Screen.Settle());
        }

        public void TapRow(string strList, int nRow)
        {
            ListView oList = Find<ListView>(strList);
            oList.NotifyRowTapped(nRow, oList.TemplatedItems[nRow]);
            Assert.True(Screen.Settle());
        }

        //the rows' items of a list on the current page
        public List<T> Rows<T>(string strList)
        {
            return ((IEnumerable)Find<ListView>(strList).ItemsSource).Cast<T>().ToList();
        }

        //the next such weekday after today, inside the weeks that CampusApi dates
        public static DateTime Next(DayOfWeek eDay)
        {
            int nDays = ((int)eDay - (int)DateTime.Today.DayOfWeek + 7) % 7;
            return DateTime.Today.AddDays(nDays == 0 ? 7 : nDays);
        }

        public void Dispose()
        {
            m_oServer?.Dispose();
        }
    }
}
