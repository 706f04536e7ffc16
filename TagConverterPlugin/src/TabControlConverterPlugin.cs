/*
 * Widens a tab control's content area by intercepting the window message numbered 0x1328. It grows
 * the rectangle in that message's LParam by 2 on the left and right and by 1 at the top and
 * bottom, writes it back, and then lets normal handling continue.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TagConverterPlugin
{
    public class TabControlConverterPlugin : TabControl
    {
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x1328)
            {
                RECT rect = (RECT)m.GetLParam(typeof(RECT));
                rect.Left -= 2;
                rect.Right += 2;
                rect.Top -= 1;
                rect.Bottom += 1;
                Marshal.StructureToPtr(rect, m.LParam, true);
            }
            base.WndProc(ref m);
        }
    }
}
