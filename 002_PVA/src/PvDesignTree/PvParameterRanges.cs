/*
 * Describes a design parameter for display: a localized description and unit, an optional accuracy
 * and an optional min–max range.
 */
using ManagedLocale;

namespace PVA.PvDesignTree
{
    /// <summary>
    /// Holds the bounds as given; nothing checks that Min is not above Max.
    /// </summary>
    public class ParameterRange<T>
    {
        public T Min { get; private set; }
        public T Max { get; private set; }
        public ParameterRange(T min, T max)
        {
            Min = min;
            Max = max;
        }
    }

    public class ParameterDetail<T> : IParameterDetail
    {
        private readonly string _description;
        private readonly string _unit;
        private readonly int _accuracy;
        public ParameterDetail(string descriptionId, string unitId, ParameterRange<T> range = null, int accuracy = -1)
        {
            _description = Locale.LoadString(descriptionId);
            // A null or empty unit id gives an empty unit without a lookup. When omitted, accuracy
            // defaults to -1 and range to null.
            _unit = string.IsNullOrEmpty(unitId)? string.Empty: Locale.LoadString(unitId);
            _accuracy = accuracy;
            Range = range;
        }

        public ParameterRange<T> Range { get; private set; }
        public string Description { get { return _description; } }
        public string Unit { get { return _unit; } }
        public int Accuracy { get { return _accuracy; } }
    }
    }
