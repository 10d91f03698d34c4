/*
 * Lays image buttons out two per row in a grid, rebuilding the whole grid from the buttons list
 * each time one is added.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace DralaNor.Classes.UI
{
    public class ImageButtonCollectionGridComponent : ImageButtonCollectionComponent
    {

        Grid groupGrid;

        public ImageButtonCollectionGridComponent()
        {
            // The base constructor leaves the list null, so it is created here before any
            // AddButton call.
            buttons = new List<ImageButtonComponent>();
        }

        public override void AddButton(ImageButtonComponent button)
        {
            buttons.Add(button);

            // Re-renders on every add, so n adds build n grids.
            Render();

        }

        private void CreateEmptyGrid()
        {
            groupGrid = new Grid
            {
                // Background color (for visualization; can be set to transparent later)
                BackgroundColor = Color.FromArgb("#e5f3fd"),

                // Set padding and margin as needed
                Padding = new Thickness(0),
                Margin = new Thickness(0),

                // Row spacing
                RowSpacing = 10,

                // Alignment settings to control how the Grid behaves within its layout
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
            };

            // With SizeProportional, a width and height of 1 mean the full size of an
            // AbsoluteLayout parent, with the grid placed at 0,0.
            AbsoluteLayout.SetLayoutBounds(groupGrid, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(groupGrid, AbsoluteLayoutFlags.SizeProportional);
        }

        public override void Render()
        {
            CreateEmptyGrid();
            // Two equal Star columns split the width in half.
            groupGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            groupGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // The row count is the button count divided by 2, rounded up: 5 buttons give 3 rows,
            // and an empty list gives none.
            for (int i = 0; i < Math.Ceiling((float)buttons.Count / 2); i++)
            {
                groupGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            }

            int x = 0;
            foreach (ImageButtonComponent imb in buttons)
            {
                // Even positions go to column 0 and odd positions to column 1; for example, button
                // 4 lands at column 0, row 2.
                groupGrid.Add(imb, x % 2, x / 2);
                x++;
            }

            Content = groupGrid;
        }
    }
}
