/*
 * WPF validation rule that accepts an unsigned 32-bit number inside the settable Min and Max
 * bounds. By default the bounds cover the full UInt32 range.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace LicenseWizard.ViewModel.ValidationRules
{
    public class WholeNumberRule : ValidationRule
    {
        private UInt32 _min = 0;
        private UInt32 _max = UInt32.MaxValue;

        public UInt32 Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public UInt32 Max
        {
            get { return _max; }
            set { _max = value; }
        }


        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            UInt32 port = 0;
            try
            {
                // Empty text skips parsing and leaves the value at 0. It passes while Min is 0 and
                // fails the range check otherwise.
                if (((String) value).Length > 0)
                {
                    // NumberStyles.Any allows whitespace, signs, separators and currency symbols.
                    // Any parse failure, including overflow, becomes "Illegal characters".
                    port = UInt32.Parse((String) value, NumberStyles.Any, cultureInfo);
                }
            }
            catch (Exception)
            {
                return new ValidationResult(false, "Illegal characters");
            }

            // Trace: with Min 1 and Max 65535, the input "70000" parses but fails here with a
            // message built from both bounds.
            if ((Min > port) || (Max < port))
            {
                return new ValidationResult(false, "Not in the range" + Min + " to " + Max + ".");
            }

            return new ValidationResult(true, null);
        }
    }
}
