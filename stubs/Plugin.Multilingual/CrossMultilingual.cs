// Stand-in for the Plugin.Multilingual package, which NuGet does not serve: only the members
// that the app calls, the device's culture and the app's current culture.
using System.Globalization;
using System.Threading;

namespace Plugin.Multilingual
{
    public class CrossMultilingual
    {
        public static CrossMultilingual Current { get; } = new CrossMultilingual();

        //the culture the device is set to
        public CultureInfo DeviceCultureInfo
        {
            get { return CultureInfo.InstalledUICulture; }
        }

        //the culture of the app's threads; setting it changes it for every thread of the app
        public CultureInfo CurrentCultureInfo
        {
            get { return CultureInfo.CurrentUICulture; }
            set
            {
                CultureInfo.DefaultThreadCurrentCulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
                Thread.CurrentThread.CurrentCulture = value;
                Thread.CurrentThread.CurrentUICulture = value;
            }
        }
    }
}
