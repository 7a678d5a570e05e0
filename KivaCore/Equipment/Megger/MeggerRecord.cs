using System;

namespace KivaCore.Equipment.Megger
{
    /// <summary>
    /// One insulation test the tester has stored.
    /// </summary>
    public class MeggerRecord
    {
        public MeggerRecord(int number, DateTime time, double testVoltage, double resistance, int duration)
        {
            Number = number;
            Time = time;
            TestVoltage = testVoltage;
            Resistance = resistance;
            Duration = duration;
        }

        /// <summary>
        /// The tester's number of the test.
        /// </summary>
        public int Number { get; private set; }

        /// <summary>
        /// When the test was made, by the tester's clock.
        /// </summary>
        public DateTime Time { get; private set; }

        /// <summary>
        /// Test voltage in volts.
        /// </summary>
        public double TestVoltage { get; private set; }

        /// <summary>
        /// Insulation resistance in megohms.
        /// </summary>
        public double Resistance { get; private set; }

        /// <summary>
        /// How long the test voltage was applied, in seconds.
        /// </summary>
        public int Duration { get; private set; }
    }
}
