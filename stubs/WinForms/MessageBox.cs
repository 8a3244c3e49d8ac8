// Stand-in for System.Windows.Forms.MessageBox (WinForms does not run on .NET for Linux):
// the message goes to standard error.
using System;

namespace System.Windows.Forms
{
    public enum MessageBoxButtons
    {
        OK,
    }

    public enum MessageBoxIcon
    {
        Information,
    }

    public static class MessageBox
    {
        public static void Show(string text)
        {
            Console.Error.WriteLine(text);
        }

        public static void Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            Console.Error.WriteLine(caption + ": " + text);
        }
    }
}
