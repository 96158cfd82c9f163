/*
 * WPF validation rule that accepts only text parsing as an unsigned 32-bit integer, allowing
 * leading and trailing whitespace.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using LicenseWizard.Properties;

namespace LicenseWizard.ViewModel.ValidationRules
{
    public class NumberRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // An empty string is rejected as empty. A null or non-string value throws inside
                // the try and is reported as illegal characters.
                if (((String)value).Length>0)
                {                 
                    uint.Parse((String)value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, cultureInfo);
                }
                else
                {
                    return new ValidationResult(false,Resources.IDS_ER_VALIDATION_FIELD_MUST_NOT_BE_EMPTY);
                }
            }
            catch (Exception e)
            {
                // Overflow, for example "4294967296", is reported as too large. Every other parse
                // failure, such as "-1" or "1a", is reported as illegal characters.
                if(e is OverflowException)
                    return new ValidationResult(false, Resources.IDS_ER_VALIDATION_LARGE_NUMBER);
                return new ValidationResult(false, Resources.IDS_ER_VALIDATION_ILLEGAL_CHARACTERS);
            }

            return new ValidationResult(true, null);
        }
    }
}
