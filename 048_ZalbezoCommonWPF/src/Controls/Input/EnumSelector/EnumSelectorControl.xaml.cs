 /*
  * Shows the descriptions of an enum type as a single-choice list and keeps the chosen description
  * in SelectedValue. Setting EnumType loads the description and tooltip lists. Later changes to
  * SelectedValue, OptionalList, EnumOrderingList or OptionsEnabled lead to a rebuild through
  * _updateItems, which gives each description its tooltip, selection and disabled state by
  * declaration index and then reorders the items for display. While OptionsEnabled is true,
  * indexes in OptionalList are disabled, and a selection that lands on one is moved to the first
  * enabled description. A click on a radio button writes back into SelectedValue, and
  * SelectionChanged is raised from the property callbacks.
  */
 using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Zalbezo.Common.WPF.Models;
using static Zalbezo.CoreUtils.Helpers.EnumHelpers;

namespace Zalbezo.Common.WPF.Controls.Input.EnumSelector 
{
    /// <summary>
    /// Interaction logic for EnumSelectorControl.xaml
    /// </summary>
    public partial class EnumSelectorControl
    {
        public static readonly DependencyProperty EnumTypeProperty = DependencyProperty.Register( "EnumType", typeof(Type), typeof(EnumSelectorControl), new PropertyMetadata(OnEnumTypePropertyChanged));
        /// <summary>
        /// Indexes into the declaration-order description list, not display positions; they take
        /// effect only while OptionsEnabled is true.
        /// </summary>
        public static readonly DependencyProperty OptionalListProperty = DependencyProperty.Register( "OptionalList", typeof(List<int>), typeof(EnumSelectorControl), new PropertyMetadata(OnOptionalListPropertyChanged));
        /// <summary>
        /// Display order as indexes into the description list, used only when its count equals the
        /// number of descriptions, so [2,0,1] over A,B,C shows C,A,B.
        /// </summary>
        public static readonly DependencyProperty EnumOrderingListProperty = DependencyProperty.Register( "EnumOrderingList", typeof(List<int>), typeof(EnumSelectorControl), new PropertyMetadata(OnEnumOrderingListPropertyChanged));
        public static readonly DependencyProperty OptionsEnabledProperty = DependencyProperty.Register( "OptionsEnabled", typeof(bool), typeof(EnumSelectorControl), new PropertyMetadata(OnOptionsEnabledPropertyChanged));
        /// <summary>
        /// Holds a description string, not an enum value; an item is shown selected when its
        /// description equals this string.
        /// </summary>
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register( "SelectedValue", typeof(string), typeof(EnumSelectorControl), new PropertyMetadata(OnSelectedValuePropertyChanged));
        public bool OptionsEnabled
        {
            get => (bool)this.GetValue(OptionsEnabledProperty);
            set => this.SetValue(OptionsEnabledProperty, value);
        }
        public string SelectedValue
        {
            get => (string)this.GetValue(SelectedValueProperty);
            set => this.SetValue(SelectedValueProperty, value);
        }
        /// <summary>
        /// Plain CLR property rather than a dependency property, set to Vertical by the
        /// constructor.
        /// </summary>
        public Orientation Orientation { get; set; }
        public Type EnumType
        {
            get => (Type)this.GetValue(EnumTypeProperty);
            set => this.SetValue(EnumTypeProperty, value);
        }
        public List<int> OptionalList
        {
            get => (List<int>)this.GetValue(OptionalListProperty);
            set => this.SetValue(OptionalListProperty, value);
        }
        public List<int> EnumOrderingList
        {
            get => (List<int>)this.GetValue(EnumOrderingListProperty);
            set => this.SetValue(EnumOrderingListProperty, value);
        }
        /// <summary>
        /// Both lists stay null until EnumType is set, and callbacks that see a null
        /// EnumDescriptions skip the rebuild. They are indexed in parallel, so EnumToolTips needs
        /// at least as many entries as EnumDescriptions.
        /// </summary>
        private List<string> EnumDescriptions;
        private List<string> EnumToolTips;
        public event EventHandler SelectionChanged;
        public EnumSelectorControl()
        {
            this.InitializeComponent();
            this.Orientation = Orientation.Vertical;
        }

        private static void OnEnumTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumSelectorControl control = d as EnumSelectorControl;
            Type value = (Type)e.NewValue;

            // A null type is rejected; Nullable.GetUnderlyingType unwraps a nullable enum type to
            // the enum itself and leaves other types unchanged.
            if (null == value) throw new InvalidOperationException("The EnumType must be specified.");
            Type enumType = Nullable.GetUnderlyingType(value) ?? value;

