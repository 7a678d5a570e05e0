using System;
using System.IO;
using System.Reflection;
using System.Windows.Input;

namespace PVA.Windows
{
  /// <summary>
  /// Interaction logic for AboutWindow.xaml
  /// </summary>
  public partial class AboutWindow : PVA.Controls.CloseWindow
  {

    private const uint ServiceClicksCount = 5;
    private DateTime _lastClickTime = DateTime.Now;
    private uint _currentImageClicksCount;
    private readonly TimeSpan _multiClickInterval = new TimeSpan( 0, 0, 0, 0, 500 );

    public AboutWindow()
    {
      InitializeComponent();
      _currentImageClicksCount = 0;
    }

    public string Copyright
    {
      get
      {
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes( typeof ( AssemblyCopyrightAttribute ), false );
        if ( attributes.Length == 0 ) { return ""; }
        return ( (AssemblyCopyrightAttribute)attributes[0] ).Copyright;
      }
    }

    public string Product
    {
      get
      {
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes( typeof ( AssemblyProductAttribute ), false );
        if ( attributes.Length == 0 ) { return ""; }
        return ( (AssemblyProductAttribute)attributes[0] ).Product;
      }
    }

    public string Company
    {
      get
      {
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes( typeof ( AssemblyCompanyAttribute ), false );
        if ( attributes.Length == 0 ) { return ""; }
        return ( (AssemblyCompanyAttribute)attributes[0] ).Company;
      }
    }

    public string FullCopyrightText
    {
      get { return Company + " " + Product + " " + Copyright; }
    }

    public string Version
    {
      get { return Assembly.GetExecutingAssembly().GetName().Version.ToString( 3 ); }
    }

    public string BuildDate
    {
      get
      {
        DateTime date = RetrieveLinkerTimestamp();
        return date.Date.ToString( "d" );
      }
    }

    private DateTime RetrieveLinkerTimestamp()
    {
      string filePath = System.Reflection.Assembly.GetCallingAssembly().Location;
      // Offset 60 of the DOS header holds the PE header position; the timestamp sits 8 bytes past
      // it, after the 4-byte signature and the 2-byte machine and section-count fields, as seconds
      // since 1970 UTC.
      const int PeHeaderOffset = 60;
      const int LinkerTimestampOffset = 8;
      // Only the first 2048 bytes are read, so the PE header must start within them.
      var b = new byte[2048];
      using ( FileStream s = new FileStream( filePath, FileMode.Open, FileAccess.Read ) )
      {
        s.Read( b, 0, b.Length );
      }
      int i = BitConverter.ToInt32( b, PeHeaderOffset );
      int SecondsSince1970 = BitConverter.ToInt32( b, i + LinkerTimestampOffset );
      DateTime dt = new DateTime( 1970, 1, 1, 0, 0, 0 );
      dt = dt.AddSeconds( SecondsSince1970 );
      // The whole local offset is added, minutes included, so a +5:30 zone shifts by 5:30.
      dt = dt.Add( TimeZone.CurrentTimeZone.GetUtcOffset( dt ) );
      return dt;
    }

    private void ImageMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      if (App.Current.Controller.IsInServiceMode)
        return;
      // A gap over 500 ms restarts the count; the gap is only tested when the count is nonzero, so
      // the first click never resets. Clicks at 0, 300, 600, 900 and 1200 ms reach 5 and turn
      // service mode on; once it is on, further clicks return early.
      if (_currentImageClicksCount > 0 && DateTime.Now - _lastClickTime > _multiClickInterval)
        _currentImageClicksCount = 0;
      _currentImageClicksCount += 1;
      _lastClickTime = DateTime.Now;
      if (_currentImageClicksCount >= ServiceClicksCount)
        App.Current.Controller.TurnOnServiceMode();
    }
  }
}
