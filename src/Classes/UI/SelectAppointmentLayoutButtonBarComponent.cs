/*
 * Provides a two-option toggle on a light blue strip, with a calendar option at index 0 and a list
 * option at index 1. Each SelectAppointmentLayoutButtonComponent wraps an image's source in a
 * transparent button and reports its index through SelectAppointmentLayoutButtonEventArgs when
 * tapped. The bar puts both buttons at the same spot near the right edge and hides the one whose
 * index is selected, so only the other option is visible. A tap stores the new index, swaps
 * visibility, and then forwards the same args to the handler given to the bar's constructor.
 */
using System;
using System.Runtime;
using Microsoft.Maui.Graphics;

namespace DralaNor.Classes.UI
{
    public class SelectAppointmentLayoutButtonEventArgs : EventArgs
    {
        /// <summary>
        /// Index of the tapped button, copied from the button's index field.
        /// </summary>
        public int buttonIndex { get; set; }
        public SelectAppointmentLayoutButtonEventArgs()
        {
        }
    }

    public partial class SelectAppointmentLayoutButtonComponent : ContentView
    {
        private Button tabButton;
        public int index;

        private Image currentImage;
        /// <summary>
        /// When this is null, taps raise nothing.
        /// </summary>
        private event EventHandler? onButtonSelected;

        /// <summary>
        /// Shows the image as a borderless button that reports its index when tapped.
        /// </summary>
        public SelectAppointmentLayoutButtonComponent(Image image, int index, EventHandler onSelect)
        {
            currentImage = image;
            this.index = index;
            onButtonSelected = onSelect;
            tabButton = new Button { ImageSource = image.Source, BackgroundColor = Colors.Transparent, Padding = new Thickness(0) };
            tabButton.Clicked += OnTabButtonClicked;
            Content = tabButton;
        }

        /// <summary>
        /// Inverts visibility: true hides the button and false shows it. The bar passes true for
        /// the selected index, so the visible button is the option to switch to.
        /// </summary>
        public void Highlight(bool value)
        {
            IsVisible = !value;
        }

        void OnClicked()
        {
            if (onButtonSelected != null)
            {
                SelectAppointmentLayoutButtonEventArgs args = new SelectAppointmentLayoutButtonEventArgs();
                args.buttonIndex = index;
                onButtonSelected(this, args);
            }
        }

        private void OnTabButtonClicked(object sender, EventArgs e)
        {
            OnClicked();
        }
    }



    public class SelectAppointmentLayoutButtonBarComponent : ContentView
    {

        private List<SelectAppointmentLayoutButtonComponent> buttons;
        private AbsoluteLayout container;

        /// <summary>
        /// Invoked without a null check in onSelectTabEventHandler, so the constructor must be
        /// given a non-null handler.
        /// </summary>
        private event EventHandler onSelectedOptionIndex;
        /// <summary>
        /// Starts at 1, so the first render hides the list button and shows the calendar button.
        /// </summary>
        private int selectedIndex = 1;


        public SelectAppointmentLayoutButtonBarComponent(EventHandler onSelectedOptionEventHandler)
        {
            onSelectedOptionIndex = onSelectedOptionEventHandler;
            buttons = new List<SelectAppointmentLayoutButtonComponent>();
            // Both buttons send taps to the bar's own handler, which updates the selection before
            // notifying the caller.
            AddButton(new Image() { Source = "calendar_icon" }, 0, onSelectTabEventHandler);
            AddButton(new Image() { Source = "list_icon" }, 1, onSelectTabEventHandler);
            Render();
        }

        public void AddButton(Image image, int index, EventHandler? onSelectEventHandler = null)
        {
            SelectAppointmentLayoutButtonComponent button = new SelectAppointmentLayoutButtonComponent(image, index, onSelectEventHandler);
            button.Padding = new Thickness(0);
            button.Margin = new Thickness(0);
            button.HorizontalOptions = LayoutOptions.Fill;
            button.VerticalOptions = LayoutOptions.Center;
            // The page width is read once, when the button is added, so later page resizes do not
            // move the button. Application.Current.MainPage must already exist at that point.
            double screenWidth = Application.Current.MainPage.Width;
            const double imageSize = 30;
            const double buttonIncrement = 22;
            AbsoluteLayout.SetLayoutBounds(image, new Rect(0, 0, imageSize, imageSize));
            // Both buttons get the same absolute spot, 52 units in from the right edge. With a
            // width of 400 they sit at x 348, y 5, sized 30 by 30.
            AbsoluteLayout.SetLayoutBounds(button, new Rect(screenWidth - (imageSize + buttonIncrement), 5, imageSize, imageSize));
            buttons.Add(button);
        }

        private void onSelectTabEventHandler(object sender, EventArgs args)
        {
            // This cast relies on the args having been built by the button's OnClicked.
            selectedIndex = ((SelectAppointmentLayoutButtonEventArgs)args).buttonIndex;
            HighlightSelectedTab();
            // The caller gets the same args object, so it reads buttonIndex the same way.
            onSelectedOptionIndex(this, args);
        }

        private void HighlightSelectedTab()
        {
            foreach (SelectAppointmentLayoutButtonComponent button in buttons)
            {
                button.Highlight(button.index == selectedIndex);
            }
        }

        private void CreateEmptyContainer()
        {
            container = new AbsoluteLayout();
            container.Padding = new Thickness(5);
            container.Margin = new Thickness(0);
            container.HorizontalOptions = LayoutOptions.Fill;
            container.VerticalOptions = LayoutOptions.Fill;
            // The proportional flag makes the strip full width, and its height is fixed at 50
            // units.
            AbsoluteLayout.SetLayoutBounds(container, new Rect(0, 0, 1, 50));
            AbsoluteLayout.SetLayoutFlags(container, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.WidthProportional);
            container.BackgroundColor = Color.FromArgb("#e5f3fd");
        }

        public void Render()
        {
            // Each Render builds a new container and adds every stored button to it again.
            CreateEmptyContainer();
            foreach (SelectAppointmentLayoutButtonComponent button in buttons)
            {
                container.Add(button);
            }
            HighlightSelectedTab();
            Content = container;
        }

    }


}