            System.Array desc = GetDescriptions(enumType);
            System.Array tips = GetToolTips(enumType);
            control.EnumDescriptions = Enumerable.ToList(Enumerable.Cast<string>(desc));
            control.EnumToolTips = Enumerable.ToList(Enumerable.Cast<string>(tips));
            
            // Rebuilds with the new lists, then raises SelectionChanged even though SelectedValue
            // itself did not change.
            control._updateItems();
            control.SelectionChanged?.Invoke(control, new EventArgs());
        }
        
        private static void OnOptionalListPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumSelectorControl control = d as EnumSelectorControl;
            var enabled = control.OptionsEnabled;
            // Index of the current selection in declaration order, or -1 when no descriptions are
            // loaded or nothing matches.
            int index = control.EnumDescriptions?.FindIndex((string x) => x==control.SelectedValue) ?? -1;
            if (enabled && (control.OptionalList?.Contains(index) ?? false))
            {
                // Moving the selection off a newly disabled entry fires
                // OnSelectedValuePropertyChanged, which rebuilds and raises SelectionChanged, so
                // the return avoids a second rebuild. First throws if every index is listed in
                // OptionalList.
                control.SelectedValue = control.EnumDescriptions.Where((x,i) => !control.OptionalList.Contains(i)).First();
                return;
            }
            // Unlike the OptionsEnabled callback, this path rebuilds without raising
            // SelectionChanged.
            control._updateItems();
        }
        
        private static void OnEnumOrderingListPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumSelectorControl control = d as EnumSelectorControl;
            control._updateItems();
        }
        
        private static void OnOptionsEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumSelectorControl control = d as EnumSelectorControl;
            bool newVal = (bool)e.NewValue;
            int index = control.EnumDescriptions?.FindIndex((string x) => x==control.SelectedValue) ?? -1;
            // Turning options on while the current selection is an optional entry moves it to the
            // first enabled description, as in the OptionalList callback.
            if (newVal && (control.OptionalList?.Contains(index) ?? false))
            {
                control.SelectedValue = control.EnumDescriptions.Where((x,i) => !control.OptionalList.Contains(i)).First();
                return;
            }
            control._updateItems();
            control.SelectionChanged?.Invoke(control, new EventArgs());
        }
        
        private static void OnSelectedValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EnumSelectorControl control = d as EnumSelectorControl;
            // A SelectedValue set before EnumType has no list to match, so nothing is rebuilt or
            // raised.
            if (control.EnumDescriptions == null) return;
            control._updateItems();
            control.SelectionChanged?.Invoke(control, new EventArgs());
        }

        private void CheckBox_Updated(object sender, RoutedEventArgs e)
        {
            RadioButton cb = (RadioButton)sender;
            string description = ((SelectableEnumValue)cb.DataContext).Description;
            // Re-checks the current selection's radio button if it is being unchecked, so one item
            // stays checked; writing the same description again does not trigger the SelectedValue
            // callback.
            if(this.SelectedValue==description && !cb.IsChecked.Value)
            {
                cb.IsChecked = true;
            }
            this.SelectedValue = description;
        }
        
        private void _updateItems()
        {
            if (this.EnumDescriptions == null) return; 
            // Copies the ordering list; a null list or one with a different count falls back to
            // declaration order, e.g. [0,1] against three descriptions becomes [0,1,2].
            List<int> order = this.EnumOrderingList?.ToList();
            if (order == null || (order!=null && order.Count != EnumDescriptions.Count)) 
            {
                order = Enumerable.ToList(Enumerable.Select(EnumDescriptions, (string x, int i) => i));
            }
            // Items are built in declaration order so each takes its tooltip and disabled state
            // from its original index before being reordered.
            List<SelectableEnumValue> enums = Enumerable.ToList(Enumerable.Select(EnumDescriptions, CreateSelectableEnumValue));
            List<SelectableEnumValue> reordered = new List<SelectableEnumValue>();
            foreach (int i in order)
                reordered.Add(enums[i]);
            // A new list is assigned each time, so the items control regenerates all entries.
            items.ItemsSource = reordered;
        }
        
        /// <summary>
        /// An item is disabled only while OptionsEnabled is true and its declaration index is in
        /// OptionalList; a null OptionalList disables nothing.
        /// </summary>
        SelectableEnumValue CreateSelectableEnumValue(string x, int i)
        {
            return new SelectableEnumValue()
            {
                ToolTip = EnumToolTips[i],
                Description = x,
                IsSelected = x == SelectedValue,
                IsDisabled = (OptionsEnabled && (OptionalList?.Contains(i) ?? false))
            };
        }
    }
}
