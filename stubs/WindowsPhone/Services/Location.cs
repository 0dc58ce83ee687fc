// Stand-in for the phone's location service (System.Device.Location). The phone's place comes from
// the PHONE_LOCATION setting ("lat,lon", default Beijing); any other value means location is off.
// Start reports the status (Initializing, then Ready) and then the position on the UI thread, as the
// phone does.
using System.Globalization;
using System.Windows;

namespace System.Device.Location
{
    public enum GeoPositionAccuracy
    {
        Default,
        High
    }

    public enum GeoPositionStatus
    {
        Ready,
        Initializing,
        NoData,
        Disabled
    }

    public class GeoCoordinate
    {
        public GeoCoordinate(double latitude, double longitude)
        {
            if (double.IsNaN(latitude) || latitude < -90 || latitude > 90) throw new ArgumentOutOfRangeException("latitude");
            if (double.IsNaN(longitude) || longitude < -180 || longitude > 180) throw new ArgumentOutOfRangeException("longitude");
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }

        /// <summary>Every coordinate made in the stand-in is a known one.</summary>
        public bool IsUnknown
        {
            get { return false; }
        }

        public override string ToString()
        {
            return Latitude.ToString(CultureInfo.InvariantCulture) + "," + Longitude.ToString(CultureInfo.InvariantCulture);
        }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(T location)
        {
            Location = location;
        }

        public T Location { get; private set; }
    }

    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position)
        {
            Position = position;
        }

        public GeoPosition<T> Position { get; private set; }
    }

    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status)
        {
            Status = status;
        }

        public GeoPositionStatus Status { get; private set; }
    }

    public class GeoCoordinateWatcher
    {
        bool started;

        /// <summary>
        /// desiredAccuracy is ignored here, since the place always comes from PHONE_LOCATION. On
        /// the phone it selects how precise a fix the watcher seeks.
        /// </summary>
        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy)
        {
            Status = GeoPositionStatus.NoData;
        }

        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        public double MovementThreshold { get; set; }

        public GeoPositionStatus Status { get; private set; }

        public void Start()
        {
            started = true;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (!started) return;
                GeoCoordinate place = Place();
                if (place != null) Report(GeoPositionStatus.Initializing);
                Report(place == null ? GeoPositionStatus.Disabled : GeoPositionStatus.Ready);
                if (place != null && started && PositionChanged != null)
                    PositionChanged(this, new GeoPositionChangedEventArgs<GeoCoordinate>(new GeoPosition<GeoCoordinate>(place)));
            });
        }

        void Report(GeoPositionStatus status)
        {
            Status = status;
            if (StatusChanged != null) StatusChanged(this, new GeoPositionStatusChangedEventArgs(Status));
        }

        public void Stop()
        {
            started = false;
            Status = GeoPositionStatus.Disabled;
        }

        static GeoCoordinate Place()
        {
            string[] parts = (Environment.GetEnvironmentVariable("PHONE_LOCATION") ?? "39.9042,116.4074").Split(',');
            double latitude, longitude;
            if (parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
            {
                try
                {
                    return new GeoCoordinate(latitude, longitude);
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
            return null;
        }
    }
}
