/*
 * Validation rule that checks whether input text parses as the type named by ValidationType.
 * Validate turns the value into a string and rejects null or empty text. It then picks a TryParse
 * by the type's short Name, returning a failed result with a message on parse failure and
 * ValidResult on success.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Zalbezo.Common.WPF.Controls.ValidationRules
{
    public class NumericValidationRule : ValidationRule
    {
        public Type ValidationType { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo) {
            // Convert.ToString turns a null value into an empty string, so null and "" both reach
            // the empty check below.
            var converted = Convert.ToString(value);
            if (string.IsNullOrEmpty(converted)) {
                return new ValidationResult(false, "Value cannot be be empty or null.");
            }
            
            // ValidationType must be set before validation because it is dereferenced here;
            // matching is by short name only. The parsers use the thread's current culture, and
            // the cultureInfo argument is not consulted.
            switch (ValidationType.Name) {
                case "Boolean": {
                    if (!Boolean.TryParse(converted, out var parsed)) {
                        return new ValidationResult(false, "Input should be type of boolean");
                    }
                    break;
                }
                case "Int32": {
                    if (!int.TryParse(converted, out int parsed)) {
                        return new ValidationResult(false, "Input should be type of Int32");
                    }
                    break;
                }
                case "Double": {
                    if (!Double.TryParse(converted, out double parsed)) {
                        return new ValidationResult(false, "Input should be type of Double");
                    }
                    break;
                }
                case "Int64": {
                    if (!long.TryParse(converted, out long parsed)) {
                        return new ValidationResult(false, "Input should be type of Int64");
                    }
                    break;
                }
                // Any other type throws InvalidCastException rather than returning a failed
                // ValidationResult.
                default:
                    throw new InvalidCastException($"{ValidationType.Name} is not supported");
            }
            
            return ValidationResult.ValidResult;
        }
    }
}
