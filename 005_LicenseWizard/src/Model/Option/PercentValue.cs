namespace LicenseWizard.Model.Option
{
    using System;

    /// <summary>
    /// Bounded value, 0 to 100 by default; the setter enforces the bounds.
    /// </summary>
    public class PercentValue
    {
        public const uint DefaultUpperValue = 100,
                                 DefaultLowerValue = 0;

        #region Fields
        private uint _value;
        private readonly uint _lower;
        private readonly uint _upper;
        #endregion

        #region Methods
        public PercentValue(uint lowerValue = DefaultLowerValue, uint upperValue = DefaultUpperValue) { _lower = lowerValue; _upper = upperValue; }
        #endregion

        #region Properties
        public uint Percent
        { 
            get { return _value; } 
            set
            {
                if (_lower > value || _upper < value)
                    throw new ArgumentException(string.Format(LicenseWizard.Properties.Resources.IDS_ER_VALIDATION_NOT_IN_RANGE, _lower, _upper));
                _value = value;
            }
        }
        #endregion
        #region Converters
        public static explicit operator uint(
            PercentValue value)
        {
            return value.Percent;
        }

        public static explicit operator PercentValue(
            uint value)
        {
            // Writes the field directly, so this conversion skips the range check.
            return new PercentValue(upperValue:DefaultUpperValue) { _value = value };
        }
        #endregion
    }
}
