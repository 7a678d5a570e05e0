using System.Globalization;

namespace KivaCore.Equipment.Mh
{
    /// <summary>
    /// The measurement unit's conversion factors: a value is Alpha * counts + Beta, with the
    /// voltage and current pair of the range the sweep used. The temperature pairs convert the
    /// unit's local and remote temperature readings.
    /// </summary>
    public class ConversionFactorsMhDongleRecord
    {
        public string MacAddress { get; set; }
        public float LowVoltageAlpha { get; set; }
        public float LowVoltageBeta { get; set; }
        public float HighVoltageAlpha { get; set; }
        public float HighVoltageBeta { get; set; }
        public float LowCurrentAlpha { get; set; }
        public float LowCurrentBeta { get; set; }
        public float HighCurrentAlpha { get; set; }
        public float HighCurrentBeta { get; set; }
        public float LocalTemperatureAlpha { get; set; }
        public float LocalTemperatureBeta { get; set; }
        public float RemoteTemperatureAlpha { get; set; }
        public float RemoteTemperatureBeta { get; set; }

        public ConversionFactorsMhDongleRecord Clone()
        {
            return (ConversionFactorsMhDongleRecord) MemberwiseClone();
        }

        /// <summary>
        /// Reads "CF &lt;mac&gt; &lt;12 factors&gt;"; null for any other line.
        /// </summary>
        internal static ConversionFactorsMhDongleRecord Parse(string[] fields)
        {
            if (fields.Length != 14 || fields[0] != "CF") return null;
            float[] f = new float[12];
            for (int k = 0; k < 12; k++)
                if (!float.TryParse(fields[k + 2], NumberStyles.Float, CultureInfo.InvariantCulture, out f[k]))
                    return null;
            return new ConversionFactorsMhDongleRecord
                       {
                           MacAddress = fields[1],
                           LowVoltageAlpha = f[0], LowVoltageBeta = f[1], HighVoltageAlpha = f[2], HighVoltageBeta = f[3],
                           LowCurrentAlpha = f[4], LowCurrentBeta = f[5], HighCurrentAlpha = f[6], HighCurrentBeta = f[7],
                           LocalTemperatureAlpha = f[8], LocalTemperatureBeta = f[9],
                           RemoteTemperatureAlpha = f[10], RemoteTemperatureBeta = f[11]
                       };
        }
    }
}
