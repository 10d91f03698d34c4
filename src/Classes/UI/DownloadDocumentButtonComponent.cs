/*
 * Builds a tappable button in code: an optional icon beside wrapping text, inside a rounded,
 * bordered box centered in a wider area. Each bindable property has a change callback that copies
 * the new value into a backing field and, for visual values, calls RenderButton, which rebuilds
 * the whole view tree from those fields. The CLR properties read and write only the fields, so
 * setting one directly stores the value without redrawing. A tap calls OnClicked, which hands
 * ButtonValue to the OnButtonClicked handler. The ContentProperty attribute makes content written
 * between the element's XAML tags become ButtonValue.
 */
using System.Runtime.CompilerServices;

namespace DralaNor.Classes.UI
{
    [ContentProperty("ButtonValue")]
    public partial class DownloadDocumentButtonComponent : ContentView
    {
        /// <summary>
        /// These hold the grid, content view and layout built by the latest RenderButton; each
        /// render replaces them with new instances.
        /// </summary>
        protected Grid ContentGrid;
        protected ContentView ContentContainer;
        protected AbsoluteLayout MainContainer;

        /// <summary>
        /// This is the icon from the latest render; it is hidden when ImageName is null or empty.
        /// </summary>
        protected Image ButtonImage;

        #region Properties of the Button

        /// <summary>
        /// No default value is given, so this callback does not run until a value is set, and the
        /// icon stays hidden in the meantime.
        /// </summary>
        public static BindableProperty ImageNameProperty = BindableProperty.Create(nameof(ImageName), typeof(string), typeof(DownloadDocumentButtonComponent), propertyChanged: ImageNameChanged);

        private string _buttonText = "";

        public static BindableProperty ButtonTextProperty = BindableProperty.Create(nameof(ButtonText), typeof(string), typeof(DownloadDocumentButtonComponent), propertyChanged: TextValueChanged);

        private int _buttonHeight = 55;

        public static BindableProperty ButtonColorProperty = BindableProperty.Create(nameof(ButtonColor), typeof(Color), typeof(DownloadDocumentButtonComponent), propertyChanged: TextColorChanged);

        public static BindableProperty ButtonBorderColorProperty = BindableProperty.Create(nameof(ButtonBorderColor), typeof(Color), typeof(DownloadDocumentButtonComponent), propertyChanged: ButtonBorderColorChanged);

        public static BindableProperty ButtonFontAttributesProperty = BindableProperty.Create(nameof(ButtonFontAttributes), typeof(FontAttributes), typeof(DownloadDocumentButtonComponent), propertyChanged: ButtonFontAttributesChanged);

        public static BindableProperty ButtonBackgroundColorProperty = BindableProperty.Create(nameof(ButtonBackgroundColor), typeof(Color), typeof(DownloadDocumentButtonComponent), propertyChanged: ButtonBackgroundColorChanged);

        /// <summary>
        /// These are the values used until a bindable value arrives: 12-point text, a transparent
        /// border, and fixed hex text and background colors.
        /// </summary>
        private double _buttonFontSize = 12;

        private Color _buttonBorderColor = Colors.Transparent;

        private Color _textColor = Microsoft.Maui.Graphics.Color.FromArgb("#2c70b3");

        private Color _backgroundColor = Color.FromArgb("#eaf5fc");

        /// <summary>
        /// Stays at FontAttributes.None, the zero value, until set.
        /// </summary>
        private FontAttributes _fontAttributes;

        private string _imageName = "";

        public static BindableProperty ButtonFontSizeProperty = BindableProperty.Create(nameof(ButtonFontSize), typeof(double), typeof(DownloadDocumentButtonComponent), propertyChanged: ButtonFontSizeValueChanged);

        public static BindableProperty ButtonWidthProperty = BindableProperty.Create(nameof(ButtonWidth), typeof(int), typeof(DownloadDocumentButtonComponent), propertyChanged: ButtonWidthValueChanged);

        public static BindableProperty AreaWidthProperty = BindableProperty.Create(nameof(AreaWidth), typeof(int), typeof(DownloadDocumentButtonComponent), propertyChanged: AreaWidthValueChanged);

        /// <summary>
        /// The constructor starts both widths at the page width less 40. AreaWidth sizes the outer
        /// area and ButtonWidth sizes the box inside it.
        /// </summary>
        private int _areaWidth;
        private int _buttonWidth;

        /// <summary>
        /// Registered under the name ButtonCornerRadius, which matches the CLR property that stores
        /// the value.
        /// </summary>
        public static BindableProperty CornerRadiusProperty = BindableProperty.Create("ButtonCornerRadius", typeof(int), typeof(DownloadDocumentButtonComponent), propertyChanged: CornerRadiusValueChanged);

