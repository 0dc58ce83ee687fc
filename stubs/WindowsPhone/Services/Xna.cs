// Stand-in for the XNA framework parts a phone app may call: the vector type of sensor readings,
// the framework dispatcher, the media player's state (nothing plays through XNA here) and the
// phone's picture library (files in a Pictures folder beside the app's isolated storage).
using System;
using System.IO;
using System.Windows;

namespace Microsoft.Xna.Framework
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public static class FrameworkDispatcher
    {
        /// <summary>Pumps XNA's pending events; the stand-in has none.</summary>
        public static void Update()
        {
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState
    {
        Stopped,
        Playing,
        Paused
    }

    public static class MediaPlayer
    {
        public static MediaState State
        {
            get { return MediaState.Stopped; }
        }
    }

    public class MediaLibrary
    {
        /// <summary>Keeps the picture as Pictures/name beside the app's isolated storage.</summary>
        public void SavePicture(string name, Stream source)
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pictures");
            Directory.CreateDirectory(dir);
            using (var file = File.Create(Path.Combine(dir, name)))
            {
                source.CopyTo(file);
                PhoneScreen.Show("picture saved: " + name + " (" + file.Length + " bytes)");
            }
        }
    }
}
