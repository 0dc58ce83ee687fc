// Stand-in for the XNA framework parts a phone app may call: the vector type of sensor readings,
// the framework dispatcher and the media player's state (nothing plays through XNA here).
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
}
