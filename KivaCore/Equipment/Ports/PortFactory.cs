namespace KivaCore.Equipment.Ports
{
    public static class PortFactory
    {
        /// <summary>
        /// A closed port with the settings every dongle of the program uses.
        /// </summary>
        public static Port CreatePort(string portName)
        {
            return new Port(portName);
        }
    }
}
