using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace QUAVIVIK.Logic
{
    /// <summary>
    /// Key/value store kept in files in the app's local data folder, so it survives a restart.
    /// Each file holds the expiry on its first line and the stored text after it.
    /// </summary>
    public class CacheHandler
    {
        //key under which the saved modules are kept
        private const string m_strModulesKey = "modules";

        private static readonly object m_oLock = new object();

        private string m_strFolder;

        //ctor
        public CacheHandler()
        {
            m_strFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "QUAVIVIK");
        }

        /// <summary>
        /// The stored text, or null when there is none, or when it has expired and bIgnoreExpiry
        /// is false.
        /// </summary>
        public string GetStringFromCache(string strKey, bool bIgnoreExpiry = false)
        {
            string strFile = Path.Combine(m_strFolder, strKey);
            string strContent;
            lock (m_oLock)
            {
                if (!File.Exists(strFile))
                    return null;
                strContent = File.ReadAllText(strFile);
            }

            int nLineEnd = strContent.IndexOf('\n');
            if (nLineEnd < 0)
                return null;

            DateTime oExpiry = new DateTime(long.Parse(strContent.Substring(0, nLineEnd), CultureInfo.InvariantCulture));
            if (!bIgnoreExpiry && oExpiry < DateTime.Now)
                return null;

            return strContent.Substring(nLineEnd + 1);
        }

        /// <summary>
        /// Stores the text under the key, valid for nDays days from now.
        /// </summary>
        public void SaveToCache(string strKey, string strValue, int nDays)
        {
            string strExpiry = DateTime.Now.AddDays(nDays).Ticks.ToString(CultureInfo.InvariantCulture);
            lock (m_oLock)
            {
                Directory.CreateDirectory(m_strFolder);
                File.WriteAllText(Path.Combine(m_strFolder, strKey), strExpiry + "\n" + strValue);
            }
        }

        public void Empty(string strKey)
        {
            string strFile = Path.Combine(m_strFolder, strKey);
            lock (m_oLock)
            {
                if (File.Exists(strFile))
                    File.Delete(strFile);
            }
        }

        //the saved modules, an empty list when there are none
        public List<Module> GetModules()
        {
            string strModules = GetStringFromCache(m_strModulesKey, true);
            if (string.IsNullOrEmpty(strModules))
                return new List<Module>();

            return JsonConvert.DeserializeObject<List<Module>>(strModules);
        }

        /// <summary>
        /// Saves the module; a saved module with the same number is replaced.
        /// </summary>
        public void AddModule(Module oModule)
        {
            List<Module> oModules = GetModules().Where(x => x.ModuleNumber != oModule.ModuleNumber).ToList();
            oModules.Add(oModule);
            SaveToCache(m_strModulesKey, JsonConvert.SerializeObject(oModules), 10000);
        }

        //removes by module number, so a copy of a saved module removes it too
        public void RemoveModule(Module oModule)
        {
            List<Module> oModules = GetModules().Where(x => x.ModuleNumber != oModule.ModuleNumber).ToList();
            SaveToCache(m_strModulesKey, JsonConvert.SerializeObject(oModules), 10000);
        }
    }
}
