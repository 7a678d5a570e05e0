/*
 * Shows a signal meter by swapping the canvas Background among six bar images, picked from the
 * PowerLevel dependency property. The images are loaded into one static brush array the first time
 * any instance raises Loaded, and later instances reuse that array. Level changes arrive through
 * the property callback, which redraws only once the control is loaded. The Loaded handler also
 * redraws, so a level set before loading still shows.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PVA.Controls
{
    public class PowerMeterBarsCanvas : Canvas
    {
        /// <summary>
        /// The default level is 0, which shows the empty-bar image; every change, including one
        /// pushed by a binding, runs OnPowerLevelChanged.
        /// </summary>
        public static readonly DependencyProperty PowerLevelProperty =
            DependencyProperty.Register("PowerLevel", typeof (int), typeof (PowerMeterBarsCanvas),
                new UIPropertyMetadata(0, OnPowerLevelChanged));

        /// <summary>
        /// Static, so all meters share one set of brushes; index n holds the image file numbered n,
        /// from SignalPowerLevel0 to SignalPowerLevel5.
        /// </summary>
        private static ImageBrush[] _powerBrushes = null;

        /// <summary>
        /// This is both the image count and the number of brush slots, so valid indices run 0 to 5,
        /// matching the highest result of the level mapping.
        /// </summary>
        private const int _numBars = 6;

        private readonly SolidColorBrush _powerOnColor =
            new SolidColorBrush(Color.FromArgb(255, 0, 128, 0));
        private readonly SolidColorBrush _powerOffColor =
            new SolidColorBrush(Color.FromArgb(255, 148, 148, 148));

        public PowerMeterBarsCanvas()
        {
            this.Loaded += PowerMeterBarsCanvas_Loaded;
        }

        public int PowerLevel
        {
            get { return (int)GetValue(PowerLevelProperty); }
            set { SetValue(PowerLevelProperty, value); }
        }

        private static void OnPowerLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var powerMeterBarsCanvas = d as PowerMeterBarsCanvas;
            if (powerMeterBarsCanvas != null)
            {
                powerMeterBarsCanvas.UpdatePowerBars();
            }
        }

        private void UpdatePowerBars()
        {
            // The brushes only exist after Loaded, so changes made before then are skipped. Loaded
            // applies the level then.
            if (!IsLoaded)
                return;

            int numEnableBars = 0;

            // Maps the level to a brush index in steps of 20. For example, 45 fails the 20 and 40
            // tests and passes 60, giving 3. Any value above 80 gives 5, and any value at or below
            // 0 gives 0.
            if (PowerLevel <= 0)
            {
                numEnableBars = 0;
            }
            else if (PowerLevel <= 20)
            {
                numEnableBars = 1;
            }
            else if (PowerLevel <= 40)
            {
                numEnableBars = 2;
            }
            else if (PowerLevel <= 60)
            {
                numEnableBars = 3;
            }
            else if (PowerLevel <= 80)
            {
                numEnableBars = 4;
            }
            else
            {
                numEnableBars = 5;
            }
             this.Background = _powerBrushes[numEnableBars];
        }

        void PowerMeterBarsCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            if (_powerBrushes == null)
            {
                _powerBrushes = new ImageBrush[_numBars];
                for (int i = 0; i < _numBars; i++)
                {
                    var path = new StringBuilder();
                    // Pack URI into the images folder of the PVA assembly; i fills in the image
                    // number, so the file names must run from 0 to 5.
                    path.AppendFormat("pack://application:,,,/PVA;component/images/SignalPowerLevel{0}.png", i);
                    var img = new BitmapImage();
                    img.BeginInit();
                    img.UriSource = new System.Uri(path.ToString());
                    img.EndInit();
                    _powerBrushes[i] = new ImageBrush(img);
                }
            }
            // A level bound before loading, or kept while unloaded, is shown now.
            UpdatePowerBars();
        }
    }
}
