// Stand-in for the phone platform (Android/iOS) that hosts App, which cannot run here. It does
// only the platform's part: the platform services with a real main thread, the device's handling
// of addresses (printed as OPEN <uri>), and sending the campus hosts' requests to CampusApi.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class PhonePlatform : IPlatformServices, ISystemResourcesProvider, IWebRequestCreate
    {
        //the hosts of the campus web services, answered by CampusApi
        private static readonly string[] m_oCampusHosts = { "campus-app.example", "lecture-app.example", "rooms.example", "events-app.example" };

        private static readonly HttpClient m_oHttpClient = new HttpClient();

        private readonly BlockingCollection<Action> m_oQueue = new BlockingCollection<Action>();
        private readonly Thread m_oMainThread = Thread.CurrentThread;
        private readonly Uri m_oCampusApi;

        //the addresses handed to the device's browser or mail app
        public List<Uri> OpenedUris { get; } = new List<Uri>();

        /// <summary>
        /// Becomes the platform of Xamarin.Forms, with the calling thread as main thread, and sends
        /// the requests for the campus hosts to strCampusApi, such as "http://127.0.0.1:5080/".
        /// </summary>
        public PhonePlatform(string strCampusApi)
        {
            m_oCampusApi = new Uri(strCampusApi);
            foreach (string strHost in m_oCampusHosts)
            {
                WebRequest.RegisterPrefix("https://" + strHost + "/", this);
            }
            Device.PlatformServices = this;
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(this);
            Device.SetIdiom(TargetIdiom.Phone);
        }

        //the same path on CampusApi
        public WebRequest Create(Uri oUri)
        {
            return WebRequest.CreateHttp(new Uri(((PhonePlatform)Device.PlatformServices).m_oCampusApi, oUri.PathAndQuery));
        }

        /// <summary>
        /// Runs the work posted to the main thread, waiting up to nWaitMs for some; false when none
        /// came.
        /// </summary>
        public bool RunPosted(int nWaitMs)
        {
            if (!m_oQueue.TryTake(out Action oAction, nWaitMs))
                return false;
            oAction();
            return true;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != m_oMainThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action oAction)
        {
            m_oQueue.Add(oAction);
        }

        public void StartTimer(TimeSpan oInterval, Func<bool> oCallback)
        {
            Task.Delay(oInterval).ContinueWith(x => BeginInvokeOnMainThread(() =>
            {
                if (oCallback())
                    StartTimer(oInterval, oCallback);
            }));
        }

        public void OpenUriAction(Uri oUri)
        {
            OpenedUris.Add(oUri);
            Console.WriteLine("OPEN " + oUri);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string strInput)
        {
            return GetMD5Hash(strInput);
        }

        public string GetMD5Hash(string strInput)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(strInput))).ToLowerInvariant();
        }

        public async Task<Stream> GetStreamAsync(Uri oUri, CancellationToken oToken)
        {
            return await m_oHttpClient.GetStreamAsync(oUri, oToken);
        }

        public double GetNamedSize(NamedSize eSize, Type oTargetElementType, bool bUseOldSizes)
        {
            switch (eSize)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 20;
                default: return 14;
            }
        }

        public Color GetNamedColor(string strName)
        {
            return Color.Default;
        }

        public SizeRequest GetNativeSize(VisualElement oView, double dWidthConstraint, double dHeightConstraint)
        {
            return new SizeRequest(new Size(0, 0));
        }

        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }

        public Ticker CreateTicker()
        {
            throw new NotSupportedException("no animations on this host");
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new Store();
        }

        //the app's own store, a folder under the temporary folder (image caching)
        private class Store : IIsolatedStorageFile
        {
            private readonly string m_strFolder = Path.Combine(Path.GetTempPath(), "PhoneHost");

            private string Full(string strPath) => Path.Combine(m_strFolder, strPath);

            public Task CreateDirectoryAsync(string strPath) => Task.FromResult(Directory.CreateDirectory(Full(strPath)));

            public Task<bool> GetDirectoryExistsAsync(string strPath) => Task.FromResult(Directory.Exists(Full(strPath)));

            public Task<bool> GetFileExistsAsync(string strPath) => Task.FromResult(File.Exists(Full(strPath)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string strPath) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(strPath))));

            public Task<Stream> OpenFileAsync(string strPath, FileMode eMode, FileAccess eAccess) => OpenFileAsync(strPath, eMode, eAccess, FileShare.Read);

            public Task<Stream> OpenFileAsync(string strPath, FileMode eMode, FileAccess eAccess, FileShare eShare) => Task.FromResult<Stream>(new FileStream(Full(strPath), eMode, eAccess, eShare));
        }

        public void QuitApplication()
        {
        }
    }
}
