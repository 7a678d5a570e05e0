/*
 * Keeps the file names for the module and inverter index, database and archive as process-wide
 * static state. The static constructor picks the release names before any first read. A later
 * SetDebugMode call swaps all six names at once, so names read before and after a switch can
 * disagree.
 */
namespace Lanlevio.Equipment
{
    public static class EquipmentName
    {
        static EquipmentName()
        {
            SetDebugMode(false);
        }

        public static string ModuleIndex { get; private set; }
        public static string ModuleDatabase { get; private set; }
        public static string ModuleDatabaseArchive { get; private set; }

        public static string InverterIndex { get; private set; }
        public static string InverterDatabase { get; private set; }
        public static string InverterDatabaseArchive { get; private set; }

        /// <summary>
        /// Each debug name is its release name with .debug inserted before the extension, for
        /// example index.xml becomes index.debug.xml.
        /// </summary>
        public static void SetDebugMode(bool en)
        {
            if (en)
            {
                ModuleIndex = "index.debug.xml";
                ModuleDatabase = "sakdj4658.debug.bin";
                ModuleDatabaseArchive = "sakdj4658.debug.zip";

                InverterIndex = "indexInverter.debug.xml";
                InverterDatabase = "sakdj4658i.debug.bin";
                InverterDatabaseArchive = "sakdj4658i.debug.zip";
            }
            else
            {
                ModuleIndex = "index.xml";
                ModuleDatabase = "sakdj4658.bin";
                ModuleDatabaseArchive = "sakdj4658.zip";

                InverterIndex = "indexInverter.xml";
                InverterDatabase = "sakdj4658i.bin";
                InverterDatabaseArchive = "sakdj4658i.zip";
            }
        }
    }
}
