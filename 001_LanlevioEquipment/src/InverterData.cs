/*
 * Plain record of one inverter's model, manufacturer and ratings, with no logic of its own; every
 * numeric field is nullable, so an absent value can stay null instead of reading as zero.
 */
namespace Lanlevio.Equipment
{
    public class InverterData
    {
        public string Model;
        public string Manufacturer;
        public double? MaxDcInputPower;
        public double? NominalPowerDc;
        public double? MaxDcVoltage;
        public double? MinOperatingVoltage;
        public double? MaxOperatingVoltage;
        public double? MaxCurrentDc;
        public double? MaxPowerAc;
        public double? NominalPowerAc;
        public double? MaxEfficiency;
        public double? EuroEtaWeightedEfficiency;
        public double? CecWeightedEfficieny;
        public int? NumberOfInputsDc;
        public int? NumberOfMppTrackers;
    }
}
