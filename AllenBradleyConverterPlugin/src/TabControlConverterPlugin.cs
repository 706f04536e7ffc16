using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AllenBradleyConverterPlugin
{
	/// <summary>
	/// Field order must stay left, top, right, bottom so marshaling matches the Win32 RECT layout.
	/// </summary>
	public struct RECT
	{
		int left;
		int top;
		int right;
		int bottom;

		public int Left { get { return left; } set { left = value; } }
		public int Top { get { return top; } set { top = value; } }
		public int Right { get { return right; } set { right = value; } }
		public int Bottom { get { return bottom; } set { bottom = value; } }
	}

	public class TabControlConverterPlugin : TabControl
	{
		protected override void WndProc(ref Message m)
		{
			// 0x1328 is TCM_ADJUSTRECT; each side is widened before the base handler lays out the
			// pages.
			if (m.Msg == 0x1328)
			{
				// Calculate the TabPage rectangle
				RECT r = (RECT)m.GetLParam(typeof(RECT));
				// Left 4, Right 100 becomes 2, 102.
				r.Left -= 2;
				r.Right += 2;
				r.Top -= 1;
				r.Bottom += 1;

				// Update the struct that will be processed by the base TabControl TabPage Layout
				Marshal.StructureToPtr(r, m.LParam, true);
			}
			base.WndProc(ref m);
		}
	}
}
