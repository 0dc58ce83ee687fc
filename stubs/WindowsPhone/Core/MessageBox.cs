// Stand-in for Silverlight's MessageBox: the box is shown on the phone's screen and answered by the
// user's next `answer` (OK when none was given).
using System.Collections.Concurrent;

namespace System.Windows
{
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2 }

    public static class MessageBox
    {
        internal static readonly ConcurrentQueue<MessageBoxResult> Answers = new ConcurrentQueue<MessageBoxResult>();

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            MessageBoxResult answer;
            if (!Answers.TryDequeue(out answer) || button == MessageBoxButton.OK) answer = MessageBoxResult.OK;
            PhoneScreen.Show("message box: " + (caption == "" ? "" : caption + ": ") + messageBoxText.Replace("\n", " ").Trim() + " -> " + answer);
            return answer;
        }
    }
}
