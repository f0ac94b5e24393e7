// Stand-in of Silverlight for Windows Phone: a message box is the phone's part; it prints what it asks and takes the host's answer.
using System.Collections.Generic;

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    public static class MessageBox
    {
        private static readonly Queue<MessageBoxResult> Answers = new Queue<MessageBoxResult>();
        private static readonly List<string> ShownTexts = new List<string>();

        /// <summary>
        /// The texts of every message shown so far.
        /// </summary>
        public static IList<string> Shown
        {
            get { return ShownTexts; }
        }

        /// <summary>
        /// The user's answer to the next message that asks; without one, OK-only boxes answer OK
        /// and the others Cancel.
        /// </summary>
        public static void Answer(MessageBoxResult result)
        {
            Answers.Enqueue(result);
        }

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, string.Empty, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            ShownTexts.Add(messageBoxText);
            MessageBoxResult result = Answers.Count > 0 ? Answers.Dequeue() : (button == MessageBoxButton.OK ? MessageBoxResult.OK : MessageBoxResult.Cancel);
            Console.WriteLine("MessageBox [{0}] {1} -> {2}", caption, messageBoxText, result);
            return result;
        }
    }
}
