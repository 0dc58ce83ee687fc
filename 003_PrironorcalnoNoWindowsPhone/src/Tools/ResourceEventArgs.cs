/*
 * Carries the outcome of a resource load to ResourceCompleted subscribers: either a bitmap with a
 * string flag, or an exception. RequestController.NotificationResource builds it with the bitmap
 * constructor. Each constructor leaves the other case's properties unset, so subscribers can tell
 * the two cases apart by which values are null.
 */
using System;
using System.Windows.Media.Imaging;
using Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects;
namespace Prironor.calnoNo.WindowsPhone.Tools
{
    public class ResourceEventArgs : EventArgs
    {
        private BitmapImage result;

        private string resourceFlag;

        private Exception error;

        public BitmapImage Result
        {
            get { return this.result; }
            set { this.result = value; }
        }

        public string ResourceFlag
        {
            get { return this.resourceFlag; }
            set { this.resourceFlag = value; }
        }

        public Exception Error
        {
            get { return this.error; }
            set { this.error = value; }
        }

        /// <summary>
        /// Error stays null on this path.
        /// </summary>
        public ResourceEventArgs(BitmapImage result, string resourceFlag)
        {
            this.Result = result;
            this.ResourceFlag = resourceFlag;
        }

        /// <summary>
        /// Result and ResourceFlag stay null when built from an exception.
        /// </summary>
        public ResourceEventArgs(System.Exception exception)
        {
            this.Error = exception;
        }
    }
}
