/*
 * Code-behind for a XAML view that exposes entry text, an enabled flag and label text as two-way
 * bindable string properties, each wrapped by a CLR property. Each change callback raises
 * PropertyChanged again under the property's own name, so bindings that target the CLR property
 * are notified.
 */
using Microsoft.Maui.Controls;

namespace DralaNor.Classes.UI;

public partial class BorderlessEntryControl : ContentView
{
	public static BindableProperty EntryTextProperty =
		  BindableProperty.Create(
		    "EntryText"
		  , typeof(string)
		  , typeof(BorderlessEntryControl)
		  , null
		  , BindingMode.TwoWay
		  , null
		  , (bindable, oldValue, newValue) =>
			{
				 (bindable as BorderlessEntryControl).OnPropertyChanged("EntryText");
			}
		);

	public string EntryText
	{
		get
		{
			// The getter returns null when the property is unset or holds a non-string value.
			return GetValue(EntryTextProperty) as string;
		}
		set
		{
			SetValue(EntryTextProperty, value);
		}
	}

	/// <summary>
	/// The enabled flag is typed string, not bool, and defaults to null.
	/// </summary>
	public static BindableProperty EntryEnabledProperty =
		  BindableProperty.Create(
		    "EntryEnabled"
		  , typeof(string)
		  , typeof(BorderlessEntryControl)
		  , null
		  , BindingMode.TwoWay
		  , null
		  , (bindable, oldValue, newValue) =>
			{
				 (bindable as BorderlessEntryControl).OnPropertyChanged("EntryEnabled");
			}
		);

	public string EntryEnabled
	{
		get
		{
			return GetValue(EntryEnabledProperty) as string;
		}
		set
		{
			SetValue(EntryEnabledProperty, value);
		}
	}

	public static readonly BindableProperty LabelTextProperty =
		  BindableProperty.Create(
		    "LabelText"
		  , typeof(string)
		  , typeof(BorderlessEntryControl)
		  , null
		  , BindingMode.TwoWay
		  , null
		  , (bindable, oldValue, newValue) =>
			{
				 (bindable as BorderlessEntryControl).OnPropertyChanged("LabelText");
			}
		);

	public string LabelText
	{
		get
		{
			return GetValue(LabelTextProperty) as string;
		}
		set
		{
			SetValue(LabelTextProperty, value);
		}
	}
	public BorderlessEntryControl()
	{
		InitializeComponent();
	}
}
