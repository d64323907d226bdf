/*
 * Holds the native structures and the user32, uxtheme and shell32 imports used by the app bar
 * code, plus helpers built on them. The two public close-button helpers get a device context,
 * either from the window or borrowed from a Graphics. They hand it to one private routine that
 * tries themed drawing and falls back to a classic frame control, then release the context in a
 * finally block. GetAdornmentColors picks a base colour the same way, from the theme when possible
 * and a system colour otherwise, and derives a ramp of shades from it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace MeldaRel.AppBars {

	//advantage over a rectangle _is_ int AND initialization with CTOR
	[StructLayout(LayoutKind.Sequential)]
    internal struct RECT {
		public int left;
		public int top;
		public int right;
		public int bottom;
		
		/// <summary>
		/// Takes a position and a size, not two corners: RECT(10, 20, 30, 40) gives left 10, top
		/// 20, right 40, bottom 60.
		/// </summary>
		public RECT(int x, int y, int cx, int cy) {
			left = x;
			top = y;
			right = x + cx;
			bottom = y + cy;
		}
	} // end of structure RECT

	[StructLayout(LayoutKind.Sequential)]
    internal struct WINDOWPOS {
		public IntPtr hwnd;
		public IntPtr hwndInsertAfter;
		public int x;
		public int y;
		public int cx;
		public int cy;
		public int flags;
		
		public WINDOWPOS(IntPtr hWnd, Rectangle r) {
			hwnd = hWnd;
			hwndInsertAfter = IntPtr.Zero;
			x = r.X;
			y = r.Y;
			cx = r.Width;
			cy = r.Height;
			flags = 0;
		}
	} // end of structure WINDOWPOS

	internal class Win32 {
		// declarations for imports go here
		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowDC(IntPtr hwnd);
		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

		[DllImport("user32.dll")]
		public static extern int SetWindowPos(
			IntPtr hWnd, 
			// handle to window
			IntPtr hWndInsertAfter, 
			// placement-order handle
			int x, 
			// horizontal position
			int y, 
			// vertical position
			int cx, 
			// width
			int cy, 
			// height
			SetWindowPosFlag flags 
			// window-positioning flags
			);

		[DllImport("user32.dll")]
		public static extern IntPtr SetWindowLong(
			IntPtr hWnd, 
			// handle to window
			int index, 
			// offset of value to set
			IntPtr value 
			// new value
			);
		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowLong(IntPtr hWnd, int index);
		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr OpenThemeData(IntPtr hWnd, [MarshalAs(UnmanagedType.LPWStr)]string classList);
		[DllImport("uxtheme.dll")]
		public static extern int DrawThemeBackground(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, 
			[In] ref RECT pRect, [In] ref RECT pClipRect);
		[DllImport("uxtheme.dll")]
		public static extern int CloseThemeData(IntPtr hTheme);
		[DllImport("shell32.dll")] // Declares PInvoke.
		public static extern int SHAppBarMessage (
			[MarshalAs(UnmanagedType.I4)] AppBarMessage msg, 
			// message
			[In, Out] ref APPBARDATA abd // structure
			); 

		[DllImport("user32.dll")]
		public static extern int DrawFrameControl(IntPtr hdc, [In] ref RECT pRect, int uType, 
			int uStyle);
		[DllImport("uxtheme.dll")]
		public static extern int GetThemeColor(IntPtr htheme, int part, int style, int propType,
			out int cr);
		// end of Declares

		// various utility functions go here...
		// turns lParam into a Point
		public static Point PointFromLParam(IntPtr LParam) {
			// The low 16 bits hold x and the high 16 bits hold y, each a signed 16-bit value.
			int n = (int)LParam;
			int x = n & 0xFFFF;
			int y = (n >> 16) & 0xFFFF;
			// Values with the top bit set are negative: 0xFFFF becomes (0xFFFF ^ 0xFFFF) + 1 = 1,
			// negated to -1, while 0x0005 stays 5.
			if ((x & 0x8000) != 0) // sign extent
				x = -1 * ((x ^ 0xFFFF) + 1);
			if ((y & 0x8000) != 0) // sign extent
				y = -1 * ((y ^ 0xFFFF) + 1);
			return new Point(x, y);
		}

		private static void DrawCloseButton(IntPtr hwnd, IntPtr hdc, Rectangle r, bool hot) {
			RECT rc = new RECT(r.X, r.Y, r.Width, r.Height);
			RECT rcClip = rc;
			
			// Themed drawing is only tried on the NT platform at version 5.1 or later: 5.0 fails
			// this check, while 5.1 and 6.0 pass.
			bool themedDrawingSuccess = (PlatformID.Win32NT == Environment.OSVersion.Platform) &&
				(Environment.OSVersion.Version.Major > 5 ||
				(Environment.OSVersion.Version.Major == 5 &&
				 !(Environment.OSVersion.Version.Minor < 1)));
			if( themedDrawingSuccess)
			{// we are on XP, so let's draw a themed close button.
				IntPtr hTheme = Win32.OpenThemeData(hwnd, "WINDOW");
				if( hTheme != IntPtr.Zero) {
					try	 {
						// A negative result from DrawThemeBackground counts as failure; hot
						// selects state 2, otherwise state 1.
						themedDrawingSuccess = (0 <= Win32.DrawThemeBackground(hTheme, hdc, 19, hot ? 2 : 1, ref rc, ref rcClip));
					} catch( Exception )	{
						themedDrawingSuccess = false;
					}
					finally	{
						Win32.CloseThemeData(hTheme);
					}
				} else
					themedDrawingSuccess = false;
			}
			// Reached when the version check fails, no theme handle comes back, or themed drawing
			// fails or throws.
			if( !themedDrawingSuccess )
				Win32.DrawFrameControl(hdc, ref rc, 1, hot ? 0x1000 : 0); //DFC_CAPTION = 1, DFCS_HOT = 0x1000

		}

		public static void DrawCloseButton(Form f, Rectangle r, bool hot) {
			// GetWindowDC covers the whole window, so r is in window coordinates that include the
			// non-client area.
			IntPtr hdc = Win32.GetWindowDC(f.Handle);
			try {
				DrawCloseButton(f.Handle, hdc, r, hot);
			} 
			finally {
				Win32.ReleaseDC(f.Handle, hdc);
			}
		}

		public static void DrawCloseButton(Form f, Graphics g, Rectangle r, bool hot) {
			// The HDC is borrowed from the Graphics and must be released before that Graphics is
			// used again, which is why the release sits in finally.
			IntPtr hdc  = g.GetHdc();
			try {
				DrawCloseButton(f.Handle, hdc, r, hot);
			}
			finally {
				g.ReleaseHdc(hdc);
			}
		}

		/// <summary>
		/// Returns seven colours, darkest first, one for each entry in the factor table.
		/// </summary>
		public static Color[] GetAdornmentColors() {
			Color c = Color.Silver;
			
			bool themedDrawingSuccess = (PlatformID.Win32NT == Environment.OSVersion.Platform) &&
				(Environment.OSVersion.Version.Major > 5 ||
				(Environment.OSVersion.Version.Major == 5 &&
				!(Environment.OSVersion.Version.Minor < 1)));

			if( themedDrawingSuccess) {
				// we are on XP, so let's query the themed taskbar color.
				IntPtr hTheme = Win32.OpenThemeData(IntPtr.Zero, "TASKBAR");
				if (hTheme != IntPtr.Zero) {
					try {
						int color = 0;
						// A negative result counts as failure and leaves the ActiveBorder fallback
						// to apply.
						themedDrawingSuccess = (0 <= Win32.GetThemeColor(hTheme, 1, 0, 3821, out color));
						if (themedDrawingSuccess) {
							// The theme colour is a COLORREF with red in the low byte, then green,
							// then blue.
							c = Color.FromArgb(color & 0xFF, ((color >> 8) & 0xFF), ((color >> 16) & 0xFF));
						}
					} 
					catch( Exception )	{
						themedDrawingSuccess = false;
					}
					finally	{
						Win32.CloseThemeData(hTheme);
					}
				} else
					themedDrawingSuccess = false;
			} 
			if( !themedDrawingSuccess)
				c = Color.FromKnownColor(KnownColor.ActiveBorder);
			
			// Factors below 1 darken the base colour; factors above 1 blend it toward white.
			float[] factors = new float[]
				    		{
				    			0.5F, 0.7F, 0.9F, 1.1F, 1.15F, 1.2F, 1.25F
				    		};
			Color[] res = new Color[factors.Length];
			for(int i = 0; i < factors.Length; i++) {
       			// Darkening scales each channel, so Silver's 192 at 0.5 becomes 96.
       			if(factors[i] < 1) res[i] =
						Color.FromArgb(Math.Min(255, (int) (c.R * factors[i])),
								Math.Min(255, (int) (c.G * factors[i])),
								Math.Min(255, (int) (c.B* factors[i])));
				else {
					// For a factor f above 1, t = 2 - f keeps that share of the channel and u adds
					// (f - 1) of white. At 1.1, a channel of 100 gives 25.5 + 90 = 115.5,
					// truncated to 115.
					float t = 2 - factors[i];
					float u = 255F * (1F - t);
					res[i] = Color.FromArgb(
								Math.Min(255, (int) (u + t * c.R)),
								Math.Min(255, (int) (u + t * c.G)),
								Math.Min(255, (int) (u + t * c.B)));
				}
			}
			return res;
		}
	} // end of class Win32

} // end of namespace MeldaRel.AppBars
