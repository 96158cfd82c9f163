/*
 * WPF validation rule that rejects text containing any of the resource-defined forbidden symbols,
 * and rejects empty text.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using LicenseWizard.Properties;

namespace LicenseWizard.ViewModel.ValidationRules
{
    public class StringRule : ValidationRule
    {
         public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // The forbidden-symbol check runs before the empty check. The empty-text message
                // therefore applies only to an empty string.
                if (-1!=((String)value).IndexOfAny(Resources.IDS_ER_VALIDATION_FILE_NAME_FORBIDDEN_SYMBOLS.ToCharArray()))
                {
                    return new ValidationResult(false, Resources.IDS_ER_VALIDATION_ILLEGAL_CHARACTERS);
                }
                if(((String)value).Length == 0)
                    return new ValidationResult(false, Resources.IDS_ER_VALIDATION_FIELD_MUST_NOT_BE_EMPTY);
            }
            catch (Exception)
            {
                // A null or non-string value throws on the cast or on IndexOfAny and is reported
                // as illegal characters.
                return new ValidationResult(false, Resources.IDS_ER_VALIDATION_ILLEGAL_CHARACTERS);
            }

            return new ValidationResult(true, null);
        }
    }
}
