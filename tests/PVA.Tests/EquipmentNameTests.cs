/*
 * Checks that one static debug switch renames the module and inverter index, database and archive
 * files together, and that turning it off brings back the plain names.
 */
using Lanlevio.Equipment;
using Xunit;

namespace PVA.Tests
{
    [Collection("EquipmentName")]
    public class EquipmentNameTests
    {
        [Fact]
        public void DebugModeSwitchesAllSixNamesTogetherAndBack()
        {
            // Debug mode is static, so the finally block turns it off even when the first
            // assertion fails. Sharing the EquipmentName collection makes xUnit run the other
            // equipment tests one at a time with this one, so none of them sees debug names.
            try
            {
                EquipmentName.SetDebugMode(true);
                Assert.Equal(new[] { "index.debug.xml", "sakdj4658.debug.bin", "sakdj4658.debug.zip", "indexInverter.debug.xml", "sakdj4658i.debug.bin", "sakdj4658i.debug.zip" },
                    new[] { EquipmentName.ModuleIndex, EquipmentName.ModuleDatabase, EquipmentName.ModuleDatabaseArchive, EquipmentName.InverterIndex, EquipmentName.InverterDatabase, EquipmentName.InverterDatabaseArchive });
            }
            finally
            {
                EquipmentName.SetDebugMode(false);
            }
            Assert.Equal(new[] { "index.xml", "sakdj4658.bin", "sakdj4658.zip", "indexInverter.xml", "sakdj4658i.bin", "sakdj4658i.zip" },
                new[] { EquipmentName.ModuleIndex, EquipmentName.ModuleDatabase, EquipmentName.ModuleDatabaseArchive, EquipmentName.InverterIndex, EquipmentName.InverterDatabase, EquipmentName.InverterDatabaseArchive });
        }
    }
}
