using System;
using System.IO;

namespace KivaCore
{
    /// <summary>
    /// Values shared by the whole program.
    /// </summary>
    public static class GlobalConstants
    {
        /// <summary>
        /// The folder of the equipment catalogue (the files EquipmentName names and their indexes):
        /// "EquipmentData" beside the program, where the build copies the shipped catalogue and the
        /// updater installs a downloaded one.
        /// </summary>
        public static readonly string EquipmentDataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EquipmentData");
    }
}
