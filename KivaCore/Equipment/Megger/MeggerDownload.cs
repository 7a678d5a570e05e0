/*
 * Runs one download from a Megger tester over a serial port as a state machine, publishing each
 * step through PropertyChanged. Download opens the port and hands it to Talk for the exchange. It
 * turns port-type failures into a Could-not state based on the step they interrupted, then closes
 * the port under Finishing before setting the end state. Talk checks the tester's identity, sends
 * DUMP and collects parsed REC lines until END. It stores MeggerData only when END's count matches
 * the records received.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using KivaCore.Equipment.Ports;
using KivaCore.Loggers;

namespace KivaCore.Equipment.Megger
{
    /// <summary>
    /// Downloads the tests a Megger insulation tester has stored. The tester answers "ID?" with
    /// "ID MEGGER &lt;version&gt;" and "DUMP" with one line per test,
    /// "REC &lt;no&gt; &lt;yyyy-MM-ddTHH:mm:ss&gt; &lt;test V&gt; &lt;insulation MOhm&gt; &lt;duration s&gt;",
    /// then "END &lt;count&gt;". PropertyChanged is raised on the thread that downloads.
    /// </summary>
    public class MeggerDownload : INotifyPropertyChanged
    {
        public enum State
        {
            Idle,
            OpeningPort,
            CouldNotOpenPort,
            Connecting,
            CouldNotConnect,
            DownLoading,
            CouldNotDownload,
            Done,
            Cancelled,
            Finishing
        }

        public const string TesterKind = "MEGGER";

        /// <summary>
        /// The download fails when the tester sends nothing for this long.
        /// </summary>
        public const int RecordTimeoutMs = 2000;

        private State _currentState = State.Idle;
        private MeggerData _data;

        public event PropertyChangedEventHandler PropertyChanged;

        public State CurrentState
        {
            get { return _currentState; }
        }

        /// <summary>
        /// The tests of the last download that reached Done, else null.
        /// </summary>
        public MeggerData GetDownloadedData()
        {
            return _data;
        }

        /// <summary>
        /// Runs the whole download on the calling thread and ends in Done, Cancelled or one of the
        /// Could-not states; isCancellationPending is asked between the lines.
        /// </summary>
        public void Download(string portName, Func<bool> isCancellationPending)
        {
            // Cleared first, so a failed or cancelled run leaves GetDownloadedData returning null
            // rather than an earlier download's tests.
            _data = null;
            SetState(State.OpeningPort);
            var port = PortFactory.CreatePort(portName);
            if (!port.TryOpen())
            {
                SetState(State.CouldNotOpenPort);
                return;
            }
            State end;
            try
            {
                end = Talk(port, isCancellationPending);
            }
            catch (Exception e)
            {
                // Only I/O, invalid-operation and timeout exceptions become a state; any other
                // exception propagates to the caller.
                if (!(e is IOException || e is InvalidOperationException || e is TimeoutException)) throw;
                DebugLogger.Write("Megger on " + portName + ": " + e.Message);
                // CurrentState still holds the step that threw, so a failure while Connecting
                // reports CouldNotConnect and one while DownLoading reports CouldNotDownload.
                end = CurrentState == State.Connecting ? State.CouldNotConnect : State.CouldNotDownload;
            }
            // Listeners see the end state only after the port has been closed.
            SetState(State.Finishing);
            port.Close();
            SetState(end);
        }

        private State Talk(Port port, Func<bool> isCancellationPending)
        {
            SetState(State.Connecting);
            if (isCancellationPending())
                return State.Cancelled;
            if (Dongle.Identify(port, TesterKind) == null)
                return State.CouldNotConnect;

            SetState(State.DownLoading);
            var records = new List<MeggerRecord>();
            port.WriteLine("DUMP");
            // The deadline limits idle time, not total time, because every received line pushes it
            // another RecordTimeoutMs ahead. A long dump therefore succeeds as long as no gap
            // between lines exceeds 2000 ms.
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(RecordTimeoutMs);
            while (true)
            {
                if (isCancellationPending())
                    return State.Cancelled;
                string line = port.ReadLine();
                // A null line counts as nothing received yet, and the loop asks again until the
                // deadline passes.
                if (line == null)
                {
                    if (DateTime.UtcNow > deadline)
                        return State.CouldNotDownload;
                    continue;
                }
                deadline = DateTime.UtcNow.AddMilliseconds(RecordTimeoutMs);
                string[] fields = line.Split(' ');
                if (fields[0] == "END")
                {
                    // END must carry exactly the number of records taken. With three records, "END
                    // 3" gives Done, while "END 4" or a bare "END" fails and keeps no records.
                    if (fields.Length != 2 || fields[1] != records.Count.ToString(CultureInfo.InvariantCulture))
                        return State.CouldNotDownload;
                    _data = new MeggerData(records);
                    return State.Done;
                }
                // Any line that is neither END nor a well-formed REC aborts the whole download.
                MeggerRecord record = fields[0] == "REC" ? ParseRecord(fields) : null;
                if (record == null)
                    return State.CouldNotDownload;
                records.Add(record);
            }
        }

        private static MeggerRecord ParseRecord(string[] fields)
        {
            int number, duration;
            DateTime time;
            double voltage, resistance;
            var culture = CultureInfo.InvariantCulture;
            // Needs exactly six fields, and each must parse with the invariant culture. For
            // example, "REC 7 <yyyy-MM-ddTHH:mm:ss> 500 1200.5 60" gives test 7 at 500 V, 1200.5
            // MOhm and 60 s.
            if (fields.Length != 6 ||
                !int.TryParse(fields[1], NumberStyles.Integer, culture, out number) ||
                !DateTime.TryParseExact(fields[2], "s", culture, DateTimeStyles.None, out time) ||
                !double.TryParse(fields[3], NumberStyles.Float, culture, out voltage) ||
                !double.TryParse(fields[4], NumberStyles.Float, culture, out resistance) ||
                !int.TryParse(fields[5], NumberStyles.Integer, culture, out duration))
                return null;
            return new MeggerRecord(number, time, voltage, resistance, duration);
        }

        private void SetState(State state)
        {
            // The field is set before the event is raised, so handlers reading CurrentState see
            // the new value.
            _currentState = state;
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs("CurrentState"));
        }
    }
}
