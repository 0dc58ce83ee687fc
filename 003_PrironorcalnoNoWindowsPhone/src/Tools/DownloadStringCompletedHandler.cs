/*
 * A delegate whose parameters match a WebClient download-string completion, reusing that event's
 * args type.
 */
using System.Net;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    public delegate void DownloadStringCompletedHandler(object sender, DownloadStringCompletedEventArgs e);
}
