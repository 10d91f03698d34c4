/*
 * Builds a horizontal row of satisfaction-level buttons and tracks which level is selected. Each
 * AddButton call creates a button tagged with the next level value, stores it, and rebuilds the
 * whole grid through RenderButtons, which also reapplies highlighting. Selection changes come from
 * SelectTabAtIndex or from the highlight callback handed to each button, and both paths end in
 * HighlightSelectedTab.
 */
using System;
using Microsoft.Maui.Graphics;

namespace DralaNor.Classes.UI
{
    public class SatisfactionLevelSelectorComponent : ContentView
    {
        private List<SatisfactionLevelButtonComponent> buttons;
        private Grid groupGrid;

        /// <summary>
        /// Level given to the next added button. It starts at the enum's default value and is
        /// incremented after each add, so buttons get consecutive levels in the order they are
        /// added; the third button gets the default value plus two.
        /// </summary>
        private SatisfactionLevel currentIndex;
        /// <summary>
        /// UNDEFINED means no choice has been made, and HighlightSelectedTab shows that by
        /// highlighting every button.
        /// </summary>
        private SatisfactionLevel selectedSatisfactionLevelIndex = SatisfactionLevel.UNDEFINED;
        /// <summary>
        /// Used as each button's width request and as the absolute height in both the button's and
        /// the grid's layout bounds.
        /// </summary>
        private int buttonWidth = 100;

        public SatisfactionLevelSelectorComponent(int buttonWidth_ = 100)
        {
            buttonWidth = buttonWidth_;
            buttons = new List<SatisfactionLevelButtonComponent>();
        }

        public void AddButton(string imageNameSelected, string imageNameUnselected, EventHandler? onSelectEventHandler = null)
        {

            // Every button gets this class's highlight callback. The caller's select handler is
            // passed through unchanged and may be null.
            SatisfactionLevelButtonComponent button = new SatisfactionLevelButtonComponent(imageNameSelected,imageNameUnselected,buttonWidth, currentIndex, onHighlightTabEventHandler, onSelectEventHandler);
            button.Padding = new Thickness(0);
            button.Margin = new Thickness(0);
            button.HorizontalOptions = LayoutOptions.Fill;
            button.VerticalOptions = LayoutOptions.Center;
            button.WidthRequest = buttonWidth;
            button.BackgroundColor = Colors.Transparent;
            AbsoluteLayout.SetLayoutBounds(button, new Rect(0, 0, 1, buttonWidth));
            AbsoluteLayout.SetLayoutFlags(button, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.WidthProportional);


            buttons.Add(button);
            currentIndex++;

            // The grid is rebuilt on every addition, so filling a row of n buttons lays it out n
            // times.
            RenderButtons();
        }

        private void onHighlightTabEventHandler(object sender, EventArgs args)
        {
            // Assumes the args are SatisfactionLevelButtonEventArgs; any other EventArgs type
            // makes this cast throw.
            selectedSatisfactionLevelIndex = ((SatisfactionLevelButtonEventArgs)args).buttonIndex;
            HighlightSelectedTab();
        }

        public void SelectTabAtIndex(SatisfactionLevel index)
        {
            selectedSatisfactionLevelIndex = index;
            HighlightSelectedTab();
        }

        private void HighlightSelectedTab()
        {
            foreach (SatisfactionLevelButtonComponent button in buttons)
            {
                if (selectedSatisfactionLevelIndex == SatisfactionLevel.UNDEFINED)
                {
                    button.Highlight(true);
                }
                else
                {
                    button.Highlight(button.satisfactionLevelIndex == selectedSatisfactionLevelIndex);
                }
            }
        }

        private void CreateEmptyGrid()
        {
            groupGrid = new Grid();
            groupGrid.Padding = new Thickness(0);
            groupGrid.Margin = new Thickness(0);
            groupGrid.HorizontalOptions = LayoutOptions.Fill;
            groupGrid.VerticalOptions = LayoutOptions.Start;
            AbsoluteLayout.SetLayoutBounds(groupGrid, new Rect(0, 0, 1, buttonWidth));
            AbsoluteLayout.SetLayoutFlags(groupGrid, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.WidthProportional);
            groupGrid.BackgroundColor = Colors.Transparent;
            // A single star row fills the height. Columns are added per button in RenderButtons.
            groupGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        }

        public void RenderButtons()
        {

            // A fresh grid each time keeps columns from an earlier render from piling up.
            CreateEmptyGrid();

            int x = 0;
            foreach (SatisfactionLevelButtonComponent button in buttons)
            {
                // Equal star widths split the row evenly; four buttons each get a quarter of it.
                groupGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                groupGrid.Add(button, x++, 0);
            }

            // Reapplied so the rebuilt row, including any button just added, matches the current
            // selection.
            HighlightSelectedTab();

            Content = groupGrid;
        }
    }
}
