/*
 * Shows a modal message dialog with a chosen button set, an optional system icon, an optional "do
 * not show again" check box and an optional extra control. Each static Show overload either
 * forwards to a fuller one or builds a window through the internal constructor, sets the check box
 * visibility, optionally turns a system icon into a 40 by 40 WPF image, makes the main window the
 * owner and shows it modally. Show returns true only when the dialog result is true, and overloads
 * with an out flag also report the check box state after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PVA.Windows
{
  /// <summary>
  /// Interaction logic for SensorNotPresentWindow.xaml
  /// </summary>
  public partial class SensorNotPresentWindow : Window
  {
	/// <summary>
	/// Passed in through the constructor and exposed through BtnStyle; the window code here only
	/// stores it.
	/// </summary>
	public enum ButtonStyle
	{
	  Ok,
	  YesNo,
	  IAgree,
	  OkCancel
	}
	/// <summary>
	/// Only eight of these map to an icon in GetIcon; None, Shield and WinLogo give no icon.
	/// </summary>
	public enum MessageBoxIcon
	{
	  Application,
	  Asterisk,
	  Error,
	  Exclamation,
	  Hand,
	  Information,
	  None,
	  Question,
	  Shield,
	  Warning,
	  WinLogo
	}

	private readonly ButtonStyle m_BtnStyle;
	private readonly string m_Message;

	/// <summary>
	/// Returns the shared system icon for the value, or null for unmapped values, which callers
	/// take as a request to show no icon.
	/// </summary>
	public static System.Drawing.Icon GetIcon( MessageBoxIcon icon )
	{
	  switch ( icon )
	  {
		case MessageBoxIcon.Application:
		  return System.Drawing.SystemIcons.Application;
		case MessageBoxIcon.Asterisk:
		  return System.Drawing.SystemIcons.Asterisk;
		case MessageBoxIcon.Error:
		  return System.Drawing.SystemIcons.Error;
		case MessageBoxIcon.Exclamation:
		  return System.Drawing.SystemIcons.Exclamation;
		case MessageBoxIcon.Hand:
		  return System.Drawing.SystemIcons.Hand;
		case MessageBoxIcon.Information:
		  return System.Drawing.SystemIcons.Information;
		case MessageBoxIcon.Question:
		  return System.Drawing.SystemIcons.Question;
		case MessageBoxIcon.Warning:
		  return System.Drawing.SystemIcons.Warning;
		default:
		  return null;
	  }
	}

	/// <summary>
	/// Leaves both fields at their defaults and does not call InitializeComponent.
	/// </summary>
	public SensorNotPresentWindow()
	{
	}

	/// <summary>
	/// Fields and title are set before InitializeComponent, so they already hold the given values
	/// when the markup is loaded.
	/// </summary>
	internal SensorNotPresentWindow( string msg, string caption, ButtonStyle btnStyle )
	{
	  m_BtnStyle = btnStyle;
	  m_Message = msg;
	  this.Title = caption;

	  InitializeComponent();
	}

	public string Message
	{
	  get { return m_Message; }
	}

	public ButtonStyle BtnStyle
	{
	  get { return m_BtnStyle; }
	}

	/// <summary>
	/// The short overloads fill in an empty caption and the Ok button set, then forward to a fuller
	/// overload.
	/// </summary>
	public static bool Show( string msg )
	{
	  return Show( msg, string.Empty, ButtonStyle.Ok );
	}

	public static bool Show( string msg, ButtonStyle btnStyle )
	{
	  return Show( msg, string.Empty, btnStyle );
	}

	public static bool Show( string msg, string caption )
	{
	  return Show( msg, caption, ButtonStyle.Ok );
	}

	/// <summary>
	/// Forwards with the Ok button set while keeping the requested icon.
	/// </summary>
	public static bool Show( string msg, string caption, MessageBoxIcon icon )
	{
	  return Show( msg, caption, ButtonStyle.Ok, icon );
	}

	public static bool Show( string msg, string caption, ButtonStyle btnStyle, MessageBoxIcon requestedIcon )
	{
	  SensorNotPresentWindow messageDialog = new SensorNotPresentWindow( msg, caption, btnStyle );

	  // hide the "do not show again" check box in these cases
	  messageDialog.mDoNotShowAgainCheck.Visibility = Visibility.Collapsed;

	  System.Drawing.Icon iconToUse = GetIcon( requestedIcon );
	  if ( iconToUse != null )
	  {
		// too small an icon rescales horribly, so rescale it nicely ourselves
		var iconBitmap = iconToUse.ToBitmap();
		// The icon is drawn onto a 40 by 40 bitmap with GDI+ before conversion, so WPF receives an
		// image already at display size.
		var bitmap = new System.Drawing.Bitmap( iconBitmap, 40, 40 );
		IntPtr hbitmap = bitmap.GetHbitmap();

		ImageSource wpfBitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
		  hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions() );
		// The image source holds its own copy, so the handle and the bitmaps are freed now.
		MessageBox.DeleteObject( hbitmap );
		bitmap.Dispose();
		iconBitmap.Dispose();

		messageDialog.mIcon.Source = wpfBitmap;
		messageDialog.mIcon.Visibility = Visibility.Visible;
	  }


	  // An owned window stays in front of its owner and is minimized and closed with it.
	  messageDialog.Owner = App.Current.MainWindow;

	  // ShowDialog blocks until the window closes and returns a nullable bool, so both false and
	  // null give false here.
	  return ( messageDialog.ShowDialog() == true );
	}

	/// <summary>
	/// Same as the icon overload but never adds an icon, so the image keeps the visibility set in
	/// markup.
	/// </summary>
	public static bool Show( string msg, string caption, ButtonStyle btnStyle )
	{
	  SensorNotPresentWindow messageDialog = new SensorNotPresentWindow( msg, caption, btnStyle );

	  // hide the "do not show again" check box in these cases
	  messageDialog.mDoNotShowAgainCheck.Visibility = Visibility.Collapsed;

	  messageDialog.Owner = App.Current.MainWindow;

	  return ( messageDialog.ShowDialog() == true );
	}

	/// <summary>
	/// Unlike the short overloads, the caller decides whether the check box shows.
	/// </summary>
	public static bool Show( string msg,
							 string caption,
							 ButtonStyle btnStyle,
							 MessageBoxIcon requestedIcon,
							 bool showDoNotShowCheck,
							 out bool doNotShowCheck )
	{
	  SensorNotPresentWindow messageDialog = new SensorNotPresentWindow( msg, caption, btnStyle );

	  // show the "do not show again" check box
	  messageDialog.mDoNotShowAgainCheck.Visibility = showDoNotShowCheck ? Visibility.Visible : Visibility.Collapsed;

	  System.Drawing.Icon iconToUse = GetIcon( requestedIcon );
	  if ( iconToUse != null )
	  {
		// too small an icon rescales horribly, so rescale it nicely ourselves
		var iconBitmap = iconToUse.ToBitmap();
		var bitmap = new System.Drawing.Bitmap( iconBitmap, 40, 40 );
		IntPtr hbitmap = bitmap.GetHbitmap();

		ImageSource wpfBitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
		  hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions() );
		// The image source holds its own copy, so the handle and the bitmaps are freed now.
		MessageBox.DeleteObject( hbitmap );
		bitmap.Dispose();
		iconBitmap.Dispose();

		messageDialog.mIcon.Source = wpfBitmap;
		messageDialog.mIcon.Visibility = Visibility.Visible;
	  }


	  messageDialog.Owner = App.Current.MainWindow;

	  bool dialogResult = ( messageDialog.ShowDialog() == true );
	  // Read after the dialog closes, whether or not the box was visible; an indeterminate (null)
	  // state reads as false.
	  doNotShowCheck = messageDialog.mDoNotShowAgainCheck.IsChecked.GetValueOrDefault();
	  return dialogResult;
	}

	/// <summary>
	/// The check box overload without an icon.
	/// </summary>
	public static bool Show( string msg,
							 string caption,
							 ButtonStyle btnStyle,
							 bool showDoNotShowCheck,
							 out bool doNotShowCheck )
	{
	  SensorNotPresentWindow messageDialog = new SensorNotPresentWindow( msg, caption, btnStyle );

	  // show the "do not show again" check box
	  messageDialog.mDoNotShowAgainCheck.Visibility = showDoNotShowCheck ? Visibility.Visible : Visibility.Collapsed;

	  messageDialog.Owner = App.Current.MainWindow;

	  bool dialogResult = ( messageDialog.ShowDialog() == true );
	  doNotShowCheck = messageDialog.mDoNotShowAgainCheck.IsChecked.GetValueOrDefault();
	  return dialogResult;
	}

	public static bool Show( string msg,
							 string caption,
							 ButtonStyle btnStyle,
							 MessageBoxIcon requestedIcon,
							 bool showDoNotShowCheck,
							 out bool doNotShowCheck,
							 FrameworkElement userControl )
	{
	  SensorNotPresentWindow messageDialog = new SensorNotPresentWindow( msg, caption, btnStyle );

	  // show the "do not show again" check box
	  messageDialog.mDoNotShowAgainCheck.Visibility = showDoNotShowCheck ? Visibility.Visible : Visibility.Collapsed;
	  // The caller's control sits inside the dialog's content panel for the dialog's lifetime.
	  messageDialog.mContentPanel.Children.Add( userControl );

	  System.Drawing.Icon iconToUse = GetIcon( requestedIcon );
	  if ( iconToUse != null )
	  {
		// too small an icon rescales horribly, so rescale it nicely ourselves
		var iconBitmap = iconToUse.ToBitmap();
		var bitmap = new System.Drawing.Bitmap( iconBitmap, 40, 40 );
		IntPtr hbitmap = bitmap.GetHbitmap();

		ImageSource wpfBitmap = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
		  hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions() );
		// The image source holds its own copy, so the handle and the bitmaps are freed now.
		MessageBox.DeleteObject( hbitmap );
		bitmap.Dispose();
		iconBitmap.Dispose();

		messageDialog.mIcon.Source = wpfBitmap;
		messageDialog.mIcon.Visibility = Visibility.Visible;
	  }


	  messageDialog.Owner = App.Current.MainWindow;

	  bool dialogResult = ( messageDialog.ShowDialog() == true );
	  doNotShowCheck = messageDialog.mDoNotShowAgainCheck.IsChecked.GetValueOrDefault();
	  // Removing it detaches the control from the closed dialog, so the caller can place it in
	  // another parent; a WPF element may have only one.
	  messageDialog.mContentPanel.Children.Remove( userControl );
	  return dialogResult;
	}

	/// <summary>
	/// Adds the caller's control but shows no icon.
	/// </summary>
	public static bool Show( string msg,
							 string caption,
							 ButtonStyle btnStyle,
							 bool showDoNotShowCheck,
							 out bool doNotShowCheck,
							 FrameworkElement userControl )
	{
	  SensorNotPresentWindow messageDialog = new SensorNotPresentWindow( msg, caption, btnStyle );

	  // show the "do not show again" check box
	  messageDialog.mDoNotShowAgainCheck.Visibility = showDoNotShowCheck ? Visibility.Visible : Visibility.Collapsed;

	  messageDialog.mContentPanel.Children.Add( userControl );
	  messageDialog.Owner = App.Current.MainWindow;

	  bool dialogResult = ( messageDialog.ShowDialog() == true );
	  doNotShowCheck = messageDialog.mDoNotShowAgainCheck.IsChecked.GetValueOrDefault();
	  // Detached for the same reason as in the icon overload.
	  messageDialog.mContentPanel.Children.Remove( userControl );
	  return dialogResult;
	}
  }
}
