// Stand-in for the Xceed WPF toolkit's up-down controls (Xceed.Wpf.Toolkit): plain controls that hold a value,
// convert it to and from text, spin it within its limits and report text that does not convert.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Xceed.Wpf.Toolkit.Core.Input;
using Xceed.Wpf.Toolkit.Primitives;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit.Core.Input
{
    public class InputValidationErrorEventArgs : EventArgs
    {
        public InputValidationErrorEventArgs(Exception exception) => Exception = exception;

        public Exception Exception { get; }
    }
}

namespace Xceed.Wpf.Toolkit
{
    [Flags]
    public enum ValidSpinDirections
    {
        None = 0,
        Increase = 1,
        Decrease = 2,
    }

    /// <summary>The spin buttons: which directions may be spun.</summary>
    public class Spinner
    {
        /// <summary>
        /// This Spinner is a plain object that only records the allowed directions and draws no
        /// buttons, unlike the toolkit's Spinner, which is a control.
        /// </summary>
        public ValidSpinDirections ValidSpinDirection { get; set; }
    }

    /// <summary>
    /// An up-down over a numeric value of type <typeparamref name="T"/> (a nullable number) with limits and a step.
    /// </summary>
    public abstract class NumericUpDown<T> : UpDownBase<T>
    {
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            nameof(Increment), typeof(T), typeof(NumericUpDown<T>), new FrameworkPropertyMetadata(default(T)));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(T), typeof(NumericUpDown<T>),
            new FrameworkPropertyMetadata(default(T), (d, e) => ((NumericUpDown<T>)d).OnMinimumChanged((T)e.OldValue, (T)e.NewValue)));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(T), typeof(NumericUpDown<T>),
            new FrameworkPropertyMetadata(default(T), (d, e) => ((NumericUpDown<T>)d).OnMaximumChanged((T)e.OldValue, (T)e.NewValue)));

        public T Increment
        {
            get => (T)GetValue(IncrementProperty);
            set => SetValue(IncrementProperty, value);
        }

        public T Minimum
        {
            get => (T)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public T Maximum
        {
            get => (T)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public T DefaultValue { get; set; }

        protected virtual void OnMinimumChanged(T oldValue, T newValue) => SetValidSpinDirection();

        protected virtual void OnMaximumChanged(T oldValue, T newValue) => SetValidSpinDirection();
    }

    /// <summary>The toolkit's ready numeric up-downs: parse with the current culture, spin by Increment within the limits.</summary>
    public abstract class CommonNumericUpDown<T> : NumericUpDown<T?> where T : struct, IComparable<T>
    {
        private readonly Func<T, T, T> _add;
        private readonly Func<T, T, T> _subtract;
        private readonly Func<string, T> _parse;

        protected CommonNumericUpDown(T increment, T minimum, T maximum, Func<T, T, T> add, Func<T, T, T> subtract, Func<string, T> parse)
        {
            _add = add;
            _subtract = subtract;
            _parse = parse;
            Increment = increment;
            Minimum = minimum;
            Maximum = maximum;
            ClipValueToMinMax = true;
        }

        protected override T? ConvertTextToValue(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            var value = _parse(text);
            if (Minimum.HasValue && value.CompareTo(Minimum.Value) < 0 || Maximum.HasValue && value.CompareTo(Maximum.Value) > 0)
            {
                if (!ClipValueToMinMax)
                    throw new ArgumentOutOfRangeException(nameof(text), "Value must be between " + Minimum + " and " + Maximum + ".");
                value = Minimum.HasValue && value.CompareTo(Minimum.Value) < 0 ? Minimum.Value : Maximum.Value;
            }
            return value;
        }

        protected override string ConvertValueToText() => Value.HasValue ? Convert.ToString(Value.Value, CultureInfo.CurrentCulture) : string.Empty;

        protected override void OnIncrement() => Spin(_add);

        protected override void OnDecrement() => Spin(_subtract);

        private void Spin(Func<T, T, T> step)
        {
            if (!Increment.HasValue) return;
            var value = Value.HasValue ? step(Value.Value, Increment.Value) : DefaultValue ?? default;
            if (Minimum.HasValue && value.CompareTo(Minimum.Value) < 0) value = Minimum.Value;
            if (Maximum.HasValue && value.CompareTo(Maximum.Value) > 0) value = Maximum.Value;
            Value = value;
        }

        protected override void SetValidSpinDirection()
        {
            var direction = ValidSpinDirections.None;
            if (Increment.HasValue && !IsReadOnly)
            {
                if (!Value.HasValue || !Maximum.HasValue || Value.Value.CompareTo(Maximum.Value) < 0) direction |= ValidSpinDirections.Increase;
                if (!Value.HasValue || !Minimum.HasValue || Value.Value.CompareTo(Minimum.Value) > 0) direction |= ValidSpinDirections.Decrease;
            }
            Spinner.ValidSpinDirection = direction;
        }
    }

    public class DoubleUpDown : CommonNumericUpDown<double>
    {
        public DoubleUpDown()
            : base(1d, double.MinValue, double.MaxValue, (a, b) => a + b, (a, b) => a - b, t => double.Parse(t, CultureInfo.CurrentCulture))
        {
        }
    }

    public class IntegerUpDown : CommonNumericUpDown<int>
    {
        public IntegerUpDown()
            : base(1, int.MinValue, int.MaxValue, (a, b) => a + b, (a, b) => a - b, t => int.Parse(t, CultureInfo.CurrentCulture))
        {
        }
    }
}

