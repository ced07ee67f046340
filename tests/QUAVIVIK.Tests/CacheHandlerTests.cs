/*
 * Checks the cache kept in the data folder: entries with a lifetime, reading past it, removal, and
 * the stored module list. A new CacheHandler reads what another one wrote, so the state lives on
 * disk and not in the object.
 */
using System.Linq;
using Newtonsoft.Json;
using QUAVIVIK.Logic;
using Xunit;

namespace QUAVIVIK.Tests
{
    public class CacheHandlerTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so each test here starts with its own empty
        /// data folder and English culture.
        /// </summary>
        public CacheHandlerTests()
        {
            Phone.NewInstall();
        }

        [Fact]
        public void ExpiredEntryIsGoneUnlessExpiryIsIgnored()
        {
            CacheHandler oCache = new CacheHandler();
            // A lifetime of -1 is already over, so only the read that ignores expiry still returns
            // the entry.
            oCache.SaveToCache("room_list", "[\"A12\"]", -1);
            oCache.SaveToCache("event_data", "[]", 1);

            Assert.Null(oCache.GetStringFromCache("room_list"));
            Assert.Equal("[\"A12\"]", oCache.GetStringFromCache("room_list", true));
            Assert.Equal("[]", new CacheHandler().GetStringFromCache("event_data"));
            Assert.Null(oCache.GetStringFromCache("cafeteria_data", true));

            oCache.Empty("event_data");
            Assert.Null(oCache.GetStringFromCache("event_data", true));
        }

        [Fact]
        public void AddModuleReplacesTheSameNumberAndRemoveTakesACopy()
        {
            CacheHandler oCache = new CacheHandler();
            Assert.Empty(oCache.GetModules());
            oCache.AddModule(new Module { ModuleNumber = "1001", DisplayName = "old" });
            oCache.AddModule(new Module { ModuleNumber = "1002", DisplayName = "B" });
            // Adding number 1001 again drops the old entry and appends the new one, so 1001 ends
            // up after 1002.
            oCache.AddModule(new Module { ModuleNumber = "1001", DisplayName = "A" });

            Assert.Equal(new[] { "1002 B", "1001 A" }, oCache.GetModules().Select(x => x.ModuleNumber + " " + x.DisplayName));

            // The JSON round trip gives an equal but separate object, so removal has to match
            // without object identity.
            Module oCopy = JsonConvert.DeserializeObject<Module>(JsonConvert.SerializeObject(oCache.GetModules()[0]));
            oCache.RemoveModule(oCopy);
            Assert.Equal(new[] { "1001" }, new CacheHandler().GetModules().Select(x => x.ModuleNumber));
        }
    }
}
