/*
 * Validates a whole binding group, such as a grid row, by collecting the Error text of each item
 * that implements IDataErrorInfo.
 */
using System.Globalization;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Text;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zalbezo.Common.WPF.Controls.Input.LabelList
{
    public class LabelValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The value must be a BindingGroup; any other type throws InvalidCastException.
            BindingGroup collection = (BindingGroup)value;

            // Created only on the first error, so if it is still null after the loop, every item
            // passed. For example, errors "A" and "B" are joined as "A, B" in a failed result.
            StringBuilder error = null;

            foreach (object item in collection.Items)
            {
                IDataErrorInfo errorInfo = item as IDataErrorInfo;

                if (errorInfo != null && !string.IsNullOrEmpty(errorInfo.Error))
                {
                    if (error == null)
                    {
                        error = new StringBuilder();
                    }
                    error.Append((error.Length != 0 ? ", " : "") + errorInfo.Error);
                }
            }

            if (error != null)
                return new ValidationResult(false, error.ToString());

            return ValidationResult.ValidResult;
        }
    }
}
