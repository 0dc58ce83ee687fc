// Stand-in for the phone's launchers and choosers (Microsoft.Phone.Tasks). A launcher records what
// the phone would have opened on the phone's screen log and leaves the app (Deactivated) until the
// back key returns to it (Activated, its frame focused); a chooser records what it opened and then
// reports the user's choice through Completed on the UI thread: the camera takes a small picture,
// the ringtone screen saves the tone.
using System;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Windows;
using Microsoft.Phone.Shell;
using SkiaSharp;

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult
    {
        None,
        OK,
        Cancel
    }

    public class TaskEventArgs : EventArgs
    {
        public TaskEventArgs(TaskResult taskResult)
        {
            TaskResult = taskResult;
        }

        public TaskResult TaskResult { get; private set; }
    }

    public class PhotoResult : TaskEventArgs
    {
        public PhotoResult(TaskResult taskResult, Stream chosenPhoto) : base(taskResult)
        {
            ChosenPhoto = chosenPhoto;
        }

        public Stream ChosenPhoto { get; private set; }
    }

    public abstract class ChooserBase<TTaskEventArgs> where TTaskEventArgs : TaskEventArgs
    {
        public event EventHandler<TTaskEventArgs> Completed;

        public abstract void Show();

        internal void Complete(TTaskEventArgs e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (Completed != null) Completed(this, e);
            });
        }
    }

    /// <summary>The user takes a picture: a small landscape JPEG of sky over ground.</summary>
    public sealed class CameraCaptureTask : ChooserBase<PhotoResult>
    {
        public override void Show()
        {
            PhoneScreen.Show("CameraCaptureTask");
            using (SKBitmap picture = new SKBitmap(320, 240))
            {
                using (SKCanvas canvas = new SKCanvas(picture))
                {
                    canvas.Clear(new SKColor(0x87, 0xCE, 0xEB));
                    using (SKPaint ground = new SKPaint { Color = new SKColor(0x55, 0x8B, 0x2F) })
                        canvas.DrawRect(0, 160, 320, 80, ground);
                }
                using (SKData jpeg = picture.Encode(SKEncodedImageFormat.Jpeg, 85))
                    Complete(new PhotoResult(TaskResult.OK, new MemoryStream(jpeg.ToArray())));
            }
        }
    }

    /// <summary>The user saves the tone on the phone's ringtone screen.</summary>
    public sealed class SaveRingtoneTask : ChooserBase<TaskEventArgs>
    {
        public Uri Source { get; set; }

        public string DisplayName { get; set; }

        public override void Show()
        {
            PhoneScreen.Show("SaveRingtoneTask: " + DisplayName + " " + Source);
            Complete(new TaskEventArgs(TaskResult.OK));
        }
    }

    /// <summary>The phone away from the app, in a launcher; back returns to the app that opened it.</summary>
    internal static class Launcher
    {
        static Application openedBy;

        internal static void Open(string line)
        {
            PhoneScreen.Show(line);
            openedBy = Application.Current;
            PhoneApplicationService.Current?.Deactivate();
        }

        internal static bool Return()
        {
            if (openedBy == null || openedBy != Application.Current) return false;
            openedBy = null;
            PhoneApplicationService.Current?.Activate();
            Application.Current.RootVisual?.RaiseGotFocus();
            return true;
        }
    }

    public sealed class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Launcher.Open("WebBrowserTask: " + Uri);
        }
    }

    public enum MarketplaceContentType
    {
        Applications
    }

    public sealed class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }

        public string ContentIdentifier { get; set; }

        public void Show()
        {
            Launcher.Open("MarketplaceDetailTask: " + ContentType + " " + ContentIdentifier);
        }
    }

    public sealed class PhoneCallTask
    {
        public string PhoneNumber { get; set; }

        public string DisplayName { get; set; }

        public void Show()
        {
            Launcher.Open("PhoneCallTask: " + PhoneNumber + (string.IsNullOrEmpty(DisplayName) ? "" : " (" + DisplayName + ")"));
        }
    }

    public sealed class SmsComposeTask
    {
        public string To { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            Launcher.Open("SmsComposeTask: " + To + " " + Body);
        }
    }

    public sealed class EmailComposeTask
    {
        public string To { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public void Show()
        {
            Launcher.Open("EmailComposeTask: " + To + " " + Subject + " " + Body);
        }
    }

    public enum MediaLocationType
    {
        Install,
        Data
    }

    [Flags]
    public enum MediaPlaybackControls
    {
        Pause = 1,
        Stop = 2
    }

    public sealed class MediaPlayerLauncher
    {
        public Uri Media { get; set; }

        public MediaLocationType Location { get; set; }

        public MediaPlaybackControls Controls { get; set; }

        public void Show()
        {
            Launcher.Open("MediaPlayerLauncher: " + Media);
        }
    }

    public sealed class BingMapsTask
    {
        public GeoCoordinate Center { get; set; }

        public double ZoomLevel { get; set; }

        public void Show()
        {
            Launcher.Open("BingMapsTask: " + Center + " zoom " + ZoomLevel.ToString(CultureInfo.InvariantCulture));
        }
    }
}
