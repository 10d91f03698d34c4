/*
 * Builds a tappable button with an optional image and word-wrapped text from MAUI layout controls,
 * and raises a click event that carries an arbitrary value. Each visual setting lives in a private
 * backing field. Values set through XAML or bindings reach those fields through the bindable
 * properties' change callbacks, which then call RenderButton to rebuild the whole control tree
 * from the fields. The constructor renders once with the field defaults, so a button is visible
 * before any binding arrives. A tap on the outer layout passes through MainButtonTapped to
 * OnClicked, which puts ButtonValue into event args for subscribers.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DralaNor.Classes.UI;

public partial class LargeMultiLineButtonComponent : ContentView
{
    // Controls that make up the button; exposed as fields so the code
    // can update UI properties at runtime.
    protected Grid ContentGrid;
    /// <summary>
    /// RenderButton replaces each of these references with a new control on every call. A reference
    /// kept from before a property change therefore points at a control that is no longer
    /// displayed.
    /// </summary>
    protected ContentView ContentContainer;
    protected Label TextContainer;
    protected AbsoluteLayout MainContainer;
    protected Image ButtonImage;

    // Backing fields for properties with defaults.
    private int _buttonWidth;
    /// <summary>
    /// Starting with an empty string means the label shows nothing until text arrives.
    /// </summary>
    private string _buttonText = "";
    /// <summary>
    /// The height also sizes the image. With the default 55, the image gets 55 / 2 = 27, because
    /// the division is between integers.
    /// </summary>
    private int _buttonHeight = 55;
    /// <summary>
    /// A value of zero here and in _buttonBorderWidth gives square corners and no visible stroke.
    /// </summary>
    private int _cornerRadius;
    private double _buttonFontSize = 12;
    private int _buttonBorderWidth;
    private object _buttonValue;

    private Color _buttonBorderColor = Colors.Transparent;
    private Color _textColor = Colors.Black;
    private Color _backgroundColor = Colors.LightGray;
    /// <summary>
    /// As an enum default, this starts at FontAttributes.None, which is plain text.
    /// </summary>
    private FontAttributes _fontAttributes;
    /// <summary>
    /// An empty name hides the image, because RenderButton sets the image's IsVisible from
    /// string.IsNullOrEmpty.
    /// </summary>
    private string _imageName = "";

    /// <summary>
    /// The bindable OnButtonClickedProperty can assign this field directly, which replaces any
    /// handlers that were attached earlier with +=.
    /// </summary>
    public event EventHandler<LargeMultiLineButtonEventArgs> OnButtonClicked;

    public LargeMultiLineButtonComponent()
    {
        // When the component is constructed, render the button visuals so any
        // bound properties are immediately reflected in the UI.
        RenderButton();
    }

    /// <summary>
    /// These plain CLR setters only store the value and do not call RenderButton. Setting a
    /// property in code after construction changes nothing on screen until some bindable property
    /// change triggers a re-render.
    /// </summary>
    public string ImageName
    {
        get => _imageName;
        set => _imageName = value;
    }

    public string ButtonText
    {
        get => _buttonText;
        set => _buttonText = value;
    }

    public Color ButtonColor
    {
        get => _textColor;
        set => _textColor = value;
    }

    public FontAttributes ButtonFontAttributes
    {
        get => _fontAttributes;
        set => _fontAttributes = value;
    }

    public Color ButtonBackgroundColor
    {
        get => _backgroundColor;
        set => _backgroundColor = value;
    }

    public double ButtonFontSize
    {
        get => _buttonFontSize;
        set => _buttonFontSize = value;
    }

    public int ButtonWidth
    {
        get => _buttonWidth;
        set => _buttonWidth = value;
    }

    public Color ButtonBorderColor
    {
        get => _buttonBorderColor;
        set => _buttonBorderColor = value;
    }

    public int ButtonBorderWidth
    {
        get => _buttonBorderWidth;
        set => _buttonBorderWidth = value;
    }

    public int ButtonHeight
    {
        get => _buttonHeight;
        set => _buttonHeight = value;
    }

    public int ButtonCornerRadius
    {
        get => _cornerRadius;
        set => _cornerRadius = value;
    }

    /// <summary>
    /// No visual uses this value. It is only copied into the click event args.
    /// </summary>
    public object ButtonValue
    {
        get => _buttonValue;
        set => _buttonValue = value;
    }

    // Bindable properties -----------------------------------------------------------
    // These properties are exposed as BindableProperty instances so the
    // component can be used with XAML bindings and styles. Each property
    // registers a changed callback that forwards the new value to the
    // corresponding CLR property; the visual ones then re-render the component.

    public static BindableProperty ImageNameProperty = BindableProperty.Create(
        nameof(ImageName),
        typeof(string),
        typeof(LargeMultiLineButtonComponent),
        null,
        propertyChanged: ImageNameChanged
    );
    /// <summary>
    /// Every visual callback follows the same pattern: cast the bindable to this component, copy
    /// newValue into the CLR property, then rebuild the visuals. The bindable store and the backing
    /// field are kept separately, so the getters return the field and not GetValue.
    /// </summary>
    private static void ImageNameChanged(BindableObject bindable, object oldValue, object newValue)
    {
        LargeMultiLineButtonComponent button = (LargeMultiLineButtonComponent)bindable;
        // A null value is accepted here. RenderButton treats null the same as an empty name and
        // hides the image.
        button.ImageName = (string)newValue;
        button.RenderButton();
    }

    public static BindableProperty ButtonTextProperty = BindableProperty.Create(
        nameof(ButtonText),
        typeof(string),
        typeof(LargeMultiLineButtonComponent),
        null,
        propertyChanged: TextValueChanged
    );
    private static void TextValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        LargeMultiLineButtonComponent button = (LargeMultiLineButtonComponent)bindable;
        button.ButtonText = (string)newValue;
        button.RenderButton();
    }

    public static BindableProperty ButtonColorProperty = BindableProperty.Create(
        nameof(ButtonColor),
        typeof(Color),
        typeof(LargeMultiLineButtonComponent),
        null,
        propertyChanged: TextColorChanged
    );
    private static void TextColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
        LargeMultiLineButtonComponent button = (LargeMultiLineButtonComponent)bindable;
        button.ButtonColor = (Color)newValue;
        button.RenderButton();
    }

    public static BindableProperty ButtonBorderColorProperty = BindableProperty.Create(
        nameof(ButtonBorderColor),
        typeof(Color),
        typeof(LargeMultiLineButtonComponent),
        null,
        propertyChanged: ButtonBorderColorChanged
    );
    private static void ButtonBorderColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
        LargeMultiLineButtonComponent button = (LargeMultiLineButtonComponent)bindable;
        button.ButtonBorderColor = (Color)newValue;
        button.RenderButton();
    }

    public static BindableProperty ButtonFontAttributesProperty = BindableProperty.Create(
        nameof(ButtonFontAttributes),
        typeof(FontAttributes),
        typeof(LargeMultiLineButtonComponent),
        null,
        propertyChanged: ButtonFontAttributesChanged
    );
    private static void ButtonFontAttributesChanged(BindableObject bindable, object oldValue, object newValue)
    {
        LargeMultiLineButtonComponent button = (LargeMultiLineButtonComponent)bindable;
        button.ButtonFontAttributes = (FontAttributes)newValue;
        button.RenderButton();
    }

    public static BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create(
        nameof(ButtonBackgroundColor),
        typeof(Color),
        typeof(LargeMultiLineButtonComponent),
        null,
        propertyChanged: ButtonBackgroundColorChanged
    );
    private static void ButtonBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
        LargeMultiLineButtonComponent button = (LargeMultiLineButtonComponent)bindable;
        button.ButtonBackgroundColor = (Color)newValue;
        button.RenderButton();
    }

    public static BindableProperty ButtonFontSizeProperty = BindableProperty.Create(
        nameof(ButtonFontSize),
        typeof(double),
        typeof(LargeMultiLineButtonComponent),
        null,
        propertyChanged: ButtonFontSizeValueChanged
    );
    private static void ButtonFontSizeValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        LargeMultiLineButtonComponent button = (LargeMultiLineButtonComponent)bindable;
        button.ButtonFontSize = (double)newValue;
        button.RenderButton();
    }

    public static BindableProperty ButtonWidthProperty = BindableProperty.Create(
        nameof(ButtonWidth),
        typeof(int),
        typeof(LargeMultiLineButtonComponent),
        null,
        propertyChanged: ButtonWidthValueChanged
    );
    private static void ButtonWidthValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        LargeMultiLineButtonComponent button = (LargeMultiLineButtonComponent)bindable;
        // The int cast unboxes newValue. A value of zero or less later means that no width request
        // is made.
        button.ButtonWidth = (int)newValue;
        button.RenderButton();
    }

    public static BindableProperty CornerRadiusProperty = BindableProperty.Create(
        nameof(ButtonCornerRadius),
        typeof(int),
        typeof(LargeMultiLineButtonComponent),
        null,
        propertyChanged: CornerRadiusValueChanged
    );
    private static void CornerRadiusValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        LargeMultiLineButtonComponent button = (LargeMultiLineButtonComponent)bindable;
        button.ButtonCornerRadius = (int)newValue;
        button.RenderButton();
    }

    public static BindableProperty ButtonHeightProperty = BindableProperty.Create(
        nameof(ButtonHeight),
        typeof(int),
        typeof(LargeMultiLineButtonComponent),
        null,
        propertyChanged: ButtonHeightValueChanged
    );
    private static void ButtonHeightValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        LargeMultiLineButtonComponent button = (LargeMultiLineButtonComponent)bindable;
        button.ButtonHeight = (int)newValue;
        button.RenderButton();
    }

    public static BindableProperty ButtonValueProperty = BindableProperty.Create(
        nameof(ButtonValue),
        typeof(object),
        typeof(LargeMultiLineButtonComponent),
        null,
        propertyChanged: ButtonValueChanged
    );
    /// <summary>
    /// ButtonValue does not affect the visuals, so, unlike the other callbacks, this one does not
    /// call RenderButton.
    /// </summary>
    private static void ButtonValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        LargeMultiLineButtonComponent button = (LargeMultiLineButtonComponent)bindable;
        button.ButtonValue = newValue;
    }

    public static BindableProperty OnButtonClickedProperty = BindableProperty.Create(
        nameof(OnButtonClicked),
        typeof(EventHandler<LargeMultiLineButtonEventArgs>),
        typeof(LargeMultiLineButtonComponent),
        null,
        propertyChanged: OnButtonClickedValueChanged
    );
    private static void OnButtonClickedValueChanged(BindableObject bindable, object oldValue, object newValue)
    {
        LargeMultiLineButtonComponent button = (LargeMultiLineButtonComponent)bindable;
        // This is a plain assignment, so a handler supplied through the bindable property
        // overwrites the whole invocation list instead of adding to it.
        button.OnButtonClicked = (EventHandler<LargeMultiLineButtonEventArgs>)newValue;
    }

    public void OnClicked()
    {
        // Make sure there's an event handler attached before invoking; callers
        // that subscribe to OnButtonClicked will receive the component instance
        // as the sender along with an args object containing the button's
        // current value.
        if (OnButtonClicked != null)
        {
            LargeMultiLineButtonEventArgs args = new LargeMultiLineButtonEventArgs();
            // Subscribers receive whatever ButtonValue holds at the moment of the tap, including
            // null if it was never set.
            args.value = ButtonValue;
            OnButtonClicked(this, args);
        }
    }

    /// <summary>
    /// Rebuilds the visuals from the current values: a rounded, bordered box holding the image
    /// (only when ImageName is set) beside the multi-line text; a tap anywhere raises
    /// OnButtonClicked.
    /// </summary>
    private void RenderButton()
    {
        // The image is half the button height and vertically centred. For example, with
        // ButtonHeight 80 it requests a height of 40.
        ButtonImage = new Image { Source = _imageName, IsVisible = !string.IsNullOrEmpty(_imageName), HeightRequest = _buttonHeight / 2, VerticalOptions = LayoutOptions.Center };
        TextContainer = new Label { Text = _buttonText, TextColor = _textColor, FontSize = _buttonFontSize, FontAttributes = _fontAttributes, LineBreakMode = LineBreakMode.WordWrap, VerticalTextAlignment = TextAlignment.Center };
        // The horizontal padding of 10 on each side and the column gap of 10 separate the image
        // from the text and from the border.
        ContentGrid = new Grid { ColumnSpacing = 10, Padding = new Thickness(10, 0) };
        ContentGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        // The Auto column takes the image's width. The Star column gets the rest of the width,
        // which bounds the label so that WordWrap can break it into several lines.
        ContentGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        ContentGrid.Add(ButtonImage, 0);
        ContentGrid.Add(TextContainer, 1);
        ContentContainer = new ContentView { Content = ContentGrid };

        // The Border draws the background, the stroke and the rounded shape around the image and
        // text, using the current field values.
        var frame = new Border
        {
            Content = ContentContainer,
            BackgroundColor = _backgroundColor,
            Stroke = _buttonBorderColor,
            StrokeThickness = _buttonBorderWidth,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = _cornerRadius }
        };
        MainContainer = new AbsoluteLayout { HeightRequest = _buttonHeight };
        // If the width is zero or negative, WidthRequest is left unset and the parent layout
        // decides the width. Only a positive value fixes it.
        if (_buttonWidth > 0)
            MainContainer.WidthRequest = _buttonWidth;
        // With every flag set to proportional, the bounds (0, 0, 1, 1) make the Border start at
        // the top-left corner and span 100% of MainContainer in both directions. The Border
        // therefore always matches the container's requested height.
        AbsoluteLayout.SetLayoutFlags(frame, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.All);
        AbsoluteLayout.SetLayoutBounds(frame, new Rect(0, 0, 1, 1));
        MainContainer.Children.Add(frame);

        // Each render attaches a new recognizer to the newly built container. The previous
        // container and its recognizer are dropped together, so a tap raises the click once and
        // not once per render.
        var tap = new TapGestureRecognizer();
        tap.Tapped += MainButtonTapped;
        MainContainer.GestureRecognizers.Add(tap);
        // Assigning Content swaps the whole visible tree for the one just built.
        Content = MainContainer;
    }

    // Event handler that forwards to OnClicked.
    private void MainButtonTapped(object sender, EventArgs e)
    {
        // The gesture's sender and args are not passed on. OnClicked supplies this component as
        // the sender.
        OnClicked();
    }
}

// Simple EventArgs wrapper that carries a value from a multi-line button.
public class MultiLineButtonEventArgs : EventArgs
{
    /// <summary>
    /// The value is typed as object, so receivers must cast it to whatever type was stored.
    /// </summary>
    public object value { get; set; }
}
