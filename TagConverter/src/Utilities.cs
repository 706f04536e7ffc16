/*
 * Shows the application-wide wait cursor while an operation runs. A HourGlass in a using block
 * sets it on construction and clears it on Dispose. Enabled is static, so an inner instance's
 * Dispose clears the cursor even while an outer one is still alive.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace TagConverter
{
    public class HourGlass : IDisposable
    {
        public HourGlass()
        {
            Enabled = true;
        }

        public void Dispose()
        {
            Enabled = false;
        }
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hWnd, Int32 msg, IntPtr wp, IntPtr lp);
        public static bool Enabled
        {
            get
            {
                return Application.UseWaitCursor;
            }
            set
            {
                // Setting the current value again returns early, so no message is sent.
                if (value == Application.UseWaitCursor)
                    return;

                Application.UseWaitCursor = value;
                Form f = Form.ActiveForm;
                // The message goes only to an active form with a handle; with no active form, only
                // UseWaitCursor changes.
                if (f != null && f.Handle != IntPtr.Zero)
                    SendMessage(f.Handle, 0x20, f.Handle, (IntPtr)1);
            }
        }
    }
    public static class Utilities
    {
        public static string GetRootDirectory()
        {
            // This is the folder holding the executable, which can differ from the current working
            // directory.
            return Path.GetDirectoryName(Application.ExecutablePath);
        }
    }
}
