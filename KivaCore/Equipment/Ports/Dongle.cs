using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Threading;
using KivaCore.Loggers;

namespace KivaCore.Equipment.Ports
{
    /// <summary>
    /// A USB wireless dongle on a serial port. Once started it keeps trying to reach the dongle:
    /// it opens the port, asks "ID?" and keeps the port only when the answer "ID &lt;kind&gt;
    /// &lt;version&gt;" names its kind. One thread per dongle writes the queued lines and reads
    /// the dongle's; every line read goes to LineReceived on that thread. Nothing is raised
    /// under a lock, so handlers may wait for the UI thread.
    /// </summary>
    public class Dongle : INotifyPropertyChanged
    {
        public const int IdTimeoutMs = 1000;
        public const int RetryIntervalMs = 1000;

        private readonly string _kind;
        private readonly object _stateLock = new object();
        private readonly ConcurrentQueue<string> _outgoing = new ConcurrentQueue<string>();
        private CancellationTokenSource _run;
        private bool _isPresent;
        private Version _version;

        public Dongle(string kind)
        {
            _kind = kind;
        }

        public event Port.PortEventHandler PortEvent;

        public event Action<string> LineReceived;

        public event PropertyChangedEventHandler PropertyChanged;

        public string PortName { get; private set; }

        public bool IsPresent
        {
            get { return _isPresent; }
        }

        /// <summary>
        /// The dongle's firmware version; null while no dongle answers.
        /// </summary>
        public Version Version
        {
            get { return _version; }
        }

        public void Start(string portName)
        {
            Stop();
            var run = new CancellationTokenSource();
            lock (_stateLock)
            {
                PortName = portName;
                _run = run;
            }
            // Without a port name (none chosen yet) the dongle stays absent.
            if (string.IsNullOrEmpty(portName)) return;
            new Thread(() => Run(portName, run.Token)) { IsBackground = true, Name = _kind + " dongle" }.Start();
        }

        /// <summary>
        /// Ends the dongle's thread without waiting for it; it closes the port within a read
        /// timeout.
        /// </summary>
        public void Stop()
        {
            lock (_stateLock)
            {
                if (_run != null)
                    _run.Cancel();
                _run = null;
                _isPresent = false;
                _version = null;
            }
            OnStateChanged();
        }

        /// <summary>
        /// Queues one line for the dongle; false when no dongle is there to take it.
        /// </summary>
        public bool Send(string line)
        {
            if (!IsPresent) return false;
            _outgoing.Enqueue(line);
            return true;
        }

        /// <summary>
        /// True when a dongle of the given kind answers on the port. The port is closed again.
        /// </summary>
        public static bool Probe(string portName, string kind)
        {
            var port = PortFactory.CreatePort(portName);
            if (!port.TryOpen()) return false;
            try
            {
                return Identify(port, kind) != null;
            }
            catch (IOException)
            {
                return false;
            }
            finally
            {
                port.Close();
            }
        }

        internal static Version Identify(Port port, string kind)
        {
            port.WriteLine("ID?");
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(IdTimeoutMs);
            while (DateTime.UtcNow < deadline)
            {
                string[] fields = (port.ReadLine() ?? "").Split(' ');
                Version version;
                if (fields.Length == 3 && fields[0] == "ID" && fields[1] == kind && Version.TryParse(fields[2], out version))
                    return version;
            }
            return null;
        }

        private void Run(string portName, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                var port = PortFactory.CreatePort(portName);
                port.PortEvent += OnPortEvent;
                bool present = false;
                try
                {
                    Version version;
                    if (port.TryOpen() && (version = Identify(port, _kind)) != null)
                    {
                        string dropped;
                        while (_outgoing.TryDequeue(out dropped)) { }
                        present = SetState(token, true, version);
                        if (present)
                            DebugLogger.Write(_kind + " dongle " + version + " on " + portName);
                        while (!token.IsCancellationRequested)
                        {
                            string outgoing;
                            while (_outgoing.TryDequeue(out outgoing))
                                port.WriteLine(outgoing);
                            string line = port.ReadLine();
                            var handler = LineReceived;
                            if (line != null && handler != null)
                                handler(line);
                        }
                    }
                }
                catch (Exception e)
                {
                    if (!(e is IOException || e is InvalidOperationException || e is TimeoutException || e is UnauthorizedAccessException)) throw;
                    OnPortEvent(this, e.Message, Port.PortEventType.Error);
                }
                if (present && SetState(token, false, null))
                    DebugLogger.Write(_kind + " dongle lost on " + portName);
                port.Close();
                port.PortEvent -= OnPortEvent;
                token.WaitHandle.WaitOne(RetryIntervalMs);
            }
        }

        /// <summary>
        /// Sets presence and version unless the run was stopped meanwhile; false then.
        /// </summary>
        private bool SetState(CancellationToken token, bool present, Version version)
        {
            lock (_stateLock)
            {
                if (token.IsCancellationRequested) return false;
                _isPresent = present;
                _version = version;
            }
            OnStateChanged();
            return true;
        }

        private void OnStateChanged()
        {
            var handler = PropertyChanged;
            if (handler == null) return;
            handler(this, new PropertyChangedEventArgs("IsPresent"));
            handler(this, new PropertyChangedEventArgs("Version"));
        }

        private void OnPortEvent(object sender, object data, Port.PortEventType operation)
        {
            var handler = PortEvent;
            if (handler != null)
                handler(this, data, operation);
        }
    }
}
