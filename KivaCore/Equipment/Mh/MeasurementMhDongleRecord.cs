using System.Globalization;
using System.Linq;

namespace KivaCore.Equipment.Mh
{
    /// <summary>
    /// One sweep as the unit sends it: raw ADC counts of current and voltage, sample by sample,
    /// and the range each was measured in.
    /// </summary>
    public class MeasurementMhDongleRecord
    {
        public MeasurementMhDongleRecord(bool isHiCurrentRange, bool isHiVoltageRange, int[] i, int[] v)
        {
            IsHiCurrentRange = isHiCurrentRange;
            IsHiVoltageRange = isHiVoltageRange;
            I = i;
            V = v;
        }

        public bool IsHiCurrentRange { get; private set; }
        public bool IsHiVoltageRange { get; private set; }
        public int[] I { get; private set; }
        public int[] V { get; private set; }

        /// <summary>
        /// Reads "DATA &lt;hiI 0|1&gt; &lt;hiV 0|1&gt; &lt;i,v&gt; ..."; null for any other line.
        /// </summary>
        internal static MeasurementMhDongleRecord Parse(string[] fields)
        {
            if (fields.Length < 3 || fields[0] != "DATA") return null;
            var samples = fields.Skip(3).Select(x => x.Split(',')).ToArray();
            int[] i = new int[samples.Length], v = new int[samples.Length];
            for (int k = 0; k < samples.Length; k++)
            {
                if (samples[k].Length != 2 ||
                    !int.TryParse(samples[k][0], NumberStyles.Integer, CultureInfo.InvariantCulture, out i[k]) ||
                    !int.TryParse(samples[k][1], NumberStyles.Integer, CultureInfo.InvariantCulture, out v[k]))
                    return null;
            }
            return new MeasurementMhDongleRecord(fields[1] == "1", fields[2] == "1", i, v);
        }
    }
}
