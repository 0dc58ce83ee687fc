using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Windows;
using System.Windows.Media;
using Microsoft.Phone.Net.NetworkInformation;

namespace ShouJiLingShengKu_Client_ChaoLiu
{
    /// <summary>
    /// The ringtone server's addresses, the network check, the favourites file and the lookup of
    /// named controls in the visual tree.
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Tone list address: page number first, type string ("-1", "T_" category, "S_" keyword) second.
        /// </summary>
        public static string InterfaceUrl = "http://ringtone.example/list.ashx?page={0}&type={1}";

        static string DiggUrl = "http://ringtone.example/digg.ashx?id={0}";

        /// <summary>
        /// Raw tone records joined by the full-width '｜', newest first.
        /// </summary>
        const string FavoriteFile = "MyFavite.txt";

        /// <summary>
        /// The name of the phone's current connection type, "None" when there is no network.
        /// </summary>
        public static string GetNetStates()
        {
            return NetworkInterface.NetworkInterfaceType.ToString();
        }

        /// <summary>
        /// Tells the server a tone was opened, which raises its popularity. The answer is not read.
        /// </summary>
        public static void Digg(string id)
        {
            WebClient webClient = new WebClient();
            webClient.DownloadStringAsync(new Uri(string.Format(DiggUrl, Uri.EscapeDataString(id)), UriKind.Absolute));
        }

        public static string ReadFile()
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.FileExists(FavoriteFile))
                    {
                        return "";
                    }
                    using (StreamReader reader = new StreamReader(store.OpenFile(FavoriteFile, FileMode.Open, FileAccess.Read)))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Replaces the whole favourites file with the given text.
        /// </summary>
        public static bool WriteMyFavorite(string content)
        {
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (StreamWriter writer = new StreamWriter(store.OpenFile(FavoriteFile, FileMode.Create, FileAccess.Write)))
                    {
                        writer.Write(content);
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
        /// Removes the first stored record equal to the given one and keeps the rest in order.
        /// </summary>
        public static bool DeleteMyFavorite(string tag)
        {
            List<string> list = new List<string>(ReadFile().Split('｜'));
            if (!list.Remove(tag))
            {
                return false;
            }
            return WriteMyFavorite(string.Join("｜", list.ToArray()));
        }

        /// <summary>
        /// The first descendant of obj (depth first) of type T with the given name, or null.
        /// </summary>
        public T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                T element = child as T;
                if (element != null && element.Name == name)
                {
                    return element;
                }
                element = GetChildObject<T>(child, name);
                if (element != null)
                {
                    return element;
                }
            }
            return null;
        }
    }
}
