using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace PVA.Windows
{
	/// <summary>
	/// Interaction logic for WaitEquipmentLoadingWindow.xaml
	/// </summary>
	public partial class WaitEquipmentLoadingWindow
	{
		private const int GWL_STYLE = -16;     //Win32 index of the window style
		private const int WS_SYSMENU = 0x80000; //Win32 style bit for the title bar's system menu and CLOSE button

		/// <summary>
		/// Initializes a new instance of the <see cref="WaitEquipmentLoadingWindow"/> class.
		/// </summary>
		public WaitEquipmentLoadingWindow()
		{
			InitializeComponent();
			Loaded += WaitEquipmentLoadingWindow_Loaded;
		}

		//Once window is loaded
		private void WaitEquipmentLoadingWindow_Loaded(object sender, RoutedEventArgs e)
		{
			var hwnd = new WindowInteropHelper(this).Handle;
			// Clearing WS_SYSMENU hides the close button and system menu so the wait window cannot
			// be closed from the title bar; this needs a handle, which exists only once the window
			// is loaded.
			SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
	}
}
