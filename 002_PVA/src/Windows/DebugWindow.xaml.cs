/*
 * A debug window that shows port traffic and debug log lines in one RichTextBox, and lets the user
 * edit and send twelve conversion factors. Port events from the measurement's Dongle and messages
 * from the static DebugLogger are marshalled onto the UI thread. Each becomes a coloured
 * paragraph, with the document capped at MaxLogSize blocks. The Current button loads the factor
 * properties from the measurement's current record and raises a change notification so bindings
 * refresh. The Send button passes the properties back. Handlers are attached in the constructor
 * and detached only in OnClosing; the close command just hides the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using KivaCore;
using KivaCore.Equipment.Mh;
using KivaCore.Equipment.Ports;
using KivaCore.Loggers;
using PVA.Controls;

namespace PVA.Windows
{
    public partial class DebugWindow : HideWindow, INotifyPropertyChanged
    {
        // Max number of blocks in the RichTextBox
        private const int MaxLogSize = 200;
        /// <summary>
        /// Holds the last error text so that repeated identical errors are shown once. Any
        /// non-error event resets it to empty, so the same error appearing again after a read is
        /// logged again.
        /// </summary>
        private string _lastPortData = "";

        /// <summary>
        /// Lets Dispatcher.Invoke call the object overload of LogPortOperation with both arguments.
        /// </summary>
        private delegate void LogOperationDelegate(object data, Port.PortEventType operation);

        public DebugWindow(MhMeasurement measurement)
        {
            Measurement = measurement;
            InitializeComponent();

            Measurement.Dongle.PortEvent += MeasurementPortEvent;
            DebugLogger.Log += DebugLoggerWrite;

            // Empties the document so the block count starts at zero against MaxLogSize.
            rtbPortData.Document.Blocks.Clear();
        }

        public void MeasurementPortEvent(object sender, object data, Port.PortEventType operation)
        {
            // Port events can arrive off the UI thread, so Invoke runs the logging on the
            // dispatcher synchronously. The event is dropped while the dispatcher thread is in the
            // WaitSleepJoin state.
            if (Dispatcher.Thread.ThreadState != System.Threading.ThreadState.WaitSleepJoin) // [0xA0000045] CRASH. Messages are being sent after thread shutting down
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new LogOperationDelegate(LogPortOperation), data, operation);
        }

        public MhMeasurement Measurement { get; private set; }
        public Controller Controller
        {
            get { return (Controller)App.Current.Controller; }
        }

        public float LVa { get; set; }
        public float LVb { get; set; }
        public float HVa { get; set; }
        public float HVb { get; set; }
        public float LCa { get; set; }
        public float LCb { get; set; }
        public float HCa { get; set; }
        public float HCb { get; set; }
        public float TAa { get; set; }
        public float TAb { get; set; }
        public float TPa { get; set; }
        public float TPb { get; set; }

        private void DebugLoggerWrite(string log)
        {
            if (Dispatcher.Thread.ThreadState != System.Threading.ThreadState.WaitSleepJoin) // [0xA0000045] CRASH. Messages are being sent after thread shutting down
                Dispatcher.Invoke(new DebugLogger.LogHandler(WriteDebugLog), log);
        }

        /// <summary>
        /// Shares rtbPortData, and so the same block cap, with the port log.
        /// </summary>
        private void WriteDebugLog(string log)
        {
            Brush brush = Brushes.Black;

            Paragraph op = new Paragraph(new Run(log))
                               {
                                   Foreground = brush,
                               };

            // True when the viewport bottom lies within 10% of a viewport height of the end. With
            // ExtentHeight 1000 and ViewportHeight 200, offset 790 gives 790+220=1010>=1000, so
            // the view follows. Offset 770 gives 990, so it stays put. This is measured before
            // adding so the new block does not affect it.
            bool isOldestCopySeen = rtbPortData.VerticalOffset + rtbPortData.ViewportHeight * 1.1 >= rtbPortData.ExtentHeight;
            // At the cap the oldest block is removed first, so the count stays at MaxLogSize.
            if (rtbPortData.Document.Blocks.Count == MaxLogSize)
            {
                rtbPortData.Document.Blocks.Remove(rtbPortData.Document.Blocks.FirstBlock);
            }

            rtbPortData.Document.Blocks.Add(op);

            if (isOldestCopySeen)
            {
                rtbPortData.ScrollToEnd();
            }
        }

        private void LogPortOperation(object data, Port.PortEventType operation)
        {
            // Picks the typed overload by runtime type. A null payload is shown as the text
            // {NULL}.
            if (data == null)
                LogPortOperation("{NULL}", operation);
            else if (data is String)
                LogPortOperation((String)data, operation);
            else if (data is byte[])
                LogPortOperation((byte[])data, operation);
            else
                LogPortOperation(data.ToString(), operation);
        }

        private void LogPortOperation(String data, Port.PortEventType operation)
        {
            // Trimming before the duplicate check keeps trailing newlines from making equal errors
            // differ.
            data = data.Trim();

            if (operation == Port.PortEventType.Error && data == _lastPortData)
                return;

            _lastPortData = operation == Port.PortEventType.Error ? data : "";

            Brush brush = Brushes.Black;
            String tag = "";

            // Any other event type keeps the empty tag and black text.
            switch (operation)
            {
                case Port.PortEventType.Error:
                    tag = "ERROR: ";
                    brush = Brushes.Red;
                    break;

                case Port.PortEventType.Read:
                    tag = "READ: ";
                    brush = Brushes.Green;
                    break;

                case Port.PortEventType.Write:
                    tag = "WRITE: ";
                    brush = Brushes.Blue;
                    break;
            }

            Paragraph op = new Paragraph(new Run(tag + data))
                               {
                                   Foreground = brush,
                               };

            bool isOldestCopySeen = rtbPortData.VerticalOffset + rtbPortData.ViewportHeight * 1.1 >= rtbPortData.ExtentHeight;

            if (rtbPortData.Document.Blocks.Count == MaxLogSize)
            {
                rtbPortData.Document.Blocks.Remove(rtbPortData.Document.Blocks.FirstBlock);
            }

            rtbPortData.Document.Blocks.Add(op);

            if (isOldestCopySeen)
            {
                rtbPortData.ScrollToEnd();
            }
        }

        private void LogPortOperation(byte[] data, Port.PortEventType operation)
        {
            // Formats each byte as two uppercase hex digits separated by spaces, so {0x0A, 0xFF}
            // becomes "BYTES: 0A FF". The result then passes through the string path, including
            // its trim.
            LogPortOperation("BYTES: " + String.Join(" ", Array.ConvertAll(data, b => b.ToString("X2"))), operation);
        }

        private void ButtonSendClick(object sender, RoutedEventArgs e)
        {
            // Sends whatever values the twelve properties currently hold, loaded or edited.
            Measurement.SendConversionFactors(LVa, LVb, HVa, HVb, LCa, LCb, HCa, HCb, TAa, TAb, TPa, TPb);
        }

        private void ButtonCurrentClick(object sender, RoutedEventArgs e)
        {
            // Does nothing when there is no measurement or no current record.
            if (Measurement == null || Measurement.CurrentConversionFactorsRecord == null)
                return;

            ConversionFactorsMhDongleRecord record = Measurement.CurrentConversionFactorsRecord.Clone();
            
            LVa = record.LowVoltageAlpha;
            LVb = record.LowVoltageBeta;
            HVa = record.HighVoltageAlpha;
            HVb = record.HighVoltageBeta;
            LCa = record.LowCurrentAlpha;
            LCb = record.LowCurrentBeta;
            HCa = record.HighCurrentAlpha;
            HCb = record.HighCurrentBeta;
            TAa = record.LocalTemperatureAlpha;
            TAb = record.LocalTemperatureBeta;
            TPa = record.RemoteTemperatureAlpha;
            TPb = record.RemoteTemperatureBeta;

            // An empty property name tells WPF that all properties changed. The auto-properties
            // raise no notification themselves, so this refreshes every binding.
            OnPropertyChanged(new PropertyChangedEventArgs(""));
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Detaching stops the dongle and the static logger from calling into a closed window.
            Measurement.Dongle.PortEvent -= MeasurementPortEvent;
            DebugLogger.Log -= DebugLoggerWrite;
            base.OnClosing(e);
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        #endregion

        private void CloseCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            // Hiding keeps both subscriptions alive so the window can be shown again with its log
            // intact.
            Hide();
        }
    }
}
