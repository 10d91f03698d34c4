// Stand-in for CommunityToolkit.Maui: the snackbar (shown as state the host displays), the
// Expander and the TouchBehavior, with the toolkit's XAML namespace.
//
// Hook: DisplaySnackbar sets Snackbar.Current (Text, ActionButtonText); Snackbar.Current.TapAction()
// runs its action and clears it, as a tap on its button does; it also clears after its duration.
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui.Core
{
    public class SnackbarOptions
    {
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public Color ActionButtonTextColor { get; set; }
        public CornerRadius CornerRadius { get; set; }
        public Microsoft.Maui.Font Font { get; set; }
        public Microsoft.Maui.Font ActionButtonFont { get; set; }
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Snackbar
    {
        public static Snackbar Current { get; private set; }

        public string Text { get; init; }
        public string ActionButtonText { get; init; }
        public SnackbarOptions VisualOptions { get; init; }
        internal Action Action { get; init; }

        public Task TapAction()
        {
            Dismiss();
            Action?.Invoke();
            return Task.CompletedTask;
        }

        internal void Show(TimeSpan duration, CancellationToken token)
        {
            Current = this;
            Task.Delay(duration, token).ContinueWith(_ => Dismiss());
        }

        private void Dismiss()
        {
            if (Current == this)
                Current = null;
        }
    }

    public static class SnackbarVisualElementExtension
    {
        public static Task DisplaySnackbar(this VisualElement visualElement, string message, Action action = null, string actionButtonText = "OK", TimeSpan? duration = null, SnackbarOptions visualOptions = null, CancellationToken token = default)
        {
            new Snackbar { Text = message, Action = action, ActionButtonText = actionButtonText, VisualOptions = visualOptions }
                .Show(duration ?? TimeSpan.FromSeconds(3), token);
            return Task.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui.Views
{
    // The header always shows; tapping it expands or collapses the content below it.
    [ContentProperty(nameof(Content))]
    public class Expander : VerticalStackLayout
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), propertyChanged: (b, o, n) => ((Expander)b).Arrange());
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), propertyChanged: (b, o, n) => ((Expander)b).Arrange());
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Expander)b).Arrange());

        private readonly TapGestureRecognizer headerTap = new TapGestureRecognizer();

        public Expander()
        {
            headerTap.Tapped += (s, e) => IsExpanded = !IsExpanded;
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>
        /// The header always stays above the content, whereas the toolkit's Expander has a
        /// Direction property that can put the content above the header.
        /// </summary>
        private void Arrange()
        {
            Children.Clear();
            if (Header != null)
            {
                if (!Header.GestureRecognizers.Contains(headerTap))
                    Header.GestureRecognizers.Add(headerTap);
                Children.Add(Header);
            }
            if (Content != null && IsExpanded)
                Children.Add(Content);
        }
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    // With no properties set, as the app uses it, a touch gives no visual change.
    public class TouchBehavior : Behavior<VisualElement>
    {
    }
}
