/*
 * Builds a tappable button whose text wraps across lines, with an optional image to its left, and
 * reports each tap along with a caller-supplied value. Values arrive through bindable properties,
 * usually from XAML or bindings. Each property's change callback stores the value in a private
 * field through the matching plain property. All callbacks except those for the value and the
 * click handler then call RenderButton, which throws away the whole visual tree and rebuilds it
 * from those fields. A tap on the rebuilt box runs MainButtonTapped and then OnClicked, which
 * raises OnButtonClicked with ButtonValue.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui;

namespace DralaNor.Classes.UI;

public partial class MultiLineButtonComponent : ContentView
{
    /*  PROPERTIES  */
    private string _buttonText = "";
    /// <summary>
    /// Starting height for the first render. RenderButton gives this full height to the box and the
    /// outer layout, and half of it to the image.
    /// </summary>
    private int _buttonHeight = 55;
    private double _buttonFontSize = 12;
    private Color _buttonBorderColor = Colors.Transparent;
    private Color _textColor = Colors.Black;
    private Color _backgroundColor = Colors.LightGray;
    private string _imageName = "";
    /// <summary>
    /// Zero, the default, means no width request is made, so the parent decides the area's width.
    /// </summary>
    private int _areaWidth;
    /// <summary>
    /// Zero means the box gets no width request and sizes itself from its content.
    /// </summary>
    private int _buttonWidth;
    private int _cornerRadius;
    private int _buttonBorderWidth;
    /// <summary>
    /// Passed back unchanged in the click event args, and read only at tap time.
    /// </summary>
    private object _buttonValue;
    private FontAttributes _fontAttributes;
    

    /// <summary>
    /// Event "OnButtonClicked" functionality
    /// </summary>
    public event EventHandler<MultiLineButtonEventArgs> OnButtonClicked;


    /// <summary>
    /// Replaced by a new instance on every render and then set as Content. A reference kept from an
    /// earlier render points at a layout that is no longer shown.
    /// </summary>
    protected AbsoluteLayout MainContainer;


    /// <summary>
    /// Like MainContainer, this is recreated on every render.
    /// </summary>
    protected Image ButtonImage;


    #region Properties
    /// <summary>
    /// This is mapped with the bindable properties in order for it to have the value
    /// pushed through the control.
    /// </summary>
    public string ImageName
    {
        get => _imageName;
        set => _imageName = value;
    }

    /// <summary>
    /// These plain properties only read and write the fields. Setting one from code neither changes
    /// the bindable value nor re-renders. To update the view from code, go through SetValue with
    /// the matching bindable property so its callback runs.
    /// </summary>
    public string ButtonText { get => _buttonText; set => _buttonText = value; }
    public Color ButtonColor { get => _textColor; set => _textColor = value; }
    public FontAttributes ButtonFontAttributes { get => _fontAttributes; set => _fontAttributes = value; }
    public Color ButtonBackgroundColor { get => _backgroundColor; set => _backgroundColor = value; }
    public double ButtonFontSize { get => _buttonFontSize; set => _buttonFontSize = value; }
    public int ButtonWidth { get => _buttonWidth; set => _buttonWidth = value; }
    public int AreaWidth { get => _areaWidth; set => _areaWidth = value; }
    public Color ButtonBorderColor { get => _buttonBorderColor; set => _buttonBorderColor = value; }
    public int ButtonBorderWidth { get => _buttonBorderWidth; set => _buttonBorderWidth = value; }
    public int ButtonHeight { get => _buttonHeight; set => _buttonHeight = value; }
    public int ButtonCornerRadius { get => _cornerRadius; set => _cornerRadius = value; }
    public object ButtonValue { get => _buttonValue; set => _buttonValue = value; }
    #endregion

    #region BindableProperties
    /// <summary>
    /// Every bindable property below defaults to null and is two-way. Its callback is what copies a
    /// bound value into the field that RenderButton reads.
    /// </summary>
    public static BindableProperty ImageNameProperty = BindableProperty.Create("ImageName",
        typeof(string),
        typeof(MultiLineButtonComponent), null, BindingMode.TwoWay, propertyChanged: ImageNameChanged);

    public static BindableProperty ButtonTextProperty = BindableProperty.Create("ButtonText", 
        typeof(string), 
        typeof(MultiLineButtonComponent), null, BindingMode.TwoWay, propertyChanged: TextValueChanged);
    
    public static BindableProperty ButtonColorProperty = BindableProperty.Create("ButtonColor",
        typeof(Color),
        typeof(MultiLineButtonComponent), null, BindingMode.TwoWay, propertyChanged: TextColorChanged);
    
    public static BindableProperty ButtonBorderColorProperty = BindableProperty.Create("ButtonBorderColor",
        typeof(Color),
        typeof(MultiLineButtonComponent), null, BindingMode.TwoWay, propertyChanged: ButtonBorderColorChanged);
    
    public static BindableProperty ButtonFontAttributesProperty = BindableProperty.Create("ButtonFontAttributes", 
        typeof(FontAttributes), 
        typeof(MultiLineButtonComponent), null, BindingMode.TwoWay, propertyChanged: ButtonFontAttributesChanged);
    
    public static BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create("ButtonBackgroundColor", 
        typeof(Color), 
        typeof(MultiLineButtonComponent), null, BindingMode.TwoWay, propertyChanged: ButtonBackgroundColorChanged);

    public static BindableProperty ButtonFontSizeProperty = BindableProperty.Create("ButtonFontSize", 
        typeof(double), 
        typeof(MultiLineButtonComponent), null, BindingMode.TwoWay, propertyChanged: ButtonFontSizeValueChanged);
    
    public static BindableProperty ButtonWidthProperty = BindableProperty.Create("ButtonWidth", 
        typeof(int), 
        typeof(MultiLineButtonComponent), null, BindingMode.TwoWay, propertyChanged: ButtonWidthValueChanged);
    
    public static BindableProperty AreaWidthProperty = BindableProperty.Create("AreaWidth", 
        typeof(int), 
        typeof(MultiLineButtonComponent), null, BindingMode.TwoWay, propertyChanged: AreaWidthValueChanged);
    
    /// <summary>
    /// This is registered under the name ButtonCornerRadius, matching the plain property and not
    /// the field, so XAML must use that name.
    /// </summary>
    public static BindableProperty CornerRadiusProperty = BindableProperty.Create("ButtonCornerRadius", 
        typeof(int), 
        typeof(MultiLineButtonComponent), null, BindingMode.TwoWay, propertyChanged: CornerRadiusValueChanged);
    
    public static BindableProperty ButtonHeightProperty = BindableProperty.Create("ButtonHeight", 
        typeof(int), 
        typeof(MultiLineButtonComponent), null, BindingMode.TwoWay, propertyChanged: ButtonHeightValueChanged);

    public static BindableProperty ButtonValueProperty = BindableProperty.Create("ButtonValue", 
        typeof(object), 
        typeof(MultiLineButtonComponent), null, BindingMode.TwoWay, propertyChanged: ButtonValueChanged);
    
    /// <summary>
    /// Lets the click handler be supplied through a binding. Its callback assigns the delegate to
    /// the event, which replaces any handlers that were added with += earlier.
    /// </summary>
    public static BindableProperty OnButtonClickedProperty = BindableProperty.Create("OnButtonClicked", 
        typeof(EventHandler<MultiLineButtonEventArgs>), 
        typeof(MultiLineButtonComponent), null, BindingMode.TwoWay, propertyChanged: OnButtonClickedValueChanged);

    #endregion

    #region BindablePropertyMethods
    /// <summary>
    /// Every callback here follows the same steps: cast the bindable back to this control, store
    /// the new value, then rebuild. Setting several properties in a row therefore causes one full
    /// rebuild per property.
    /// </summary>
    private static void ImageNameChanged(BindableObject bindable, object oldValue, object newValue) {
        ((MultiLineButtonComponent)bindable).ImageName = (string)newValue;
        ((MultiLineButtonComponent)bindable).RenderButton();
    }

    private static void TextValueChanged(BindableObject bindable, object oldValue, object newValue) {
        ((MultiLineButtonComponent)bindable).ButtonText = (string)newValue;
        ((MultiLineButtonComponent)bindable).RenderButton();
    }

    private static void TextColorChanged(BindableObject bindable, object oldValue, object newValue) {
        ((MultiLineButtonComponent)bindable).ButtonColor = (Color)newValue;
        ((MultiLineButtonComponent)bindable).RenderButton();
    }
    private static void ButtonBorderColorChanged(BindableObject bindable, object oldValue, object newValue) {
        ((MultiLineButtonComponent)bindable).ButtonBorderColor = (Color)newValue;
        ((MultiLineButtonComponent)bindable).RenderButton();
    }

    private static void ButtonFontAttributesChanged(BindableObject bindable, object oldValue, object newValue) {
        ((MultiLineButtonComponent)bindable).ButtonFontAttributes = (FontAttributes)newValue;
        ((MultiLineButtonComponent)bindable).RenderButton();
    }

    private static void ButtonBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue) {
        ((MultiLineButtonComponent)bindable).ButtonBackgroundColor = (Color)newValue;
        ((MultiLineButtonComponent)bindable).RenderButton();
    }

    private static void ButtonFontSizeValueChanged(BindableObject bindable, object oldValue, object newValue) {
        ((MultiLineButtonComponent)bindable).ButtonFontSize = (double)newValue;
        ((MultiLineButtonComponent)bindable).RenderButton();
    }

    private static void ButtonWidthValueChanged(BindableObject bindable, object oldValue, object newValue) {
        ((MultiLineButtonComponent)bindable).ButtonWidth = (int)newValue;
        ((MultiLineButtonComponent)bindable).RenderButton();
    }

    private static void AreaWidthValueChanged(BindableObject bindable, object oldValue, object newValue) {
        ((MultiLineButtonComponent)bindable).AreaWidth = (int)newValue;
        ((MultiLineButtonComponent)bindable).RenderButton();
    }
    
    private static void CornerRadiusValueChanged(BindableObject bindable, object oldValue, object newValue) {
        ((MultiLineButtonComponent)bindable).ButtonCornerRadius = (int)newValue;
        ((MultiLineButtonComponent)bindable).RenderButton();
    }

    private static void ButtonHeightValueChanged(BindableObject bindable, object oldValue, object newValue) {
        ((MultiLineButtonComponent)bindable).ButtonHeight = (int)newValue;
        ((MultiLineButtonComponent)bindable).RenderButton();
    }

    /// <summary>
    /// Only stores the value and does not rebuild. OnClicked reads it at the next tap, so nothing
    /// shown depends on it.
    /// </summary>
    private static void ButtonValueChanged(BindableObject bindable, object oldValue, object newValue) {
        ((MultiLineButtonComponent)bindable).ButtonValue = newValue;
    }
    
    /// <summary>
    /// No rebuild is needed here either, because OnClicked looks up the event only when a tap
    /// happens.
    /// </summary>
    private static void OnButtonClickedValueChanged(BindableObject bindable, object oldValue, object newValue) {
        ((MultiLineButtonComponent)bindable).OnButtonClicked = (EventHandler<MultiLineButtonEventArgs>)newValue;
    }
    #endregion

    public MultiLineButtonComponent()
    {
        // Renders once from the field defaults, so the control has content before any binding sets
        // a value.
        this.RenderButton();
    }

    /// <summary>
    /// Public, so code can trigger a click without a tap. Nothing happens when no handler is
    /// attached.
    /// </summary>
    public void OnClicked()
    {
        if(OnButtonClicked != null) {
            MultiLineButtonEventArgs args = new MultiLineButtonEventArgs();
            // The args carry whatever ButtonValue holds at the moment of the tap, and that may be
            // null.
            args.value = ButtonValue;
            OnButtonClicked(this, args);
        }

    }

    /// <summary>
    /// Rebuilds the visuals from the current values: inside an area AreaWidth wide, a rounded,
    /// bordered box ButtonWidth wide holding the image (only when ImageName is set) beside the
    /// multi-line text; a tap on the box raises OnButtonClicked.
    /// </summary>
    private void RenderButton()
    {
        // The height uses integer division, so the default height of 55 gives an image height
        // request of 27. With an empty ImageName the image is hidden but stays in the grid.
        ButtonImage = new Image { Source = _imageName, IsVisible = !string.IsNullOrEmpty(_imageName), HeightRequest = _buttonHeight / 2, VerticalOptions = LayoutOptions.Center };
        var text = new Label { Text = _buttonText, TextColor = _textColor, FontSize = _buttonFontSize, FontAttributes = _fontAttributes, LineBreakMode = LineBreakMode.WordWrap, VerticalTextAlignment = TextAlignment.Center };
        // Adds 10 units of padding at the left and right edges and 10 units between the image and
        // the text.
        var grid = new Grid { ColumnSpacing = 10, Padding = new Thickness(10, 0) };
        // The Auto column takes the image's width. The Star column gives the text the rest, which
        // bounds its width so WordWrap can break it into lines.
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
        grid.Add(ButtonImage, 0);
        grid.Add(text, 1);

        // The box holds the background, border and rounded corners and is centred horizontally.
        // Its height is always the button height, so text that wraps to more lines than fit is not
        // given extra height.
        var frame = new Border
        {
            Content = grid,
            BackgroundColor = _backgroundColor,
            Stroke = _buttonBorderColor,
            StrokeThickness = _buttonBorderWidth,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = _cornerRadius },
            HeightRequest = _buttonHeight,
            HorizontalOptions = LayoutOptions.Center
        };
        // Only a positive width is applied. For example, ButtonWidth 200 fixes the box at 200,
        // while 0 lets the grid's content decide.
        if (_buttonWidth > 0)
            frame.WidthRequest = _buttonWidth;
        // A new recognizer goes on the new box. The previous box leaves the screen along with the
        // previous container, so only this handler receives taps.
        var tap = new TapGestureRecognizer();
        tap.Tapped += MainButtonTapped;
        frame.GestureRecognizers.Add(tap);

        // The container's height matches the box, and its width follows AreaWidth only when that
        // is positive.
        MainContainer = new AbsoluteLayout { HeightRequest = _buttonHeight };
        if (_areaWidth > 0)
            MainContainer.WidthRequest = _areaWidth;
        // With PositionProportional, X 0.5 places the box at (container width - box width) * 0.5.
        // For example, a 300-wide area with a 200-wide box puts it at 50, which centres it. Y 0
        // keeps the box at the top, and AutoSize lets the box measure its own size.
        AbsoluteLayout.SetLayoutFlags(frame, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
        AbsoluteLayout.SetLayoutBounds(frame, new Rect(0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
        MainContainer.Children.Add(frame);
        // Assigning Content swaps the displayed tree in a single step, after the new one is fully
        // built.
        Content = MainContainer;
    }

    /// <summary>
    /// Adapts the gesture's event signature to OnClicked, so a tap and a call from code take the
    /// same path.
    /// </summary>
    private void MainButtonTapped(object sender, EventArgs e)
    {
        this.OnClicked();
    }

}
