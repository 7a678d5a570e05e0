using System.IO.Ports;

namespace KivaCore.Equipment.Ports
{
    /// <summary>
    /// Lists the machine's serial ports, whatever is attached to them.
    /// </summary>
    public class SerialPortsEnumerator
    {
        public string[] GetPortNames()
        {
            return SerialPort.GetPortNames();
        }
    }
}
