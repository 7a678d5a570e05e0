namespace KivaCore
{
    /// <summary>
    /// The index of a catalogue file (index.xml beside the module catalogue, indexInverter.xml beside
    /// the inverter catalogue, locally and on the server): the version of the file's format and of
    /// its data. The updater offers the server's catalogue when its format is the local one and its
    /// data is newer.
    /// </summary>
    public class EquipmentDataVersion
    {
        /// <summary>
        /// Version of the catalogue file's format; a program reads only the format it shipped with.
        /// </summary>
        public int FormatVersion { get; set; }

        /// <summary>
        /// Version of the catalogue's data, raised with each release of the catalogue.
        /// </summary>
        public int DataVersion { get; set; }

        /// <summary>
        /// True when a catalogue of the other index can replace this one: both have the same format.
        /// </summary>
        public bool IsCompatibility(EquipmentDataVersion other)
        {
            return FormatVersion == other.FormatVersion;
        }

        /// <summary>
        /// True when this index's data is newer than the other's.
        /// </summary>
        public bool IsGreater(EquipmentDataVersion other)
        {
            return DataVersion > other.DataVersion;
        }
    }
}