namespace Xceed.Wpf.Toolkit.Primitives
{
    /// <summary>
    /// The base of the up-downs: a value shown in a text box, committed from the text on Enter or when focus leaves,
    /// and spun up or down.
    /// </summary>
    public abstract class UpDownBase<T> : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(T), typeof(UpDownBase<T>),
            new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((UpDownBase<T>)d).OnValueChanged((T)e.OldValue, (T)e.NewValue)));

        protected UpDownBase()
        {
            TextBox = new TextBox();
            TextBox.LostFocus += (s, e) => CommitInput();
            TextBox.KeyDown += (s, e) =>
            {
                if (e.Key == System.Windows.Input.Key.Enter) CommitInput();
                else if (e.Key == System.Windows.Input.Key.Up && Spinner.ValidSpinDirection.HasFlag(ValidSpinDirections.Increase)) OnIncrement();
                else if (e.Key == System.Windows.Input.Key.Down && Spinner.ValidSpinDirection.HasFlag(ValidSpinDirections.Decrease)) OnDecrement();
            };
            Content = TextBox;
        }

        public T Value
        {
            get => (T)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public bool ClipValueToMinMax { get; set; }

        /// <summary>
        /// This stub stores UpdateValueOnEnterKey but never reads it: the text is always committed
        /// on Enter and on losing focus. In the toolkit this flag chooses between that behaviour
        /// and updating the value as the text changes.
        /// </summary>
        public bool UpdateValueOnEnterKey { get; set; }

        /// <summary>
        /// In this stub IsReadOnly only clears the spin directions; the text box still takes typed
        /// text and commits it. In the toolkit, a read-only up-down does not accept typed input.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>The text in the box, as typed.</summary>
        public string Text => TextBox.Text;

        protected TextBox TextBox { get; }

        protected Spinner Spinner { get; } = new Spinner();

        public event EventHandler<InputValidationErrorEventArgs> InputValidationError;

        public event RoutedPropertyChangedEventHandler<object> ValueChanged;

        protected abstract T ConvertTextToValue(string text);

        protected abstract string ConvertValueToText();

        protected abstract void OnIncrement();

        protected abstract void OnDecrement();

        protected abstract void SetValidSpinDirection();

        protected virtual void OnValueChanged(T oldValue, T newValue)
        {
            TextBox.Text = ConvertValueToText();
            SetValidSpinDirection();
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(oldValue, newValue));
        }

        /// <summary>Sets Value from the text; text that does not convert is reported and the value kept.</summary>
        private void CommitInput()
        {
            try
            {
                Value = ConvertTextToValue(TextBox.Text);
            }
            catch (Exception exception) when (exception is FormatException || exception is OverflowException || exception is ArgumentException)
            {
                InputValidationError?.Invoke(this, new InputValidationErrorEventArgs(exception));
                TextBox.Text = ConvertValueToText();
            }
        }
    }
}
