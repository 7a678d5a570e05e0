using System;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace KivaCore.Equipment.Ports
{
    /// <summary>
    /// A serial port that carries text lines (ASCII, ended by '\n'); every open, close, line read,
    /// line written and error is reported through PortEvent.
    /// </summary>
    public class Port
    {
        public enum PortEventType
        {
            Open,
            Close,
            Read,
            Write,
            Error
        }

        public delegate void PortEventHandler(object sender, object data, PortEventType operation);

        public const int BaudRate = 115200;
        public const int ReadTimeoutMs = 50;

        private readonly SerialPort _serialPort;
        private readonly StringBuilder _partialLine = new StringBuilder();
        private readonly byte[] _readBuffer = new byte[4096];

        public Port(string portName)
        {
            _serialPort = new SerialPort(portName, BaudRate, Parity.None, 8, StopBits.One)
                              {
                                  Encoding = Encoding.ASCII,
                                  NewLine = "\n",
                                  ReadTimeout = ReadTimeoutMs,
                                  WriteTimeout = 1000
                              };
        }

        public event PortEventHandler PortEvent;

        public string PortName
        {
            get { return _serialPort.PortName; }
        }

        /// <summary>
        /// Opens the port and drops whatever waited in its input buffer; false when the port is
        /// missing or busy.
        /// </summary>
        public bool TryOpen()
        {
            try
            {
                _serialPort.Open();
                _serialPort.DiscardInBuffer();
                _partialLine.Length = 0;
                OnPortEvent(PortName, PortEventType.Open);
                return true;
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is UnauthorizedAccessException || e is ArgumentException ||
                      e is InvalidOperationException))
                    throw;
                OnPortEvent(PortName + ": " + e.Message, PortEventType.Error);
                return false;
            }
        }

        public void Close()
        {
            if (!_serialPort.IsOpen) return;
            _serialPort.Close();
            OnPortEvent(PortName, PortEventType.Close);
        }

        public void WriteLine(string line)
        {
            _serialPort.Write(line + "\n");
            OnPortEvent(line, PortEventType.Write);
        }

        /// <summary>
        /// Returns the next whole line without its end, or null when none arrived within the read
        /// timeout; a part of a line is kept for the next call. Throws IOException when the port
        /// is gone.
        /// </summary>
        public string ReadLine()
        {
            while (true)
            {
                string text = _partialLine.ToString();
                int end = text.IndexOf('\n');
                if (end >= 0)
                {
                    _partialLine.Remove(0, end + 1);
                    string line = text.Substring(0, end).TrimEnd('\r');
                    OnPortEvent(line, PortEventType.Read);
                    return line;
                }
                int count;
                try
                {
                    count = _serialPort.Read(_readBuffer, 0, _readBuffer.Length);
                }
                catch (TimeoutException)
                {
                    return null;
                }
                // Ready but empty: the other end has hung up.
                if (count == 0)
                    throw new IOException(PortName + " was hung up");
                _partialLine.Append(Encoding.ASCII.GetString(_readBuffer, 0, count));
            }
        }

        private void OnPortEvent(object data, PortEventType operation)
        {
            var handler = PortEvent;
            if (handler != null)
                handler(this, data, operation);
        }
    }
}
