using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace KivaCore.Equipment.Megger
{
    /// <summary>
    /// The tests downloaded from a Megger insulation tester, in the tester's order.
    /// </summary>
    public class MeggerData
    {
        internal MeggerData(IList<MeggerRecord> records)
        {
            Records = new ReadOnlyCollection<MeggerRecord>(records);
        }

        public ReadOnlyCollection<MeggerRecord> Records { get; private set; }
    }
}
