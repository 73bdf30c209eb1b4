/*
 * Adapts the toolkit's NumericUpDown<int?> so subclasses only supply parsing and formatting of an
 * integer value through TextToValue and ValueToText, plus a reaction to changes of the
 * UpDownMetaData string. Typed text flows through ConvertTextToValue, which reuses the current
 * Value when the text is unchanged, flags IsInvalid on a parse failure and keeps the old value,
 * and clips or rejects out-of-range results depending on ClipValueToMinMax. Spinning goes through
 * HandleNullSpin first, then steps either Value or, when values commit only on Enter, the pending
 * text. A null Minimum or Maximum counts as no bound in every comparison.
 */
using System;
using System.Windows;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.Primitives;

namespace Zalbezo.Common.WPF.Controls.Input.GenericUpDown
{
    public abstract class GenericUpDown : NumericUpDown<int?>
    {
        /// <summary>
        /// UpDownMetaData defaults to an empty string and forwards each change to the subclass;
        /// IsInvalid defaults to false and has a protected setter.
        /// </summary>
        public static readonly DependencyProperty UpDownMetaDataProperty;
        public static readonly DependencyProperty IsInvalidProperty;

        static GenericUpDown()
        {
            UpDownMetaDataProperty = DependencyProperty.Register(
                "UpDownMetaData", typeof(string), typeof(GenericUpDown),
                new UIPropertyMetadata("", UpDownMetaDataChanged));

            IsInvalidProperty = DependencyProperty.Register(
                "IsInvalid", typeof(bool), typeof(GenericUpDown),
                new UIPropertyMetadata(false));

            var type = typeof(GenericUpDown);

            // Keying the default style to GenericUpDown lets one style serve every subclass; the
            // overrides give a step of 1 and the full int range.
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
            IncrementProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(1));
            MaximumProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(int.MaxValue));
            MinimumProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(int.MinValue));
        }

        private static void UpDownMetaDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A change on any other object type is ignored.
            if (d is GenericUpDown control)
            {
                control.OnUpDownMetaDataChanged((string)e.OldValue, (string)e.NewValue);
            }
        }

        public string UpDownMetaData
        {
            get => (string)GetValue(UpDownMetaDataProperty);
            set => SetValue(UpDownMetaDataProperty, value);
        }

        public bool IsInvalid
        {
            get => (bool)GetValue(IsInvalidProperty);
            protected set => SetValue(IsInvalidProperty, value);
        }

        protected override int? ConvertTextToValue(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // ConvertValueToText clears IsInvalid when Value is non-null, so a stale flag is reset
            // here before a new parse can set it again.
            if (Equals(ConvertValueToText(), text))
            {
                IsInvalid = false;
                return Value;
            }

            // When parsing fails, IsInvalid is set and the current value is kept.
            int? result = ConvertTextToValueCore(text);
            if (result == null)
            {
                return Value;
            }
            // Example with Minimum 0 and Maximum 10: text parsing to 15 gives 10 when clipping is
            // on; otherwise the previous Value is kept.
            if (ClipValueToMinMax)
            {
                return GetClippedMinMaxValue(result.Value);
            }
            return IsBetweenMinMax(result) ? result : Value;
        }

        protected override string ConvertValueToText()
        {
            if (@Value == null)
            {
                return string.Empty;
            }

            IsInvalid = false;

            // If the subclass formatter throws, the text currently in the box is kept.
            try
            {
                return ValueToText(@Value.Value);
            }
            catch (Exception)
            {
                return TextBox.Text;
            }
        }

        protected override void OnDecrement()
        {
            if (!HandleNullSpin())
            {
                // When the value only commits on Enter, spinning edits the pending text and leaves
                // Value alone. Empty text falls back to Value, which is non-null here because
                // HandleNullSpin returned false.
                if (UpdateValueOnEnterKey)
                {
                    // ConvertTextToValue gives null only for empty text. Example: text 7 with
                    // Increment 1 and Maximum 7 gives 8, which is coerced back to 7.
                    int? result = ConvertTextToValue(TextBox.Text) ?? Value;
                    int? newValue = CoerceValueMinMax(result.Value - Increment.Value);
                    TextBox.Text = newValue.ToString();
                }
                else
                {
                    // Value is non-null here because HandleNullSpin returned false, and the result
                    // is clamped to the bounds before assignment.
                    int newValue = Value.Value - Increment.Value;
                    Value = CoerceValueMinMax(newValue);
                }
            }
        }

        protected override void OnValueChanged(int? oldValue, int? newValue)
        {
            base.OnValueChanged(oldValue, newValue);
        }

        protected override void OnIncrement()
        {
            if (!HandleNullSpin())
            {
                if (UpdateValueOnEnterKey)
                {
                    // Same as decrement but stepping up; the new number is written to the text,
                    // and Value waits for Enter.
                    int? result = ConvertTextToValue(TextBox.Text) ?? Value;
                    int? newValue = CoerceValueMinMax(result.Value + Increment.Value);
                    TextBox.Text = newValue.ToString();
                }
                else {
                    int newValue = Value.Value + Increment.Value;
                    Value = CoerceValueMinMax(newValue);
                }
            }
        }

        protected override void OnMinimumChanged(int? oldValue, int? newValue)
        {
            base.OnMinimumChanged(oldValue, newValue);
            // With clipping on, a bound change pulls an existing value into the new range, e.g.
            // raising Minimum to 5 turns a Value of 3 into 5.
            if (Value.HasValue && ClipValueToMinMax)
            {
                Value = CoerceValueMinMax(Value.Value);
            }
        }

        protected override void OnMaximumChanged(int? oldValue, int? newValue)
        {
            base.OnMaximumChanged(oldValue, newValue);
            // Lowering Maximum below the current value clamps it the same way, e.g. Maximum 8
            // turns 10 into 8.
            if (Value.HasValue && ClipValueToMinMax)
            {
                Value = CoerceValueMinMax(Value.Value);
            }
        }

        protected override void SetValidSpinDirection()
        {
            ValidSpinDirections direction = ValidSpinDirections.None;

            // A read-only control or a null Increment allows no spinning. Otherwise each direction
            // is allowed unless the value already sits at or past that bound, and a null value or
            // bound always allows it.
            if (Increment.HasValue && !IsReadOnly)
            {
                if (IsLowerThan(Value, Maximum) || Value == null || Maximum == null)
                {
                    direction = direction | ValidSpinDirections.Increase;
                }

                if (IsGreaterThan(Value, Minimum) || Value == null || Minimum == null)
                {
                    direction = direction | ValidSpinDirections.Decrease;
                }
            }

            // When Spinner is null, the computed direction is not stored anywhere.
            if (Spinner != null)
            {
                Spinner.ValidSpinDirection = direction;
            }
        }
        private bool IsBetweenMinMax(int? value)
        {
            return !IsLowerThan(value, Minimum) && !IsGreaterThan(value, Maximum);
        }

        /// <summary>
        /// Returns false whenever either side is null, so a null bound never limits a value.
        /// </summary>
        private bool IsLowerThan(int? value1, int? value2)
        {
            if (value1 == null || value2 == null)
            {
                return false;
            }
            return value1 < value2;
        }

        private bool IsGreaterThan(int? value1, int? value2)
        {
            if (value1 == null || value2 == null)
            {
                return false;
            }
            return value1 > value2;
        }

        private int? ConvertTextToValueCore(string text)
        {
            int result;
            // The return value of the subclass parser decides validity. Only failure is flagged
            // here, and gives null; the flag is cleared elsewhere.
            if (!TextToValue(text, out result))
            {
                IsInvalid = true;
                return null;
            }
            return result;
        }

        /// <summary>
        /// Checks Maximum before Minimum, so with Minimum 5 and Maximum 3 a result of 4 gives 3.
        /// </summary>
        private int? GetClippedMinMaxValue(int result)
        {
            if (IsGreaterThan(result, Maximum))
            {
                return Maximum;
            }

            if (IsLowerThan(result, Minimum))
            {
                return Minimum;
            }

            return result;
        }

        private void ValidateDefaultMinMax(int value)
        {
            if (value == DefaultValue)
            {
                return;
            }

            if (IsLowerThan(value, Minimum))
            {
                throw new ArgumentOutOfRangeException("Minimum", "Value must be greater than MinValue of " + Minimum);
            }

            if (IsGreaterThan(value, Maximum))
            {
                throw new ArgumentOutOfRangeException("Maximum", "Value must be less than MaxValue of " + Maximum);
            }
        }

        /// <summary>
        /// Checks Minimum first, so when Minimum exceeds Maximum a value below Minimum yields
        /// Minimum (4 gives 5 for bounds 5 and 3); GetClippedMinMaxValue checks in the other order.
        /// </summary>
        protected int? CoerceValueMinMax(int value)
        {
            if (IsLowerThan(value, Minimum))
            {
                return Minimum;
            }

            if (IsGreaterThan(value, Maximum))
            {
                return Maximum;
            }

            return value;
        }
        /// <summary>
        /// A null Value is replaced by DefaultValue, or 0 without one, clamped to the bounds, and
        /// the spin ends there; e.g. Minimum 5 and no default gives 5. With a value present, a null
        /// Increment also ends the spin.
        /// </summary>
        private bool HandleNullSpin()
        {
            if (@Value == null)
            {
                int val = DefaultValue != null ? DefaultValue.Value : 0;
                Value = CoerceValueMinMax(val);
                return true;
            }
            return Increment == null;
        }

        /// <summary>
        /// A false return from TextToValue sets IsInvalid, and an exception from ValueToText keeps
        /// the box text.
        /// </summary>
        protected abstract bool TextToValue(string text, out int value);
        protected abstract string ValueToText(int value);
        protected abstract void OnUpDownMetaDataChanged(string oldValue, string newValue);
    }
}
