using System;
using KivaCore.Equipment.Ports;

namespace KivaCore.Equipment.Megger
{
    /// <summary>
    /// Lists the serial ports where a Megger tester answers; each port is opened and closed again.
    /// </summary>
    public class MeggerPortsEnumerator
    {
        public string[] GetPortNames()
        {
            return Array.FindAll(new SerialPortsEnumerator().GetPortNames(),
                                 port => Dongle.Probe(port, MeggerDownload.TesterKind));
        }
    }
}
