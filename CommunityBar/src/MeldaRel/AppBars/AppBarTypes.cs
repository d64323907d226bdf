/*
 * Declares the types the app bar code uses: alignment flags for child controls, Win32 shell and
 * window-message constants with their platform values, and a sequential-layout struct for
 * WM_NCCALCSIZE data.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace MeldaRel.AppBars
{
	// Specifically for AppBars
	[Flags]
	public enum ChildControlAlignment 
	{ 
		/// <summary>
		/// Every Near member shares 0x0010, so the combined Near values are also 0x0010. Each Far
		/// member adds its own low bit, so VerticalFar is 0x0011 | 0x0014 = 0x0015 and AllFar is
		/// 0x001F.
		/// </summary>
		None = 0x0000,
		LeftNear = 0x0010,
		TopNear = 0x0010,
		RightNear = 0x0010,
		BottomNear = 0x0010,
		VerticalNear = ChildControlAlignment.LeftNear | ChildControlAlignment.RightNear,
		HorizontalNear = ChildControlAlignment.TopNear | ChildControlAlignment.BottomNear,
		AllNear = ChildControlAlignment.VerticalNear | ChildControlAlignment.HorizontalNear,
		LeftFar = 0x0011,
		TopFar = 0x0012,
		RightFar = 0x0014,
		BottomFar = 0x0018,
		VerticalFar = ChildControlAlignment.LeftFar | ChildControlAlignment.RightFar,
		HorizontalFar = ChildControlAlignment.TopFar | ChildControlAlignment.BottomFar,
		AllFar = ChildControlAlignment.VerticalFar | ChildControlAlignment.HorizontalFar
	}

	// Straight from the Platform SDK
	internal enum AppBarEdge
	{
		ABE_LEFT = 0,
		ABE_TOP = 1,
		ABE_RIGHT = 2,
		ABE_BOTTOM = 3
	}

	internal enum AppBarNotification
	{
		/// <summary>
		/// The later members count up from 0, so ABN_WINDOWARRANGE is 3.
		/// </summary>
		ABN_STATECHANGE = 0,
		ABN_POSCHANGED,
		ABN_FULLSCREENAPP,
		ABN_WINDOWARRANGE
	}

	[Flags]
	internal enum NCCalcSizeRedrawFlag   
	{  
		WVR_HREDRAW = 0x0100,   // Redraws entire window if hsizing occurs
		WVR_VREDRAW = 0x0200,   // Redraws entire window if vsizing occurs
		/// <summary>
		/// The OR of both flags gives 0x0300.
		/// </summary>
		WVR_REDRAW = WVR_HREDRAW | WVR_VREDRAW
	};

	/// <summary>
	/// Named by the SHAppBarMessage and SetWindowPos signatures; nothing here passes a member.
	/// </summary>
	internal enum AppBarMessage
	{
	}

	[Flags]
	internal enum SetWindowPosFlag
	{
	}

	internal enum AppBarStates
	{
		ABS_ALWAYSONTOP  = 0x0002
	}
	
	/// <summary>
	/// Sequential layout keeps the native field order, three rectangles followed by a pointer to
	/// window position data, so the struct can be marshaled to and from native memory.
	/// </summary>
	[ StructLayout( LayoutKind.Sequential ) ]
	internal struct NCCALCSIZE_PARAMS 
	{
		public RECT r0;
		public RECT r1;
		public RECT r2;
		public IntPtr wp;
	}

	internal enum WindowMessage  
	{
		WM_WINDOWPOSCHANGED = 0x0047,  // In the Platform SDK
		WM_WINDOWPOSCHANGING = 0x0046,
		
		WM_NCPAINT = 0x0085,
		WM_NCHITTEST = 0x0084,
		WM_NCCALCSIZE = 0x0083,
		WM_NCMOUSEMOVE = 0x00A0,
		WM_NCLBUTTONDOWN = 0x00A1,
		WM_NCLBUTTONUP = 0x00A2,
		WM_MOUSEMOVE = 0x0200,
		WM_LBUTTONUP = 0x0202,

		WM_APPBAR = 0xABD0
	}
}