        public static BindableProperty ButtonHeightProperty = BindableProperty.Create(nameof(ButtonHeight), typeof(int), typeof(DownloadDocumentButtonComponent), propertyChanged: ButtonHeightValueChanged);

        private int _cornerRadius;

        /// <summary>
        /// No bindable property sets this field. It changes only through ButtonBorderWidth and
        /// takes effect at the next RenderButton, so the border starts zero thick.
        /// </summary>
        private int _buttonBorderWidth;

        public static BindableProperty ButtonValueProperty = BindableProperty.Create(nameof(ButtonValue), typeof(object), typeof(DownloadDocumentButtonComponent), propertyChanged: ButtonValueChanged);

        /// <summary>
        /// Typed as an event handler so that a handler can be bound; its callback assigns the event
        /// directly.
        /// </summary>
        public static BindableProperty OnButtonClickedProperty = BindableProperty.Create(nameof(OnButtonClicked), typeof(EventHandler<MultiLineButtonEventArgs>), typeof(DownloadDocumentButtonComponent), propertyChanged: OnButtonClickedValueChanged);

        private object _buttonValue;

        /// <summary>
        /// Raised by OnClicked, with the current ButtonValue in the args.
        /// </summary>
        public event EventHandler<MultiLineButtonEventArgs> OnButtonClicked;

        public string ImageName
        {
            get { return _imageName; }
            set { _imageName = value; }
        }
        public string ButtonText
        {
            get { return _buttonText; }
            set { _buttonText = value; }
        }
        public Color ButtonColor
        {
            get { return _textColor; }
            set { _textColor = value; }
        }
        public FontAttributes ButtonFontAttributes
        {
            get { return _fontAttributes; }
            set { _fontAttributes = value; }
        }

        public Color ButtonBackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }
        public double ButtonFontSize
        {
            get { return _buttonFontSize; }
            set { _buttonFontSize = value; }
        }

        public int ButtonWidth
        {
            get { return _buttonWidth; }
            set { _buttonWidth = value; }
        }

        public int AreaWidth
        {
            get { return _areaWidth; }
            set { _areaWidth = value; }
        }

        public Color ButtonBorderColor
        {
            get { return _buttonBorderColor; }
            set { _buttonBorderColor = value; }
        }

        public int ButtonBorderWidth
        {
            get { return _buttonBorderWidth; }
            set { _buttonBorderWidth = value; }
        }

        public int ButtonHeight
        {
            get { return _buttonHeight; }
            set { _buttonHeight = value; }
        }

