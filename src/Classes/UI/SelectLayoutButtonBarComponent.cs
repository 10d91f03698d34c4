/*
 * Provides a two-option toggle on a light blue strip, with a grid option at index 0 and a list
 * option at index 1. Each SelectLayoutButtonComponent shows its image's source as a transparent
 * button and reports its index through SelectLayoutButtonEventArgs when tapped. The bar stacks
 * both buttons at one spot near the right edge and hides the selected one, leaving only the
 * alternative visible. A tap records the new index, swaps which button shows, and passes the same
 * args on to the handler supplied to the constructor.
 */
using System;
using System.Runtime;
using Microsoft.Maui.Graphics;

namespace DralaNor.Classes.UI
{
    public class SelectLayoutButtonEventArgs : EventArgs
    {
        /// <summary>
        /// Index of the tapped button, taken from the button's index field.
        /// </summary>
        public int buttonIndex { get; set; }
        public SelectLayoutButtonEventArgs()
        {
        }
    }

    public partial class SelectLayoutButtonComponent : ContentView
    {
        private Button tabButton;
        public int index;

        private Image currentImage;
        /// <summary>
        /// When this is null, a tap does nothing.
        /// </summary>
        private event EventHandler? onButtonSelected;

        /// <summary>
        /// Shows the image as a borderless button that reports its index when tapped.
        /// </summary>
        public SelectLayoutButtonComponent(Image image, int index, EventHandler onSelect)
        {
            currentImage = image;
            this.index = index;
            onButtonSelected = onSelect;
            tabButton = new Button { ImageSource = image.Source, BackgroundColor = Colors.Transparent, Padding = new Thickness(0) };
            tabButton.Clicked += OnTabButtonClicked;
            Content = tabButton;
        }

        /// <summary>
        /// True hides the button and false shows it. Because the bar passes true for the selected
        /// index, the visible button is always the unselected option.
        /// </summary>
        public void Highlight(bool value)
        {
            IsVisible = !value;
        }

        void OnClicked()
        {
            if (onButtonSelected != null)
            {
                SelectLayoutButtonEventArgs args = new SelectLayoutButtonEventArgs();
                args.buttonIndex = index;
                onButtonSelected(this, args);
            }
        }

        private void OnTabButtonClicked(object sender, EventArgs e)
        {
            OnClicked();
        }
    }



    public class SelectLayoutButtonBarComponent : ContentView
    {

        private List<SelectLayoutButtonComponent> buttons;
        private AbsoluteLayout container;

        /// <summary>
        /// Called with no null check when a tab is tapped, so the constructor's handler must not be
        /// null.
        /// </summary>
        private event EventHandler onSelectedOptionIndex;
        /// <summary>
        /// An initial value of 1 means the list button starts hidden and the grid button starts
        /// visible.
        /// </summary>
        private int selectedIndex = 1;


        public SelectLayoutButtonBarComponent(EventHandler onSelectedOptionEventHandler)
        {
            onSelectedOptionIndex = onSelectedOptionEventHandler;
            buttons = new List<SelectLayoutButtonComponent>();
            // Both buttons report to the bar's own handler first, which updates the selection and
            // then notifies the caller.
            AddButton(new Image() { Source = "grid_icon" }, 0, onSelectTabEventHandler);
            AddButton(new Image() { Source = "list_icon" }, 1, onSelectTabEventHandler);
            Render();
        }

        public void AddButton(Image image, int index, EventHandler? onSelectEventHandler = null)
        {
            var button = new SelectLayoutButtonComponent(image,index,onSelectEventHandler);
            button.Padding = new Thickness(0);
            button.Margin = new Thickness(0);
            button.HorizontalOptions = LayoutOptions.Fill;
            button.VerticalOptions = LayoutOptions.Center;

            // The page width is captured when the button is added; a later resize leaves the
            // button where it was. Application.Current.MainPage must already be set.
            double screenWidth = Application.Current.MainPage.Width;
            const double imageSize = 30;
            const double buttonIncrement = 22;

            AbsoluteLayout.SetLayoutBounds(image, new Rect(0, 0, imageSize, imageSize));
            // Both buttons share one position, 52 units from the right edge and 6 down. A width of
            // 360 places them at x 308 as 30 by 30 squares.
            AbsoluteLayout.SetLayoutBounds(button, new Rect(screenWidth - (imageSize+ buttonIncrement), 6, imageSize, imageSize));
            buttons.Add(button);
        }

        private void onSelectTabEventHandler(object sender, EventArgs args)
        {
            // This cast depends on the args coming from the button's OnClicked.
            selectedIndex = ((SelectLayoutButtonEventArgs)args).buttonIndex;
            HighlightSelectedTab();
            // The same args object is forwarded, so the caller sees the chosen buttonIndex.
            onSelectedOptionIndex(this, args);
        }

        private void HighlightSelectedTab()
        {
            foreach (SelectLayoutButtonComponent button in buttons)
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
            // Full width through the proportional flag, with a fixed height of 50 units.
            AbsoluteLayout.SetLayoutBounds(container, new Rect(0, 0, 1, 50));
            AbsoluteLayout.SetLayoutFlags(container, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.WidthProportional);
            container.BackgroundColor = Color.FromArgb("#e5f3fd");

        }

        public void Render()
        {
            // Each Render replaces the container and adds every stored button to the new one.
            CreateEmptyContainer();
            foreach(SelectLayoutButtonComponent button in buttons)
            {
                container.Add(button);
            }
            HighlightSelectedTab();
            Content = container;
        }

    }


}
