/*
 * Persists values for the application and reads packaged resources. Setting pairs go through
 * ApplicationSettings, keyed values go to files named by their key inside one folder, and
 * GetOffLineFile reads an XML resource named after the AppID from the app package. The writers
 * report success as a bool, and the isolated-file reader returns null instead of throwing.
 */
using System;
using System.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Resources;

namespace pridaTo.Common
{
   /// <summary>
   /// Stores values in isolated storage, either as settings entries or as text files under the
   /// priveVo_Database folder.
   /// </summary>
   internal class FileHelper
    {
        /// <summary>
        /// 存贮存储配置文件，以Key-Value存储
        /// </summary>
        internal static bool SetIsolatedStorageSettings(string key,object value)
        {
            IsolatedStorageSettings SettingsFile = IsolatedStorageSettings.ApplicationSettings;
            try
            {
                // An existing key is overwritten rather than added again, because Add would throw
                // on a duplicate key.
                if (SettingsFile.Contains(key))
                    SettingsFile[key] = value;
                else
                    SettingsFile.Add(key, value);
                return true;
            }
            catch 
            {
                // Any exception, such as a value the settings store rejects, is reported as false.
                return false;
            }
        }
        /// <summary>
        /// 获取本地存贮配置文件.以Key获取Value
        /// </summary>
        internal static object GetIsolatedStorageSettings(string key)
        {
            IsolatedStorageSettings SettingsFile = IsolatedStorageSettings.ApplicationSettings;
            if(SettingsFile.Contains(key))
                return SettingsFile[key];
            return null;
        }
        /// <summary>
        /// 存贮给定的缓冲区值
        /// </summary>
        internal static bool SetIsolatedStorageFile(string key,object value)
        {
            IsolatedStorageFile File = IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                // The folder is created on the first write, because OpenFile does not create
                // missing directories.
                if (!File.DirectoryExists("priveVo_Database"))
                {
                    File.CreateDirectory("priveVo_Database");
                }
                string name = Path.Combine("priveVo_Database", key);
                // FileMode.Create truncates an existing file, so each write replaces the previous
                // value; StreamWriter.Write(object) stores the value's text form.
                using (var stream = File.OpenFile(name, FileMode.Create, FileAccess.ReadWrite))
                {
                    using (var writer = new StreamWriter(stream))
                    {
                        writer.Write(value);
                        writer.AutoFlush = true;
                    }
                }
               return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 获取本地缓存的缓冲去值
        /// </summary>
        internal static object GetIsolatedStorageFile(string key)
        {
            IsolatedStorageFile File=IsolatedStorageFile.GetUserStoreForApplication();
            try
            {
                string str;
                string name = Path.Combine("priveVo_Database", key);
                // A missing file or any read error gives null, so callers treat null as "no cached
                // value".
                using (var stream = File.OpenFile(name, FileMode.Open, FileAccess.Read))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        str = reader.ReadToEnd();
                    }
                }
                return str;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 离线模式读取文件
        /// </summary>
        internal static string GetOffLineFile(string AppID)
        {
            // The resource path is the AppID followed by .xml, relative to the application
            // package; a missing resource gives null.
            StreamResourceInfo s = Application.GetResourceStream(new Uri(AppID + ".xml", UriKind.Relative));
            if (s != null)
            {
                StreamReader stream = new StreamReader(s.Stream);
                string content = stream.ReadToEnd();
                s.Stream.Close();
                s.Stream.Dispose();
                return content;
            }
            else
                return null;
        }
    }
}