        public int ButtonCornerRadius
        {
            get { return _cornerRadius; }
            set { _cornerRadius = value; }
        }
        public object ButtonValue
        {
            get { return _buttonValue; }
            set { _buttonValue = value; }
        }
        /// <summary>
        /// These callbacks run only when a value changes through the bindable system. Each one goes
        /// through the CLR setter and then rebuilds the view, so setting several properties
        /// rebuilds the tree once per property.
        /// </summary>
        private static void ImageNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DownloadDocumentButtonComponent)bindable).ImageName = ((string)newValue);
            ((DownloadDocumentButtonComponent)bindable).RenderButton();
        }

        private static void TextValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DownloadDocumentButtonComponent)bindable).ButtonText = ((string)newValue);
            ((DownloadDocumentButtonComponent)bindable).RenderButton();
        }
        private static void TextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DownloadDocumentButtonComponent)bindable).ButtonColor = ((Color)newValue);
            ((DownloadDocumentButtonComponent)bindable).RenderButton();
        }
        private static void ButtonBorderColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DownloadDocumentButtonComponent)bindable).ButtonBorderColor = ((Color)newValue);
            ((DownloadDocumentButtonComponent)bindable).RenderButton();
        }
        private static void ButtonFontAttributesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DownloadDocumentButtonComponent)bindable).ButtonFontAttributes = ((FontAttributes)newValue);
            ((DownloadDocumentButtonComponent)bindable).RenderButton();
        }
        private static void ButtonBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DownloadDocumentButtonComponent)bindable).ButtonBackgroundColor = ((Color)newValue);
            ((DownloadDocumentButtonComponent)bindable).RenderButton();
        }
        private static void ButtonFontSizeValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DownloadDocumentButtonComponent)bindable).ButtonFontSize = ((double)newValue);
            ((DownloadDocumentButtonComponent)bindable).RenderButton();
        }

        private static void ButtonWidthValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DownloadDocumentButtonComponent)bindable).ButtonWidth = ((int)newValue);
            ((DownloadDocumentButtonComponent)bindable).RenderButton();
        }

        private static void AreaWidthValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DownloadDocumentButtonComponent)bindable).AreaWidth = ((int)newValue);
            ((DownloadDocumentButtonComponent)bindable).RenderButton();
        }

        private static void CornerRadiusValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DownloadDocumentButtonComponent)bindable).ButtonCornerRadius = ((int)newValue);
            ((DownloadDocumentButtonComponent)bindable).RenderButton();
        }

        private static void ButtonHeightValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DownloadDocumentButtonComponent)bindable).ButtonHeight = ((int)newValue);
            ((DownloadDocumentButtonComponent)bindable).RenderButton();
        }

        /// <summary>
        /// The value is not drawn, so there is no rebuild; OnClicked reads it at tap time.
        /// </summary>
        private static void ButtonValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DownloadDocumentButtonComponent)bindable).ButtonValue = newValue;
        }

        /// <summary>
        /// Assigning the event replaces any handlers added with +=, keeping only the bound one.
        /// </summary>
        private static void OnButtonClickedValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DownloadDocumentButtonComponent)bindable).OnButtonClicked = ((EventHandler<MultiLineButtonEventArgs>)newValue);
        }


        #endregion

        public DownloadDocumentButtonComponent()
        {
            // Starts both widths at the page width less 20 on each side; for example, a page 400
            // wide gives 360. Application.Current.MainPage must already be set when the control is
            // created, or this line throws NullReferenceException.
            ButtonWidth = AreaWidth = (int)(Microsoft.Maui.Controls.Application.Current.MainPage.Width - 20 - 20);
            // Draws once with the defaults so the view has content before any property is set.
            RenderButton();
        }

        /// <summary>
        /// Does nothing when no handler is attached; otherwise it passes ButtonValue as args.value.
        /// </summary>
        public void OnClicked()
        {
            if (OnButtonClicked != null)
            {
                MultiLineButtonEventArgs args = new();
                args.value = ButtonValue;
                OnButtonClicked(this, args);
            }
        }

        /// <summary>
        /// Rebuilds the visuals from the current values: inside an area AreaWidth wide, a rounded,
        /// bordered box ButtonWidth wide holding the image (only when ImageName is set) beside the
        /// text; a tap on the box raises OnButtonClicked.
        /// </summary>
        private void RenderButton()
        {
            // The icon height is _buttonHeight / 2 with integer division, so the default 55 gives
            // 27.
            ButtonImage = new Image { Source = _imageName, IsVisible = !string.IsNullOrEmpty(_imageName), HeightRequest = _buttonHeight / 2, VerticalOptions = LayoutOptions.Center };
            // A padding of 10 keeps the icon and text away from the box's left and right edges.
            ContentGrid = new Grid { ColumnSpacing = 10, Padding = new Thickness(10, 0) };
            // An Auto column sized to the icon plus a Star column for the rest, so the text wraps
            // within the remaining width.
            ContentGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            ContentGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            ContentGrid.Add(ButtonImage, 0);
            ContentGrid.Add(new Label { Text = _buttonText, TextColor = _textColor, FontSize = _buttonFontSize, FontAttributes = _fontAttributes, LineBreakMode = LineBreakMode.WordWrap, VerticalTextAlignment = TextAlignment.Center }, 1);
            ContentContainer = new ContentView { Content = ContentGrid };

            var frame = new Border
            {
                Content = ContentContainer,
                BackgroundColor = _backgroundColor,
                Stroke = _buttonBorderColor,
                StrokeThickness = _buttonBorderWidth,
                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle { CornerRadius = _cornerRadius },
                HeightRequest = _buttonHeight,
                WidthRequest = _buttonWidth,
                HorizontalOptions = LayoutOptions.Center
            };
            // The tap handler is attached to the new box on every render; the old box and its
            // handler are dropped along with the old tree.
            var tap = new TapGestureRecognizer();
            tap.Tapped += MainButtonTapped;
            frame.GestureRecognizers.Add(tap);

            // The outer area is AreaWidth wide and as high as the box.
            MainContainer = new AbsoluteLayout { HeightRequest = _buttonHeight, WidthRequest = _areaWidth };
            // With PositionProportional, an x of 0.5 means the horizontal middle, so the box is
            // centered. A y of 0 puts it at the top, and its size comes from the box's own
            // requests.
            AbsoluteLayout.SetLayoutFlags(frame, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(frame, new Rect(0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            MainContainer.Children.Add(frame);
            // Swapping Content is what makes the rebuilt tree visible.
            Content = MainContainer;
        }

        void MainButtonTapped(object sender, EventArgs e)
        {
            OnClicked();
        }
    }

}
