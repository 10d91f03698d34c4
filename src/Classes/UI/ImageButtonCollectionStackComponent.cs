using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace DralaNor.Classes.UI
{
    /// <summary>
    /// Lays tiles out vertically, 20 apart, in the order they were added.
    /// </summary>
    public class ImageButtonCollectionStackComponent : ImageButtonCollectionComponent
    {

        StackLayout groupStack;

        public ImageButtonCollectionStackComponent()
        {
            buttons = new List<ImageButtonComponent>();
        }

        public override void AddButton(ImageButtonComponent button)
        {
            // Re-renders every time, rebuilding the stack with all buttons added so far.
            buttons.Add(button);

            Render();

        }

        private void CreateEmptyStack()
        {
            groupStack = new StackLayout
            {
                // Set padding and margin as needed
                Padding = new Thickness(0),
                Margin = new Thickness(0),

                // Spacing between buttons
                Spacing = 20,

                // Alignment settings to control how the stack behaves within its layout
                HorizontalOptions = LayoutOptions.FillAndExpand, // Child expand and fill the available space
                VerticalOptions = LayoutOptions.FillAndExpand,  // Child expand and fill the available space
            };

            AbsoluteLayout.SetLayoutBounds(groupStack, new Rect(0, 0, 1, 1));
            // Only width is proportional, so the height of 1 is taken as an absolute value inside
            // an AbsoluteLayout.
            AbsoluteLayout.SetLayoutFlags(groupStack, AbsoluteLayoutFlags.WidthProportional);

			groupStack.BackgroundColor = Color.FromArgb("#e5f3fd");

        }

        public override void Render()
        {
            // A fresh stack is created each time, so the buttons are added to a new parent on
            // every render.
            CreateEmptyStack();

            foreach (ImageButtonComponent imb in buttons)
            {
                groupStack.Children.Add(imb);
            }

            Content = groupStack;
        }
    }
}
