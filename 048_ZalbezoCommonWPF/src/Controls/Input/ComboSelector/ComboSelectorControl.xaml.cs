/*
 * Shows the Description texts of an enum in a ComboBox and exposes the chosen text as
 * SelectedValue. Setting EnumType loads descriptions and tooltips. Any change to EnumType, the
 * read-only, hiding or ordering lists, IsEnabled or SelectedValue rebuilds the items through
 * UpdateControl. A user choice comes back through Updated into SelectedValue, whose callback
 * rebuilds the list and raises SelectionChanged. Until EnumType is set the description list is
 * null and these updates do nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Accord.IO;
using Zalbezo.CoreUtils.Helpers;
using Zalbezo.Common.WPF.Models;

namespace Zalbezo.Common.WPF.Controls.Input.ComboSelector;

/// <summary>
/// Interaction logic for ComboSelectorControl.xaml
/// </summary>
public partial class ComboSelectorControl : UserControl
{
    /// <summary>
    /// UpdateControl reads tooltip i for description i, so both lists must have the same length;
    /// both stay null until EnumType is set.
    /// </summary>
    private List<string> EnumDescriptions = null;
    private List<string> EnumToolTips = null;

    public event EventHandler SelectionChanged;

    public static readonly DependencyProperty EnumTypeProperty = DependencyProperty.Register(
        nameof(EnumType),
        typeof(Type),
        typeof(ComboSelectorControl), new PropertyMetadata(OnEnumTypePropertyChanged));


    /// <summary>
    /// Descriptions in this list stay visible but are marked disabled.
    /// </summary>
    public static readonly DependencyProperty ReadOnlyListProperty = DependencyProperty.Register(
        nameof(ReadOnlyList),
        typeof(List<string>),
        typeof(ComboSelectorControl), new PropertyMetadata(OnUpdateControl));

    public static readonly DependencyProperty HidingListProperty = DependencyProperty.Register(
        nameof(HidingList),
        typeof(List<string>),
        typeof(ComboSelectorControl), new PropertyMetadata(OnUpdateControl));

    /// <summary>
    /// Holds description indices in display order; it is ignored when its count differs from the
    /// number of descriptions.
    /// </summary>
    public static readonly DependencyProperty EnumOrderingListProperty = DependencyProperty.Register(
        nameof(EnumOrderingList),
        typeof(List<int>),
        typeof(ComboSelectorControl), new PropertyMetadata(OnUpdateControl));

    public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register(
        nameof(IsEnabled),
        typeof(bool),
        typeof(ComboSelectorControl), new PropertyMetadata(OnUpdateControl));

    public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(
        nameof(SelectedValue),
        typeof(string),
        typeof(ComboSelectorControl), new PropertyMetadata(OnSelectedValuePropertyChanged));

    public static readonly DependencyProperty DefaultSelectedValueProperty = DependencyProperty.Register(
        nameof(DefaultSelectedValue),
        typeof(string),
        typeof(ComboSelectorControl));


    public System.Windows.Controls.Orientation Orientation { get; set; }

    public List<string> ReadOnlyList
    {
        // An unset list reads as a new empty list, so the filters in UpdateControl need no null
        // checks.
        get => GetValue(ReadOnlyListProperty) as List<string> ?? new List<string>();
        set => SetValue(ReadOnlyListProperty, value);
    }

    public List<string> HidingList
    {
        get => GetValue(HidingListProperty) as List<string> ?? new List<string>();
        set => SetValue(HidingListProperty, value);
    }

    public List<int> EnumOrderingList
    {
        get => (List<int>)GetValue(EnumOrderingListProperty);
        set => SetValue(EnumOrderingListProperty, value);
    }

    public bool IsEnabled
    {
        get => (bool)GetValue(IsEnabledProperty);
        set => SetValue(IsEnabledProperty, value);
    }

    public string SelectedValue
    {
        get => (string)GetValue(SelectedValueProperty);
        set => SetValue(SelectedValueProperty, value);
    }

    public string DefaultSelectedValue
    {
        get => (string)GetValue(DefaultSelectedValueProperty);
        set => SetValue(DefaultSelectedValueProperty, value);
    }

    public Type EnumType
    {
        get => (Type)GetValue(EnumTypeProperty);
        set => SetValue(EnumTypeProperty, value);
    }

    public ComboSelectorControl()
    {
        this.InitializeComponent();

        this.Orientation = System.Windows.Controls.Orientation.Vertical;
    }


    private static void OnEnumTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ComboSelectorControl selector = d as ComboSelectorControl;
        Type enumType = e.NewValue as Type;

        if (null == enumType)
        {
            // A null EnumType, including clearing the property, throws from inside the property
            // change.
            throw new InvalidOperationException("The EnumType must be specified.");
        }

        // A nullable enum type is reduced to its underlying enum so that descriptions come from
        // the enum itself.
        Type actualEnumType = Nullable.GetUnderlyingType(enumType) ?? enumType;

        var descriptions = EnumHelpers.GetDescriptions(actualEnumType);
        var toolTips = EnumHelpers.GetToolTips(actualEnumType);
        selector.EnumDescriptions = descriptions.Cast<string>().ToList();
        selector.EnumToolTips = toolTips.Cast<string>().ToList();

        selector.UpdateControl();

        // SelectionChanged fires after the rebuild even though SelectedValue itself did not
        // change.
        selector.SelectionChanged?.Invoke(selector, new EventArgs());
    }

    private static void OnUpdateControl(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ComboSelectorControl selector = d as ComboSelectorControl;
        selector.UpdateControl();
    }

    private static void OnSelectedValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ComboSelectorControl selector = d as ComboSelectorControl;

        // Before EnumType is set there is nothing to match against, so no event is raised either.
        if (selector.EnumDescriptions == null)
            return;

        selector.UpdateControl();
        selector.SelectionChanged?.Invoke(selector, new EventArgs());
    }

    private void Updated(object sender, RoutedEventArgs e)
    {
        var comboBox = ComboBox;
        var val = comboBox.SelectedValue as string;
        // A null or empty combo selection leaves SelectedValue as it was.
        if (string.IsNullOrEmpty(val))
            return;

        this.SelectedValue = val;
    }

    private void UpdateControl()
    {
        string defaultSelectedValue = DefaultSelectedValue;

        if (EnumDescriptions == null)
            return;

        var enumOrderingList = EnumOrderingList?.DeepClone();
        // Descriptions A, B, C with ordering 2, 0, 1 give C, A, B, while an ordering with two
        // entries is replaced by 0, 1, 2; each entry must be below the description count, or the
        // lookup below throws.
        if (enumOrderingList == null || enumOrderingList != null && enumOrderingList.Count != EnumDescriptions.Count)
        {
            enumOrderingList = EnumDescriptions.Select((x, i) => i).ToList();
        }

        // Selection and read-only state are matched by exact description text.
        var selectableEnumValues = EnumDescriptions.Select((desc, i) => new SelectableEnumValue
        {
            ToolTip = EnumToolTips[i],
            Description = desc,
            IsSelected = desc == this.SelectedValue,
            IsDisabled = ReadOnlyList.Any(y => y == desc)
        }).ToList();

        List<SelectableEnumValue> ordered = new List<SelectableEnumValue>();
        foreach (int i in enumOrderingList)
        {
            ordered.Add(selectableEnumValues[i]);
        }

        // Hidden entries are removed by description after ordering, so indices in the ordering
        // list refer to positions in the full description list.
        ordered = ordered.Where(x => HidingList.TrueForAll(y => y != x.Description)).ToList();
        // The first match wins; a duplicated ordering index makes the same item appear twice.
        var selectedEnum = ordered.FirstOrDefault(x => x.IsSelected);

        // When SelectedValue matches no visible entry, the default text is appended as an extra
        // item and selected, so hidden or unknown values fall back to it.
        if (selectedEnum == null && !string.IsNullOrEmpty(defaultSelectedValue))
        {
            selectedEnum = new SelectableEnumValue() { Description = defaultSelectedValue, ToolTip = defaultSelectedValue };
            ordered.Add(selectedEnum);
        }

        ComboBox.SelectedValuePath = "Description";
        ComboBox.ItemsSource = ordered;
        // This is null when neither SelectedValue nor the default matches, which leaves the combo
        // box without a selection.
        ComboBox.SelectedValue = selectedEnum?.Description;
        ComboBox.ToolTip = selectedEnum?.ToolTip;
        ComboBox.SelectionChanged += this.Updated;
    }
}
