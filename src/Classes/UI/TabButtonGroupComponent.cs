/*
 * Shows a row of text tabs on the app's primary colour, with an optional bold title row above them
 * and a bar under the selected tab. AddTab numbers tabs from 0 in insertion order and rebuilds the
 * grid each time through RenderTabs. A tab click reaches onHighlightTabEventHandler, and
 * SelectTabAtIndex is the direct route; both set selectedIndex, recolour every tab title and move
 * the bar to that column. The title, when present, fills the first row and pushes tabs and bar to
 * the second.
 */
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using Grid = Microsoft.Maui.Controls.Grid;
using Color = Microsoft.Maui.Graphics.Color;

namespace DralaNor.Classes.UI;

    /// <summary>
    /// Represents tabs with group of buttons
    /// </summary>
    public class TabButtonGroupComponent : ContentView
    {
        List<TabButtonComponent> tabs;
        Grid groupGrid;
        BoxView underlineSelected;
        /// <summary>
        /// currentIndex is the index the next tab gets; selectedIndex starts at 0, so the first tab
        /// added is the selected one.
        /// </summary>
        int currentIndex;
        int selectedIndex;
        string Title;
        Label TitleLabel;
        StackLayout TitleContainer;
        
        public TabButtonGroupComponent(string title="")
        {
            Title = title;
            // Only the exact empty string skips the title row; any other title, null included,
            // builds it.
            if (Title != "")
            {
                TitleLabel = new()
                {
                    Text = title,
                    BackgroundColor = Colors.Transparent,
                    TextColor = Colors.White,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 21.5,
                    Margin = 0,
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HeightRequest = 50
                };
                
                TitleContainer = new()
                {
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 50
                };
                TitleContainer.Padding = new Thickness(30, 15, 0, 15);
                
                TitleContainer.Children.Add(TitleLabel);
            }
            
            tabs = new List<TabButtonComponent>();
            
            // EndAndExpand keeps the 4-high bar at the bottom of whatever cell it is placed in.
            underlineSelected = new BoxView
            {
                BackgroundColor = Color.FromArgb("#b1c944"), Color = Color.FromArgb("#b1c944"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand, HeightRequest = 4
            };
        }

        /// <summary>
        /// Adds new tab
        /// </summary>
        /// <param name="title">Title.</param>
        public void AddTab(string title, EventHandler onSelectEventHandler = null)
        {
            // Each tab reports its clicks to this group, but a tab reacts to clicks only when
            // onSelectEventHandler is also given.
            var tab = new TabButtonComponent(
                title: title,
                tabIndex: currentIndex,
                onHighlightTab: onHighlightTabEventHandler,
                onTabSelected: onSelectEventHandler);

            tab.Padding = new Thickness(0, 0, 0, 0);
            tab.Margin = new Thickness(0, 0, 0, 0);
            tab.HorizontalOptions = LayoutOptions.Fill;
            tab.VerticalOptions = LayoutOptions.Center;
            tab.WidthRequest = 500;
            tab.BackgroundColor = Colors.Transparent;
            AbsoluteLayout.SetLayoutBounds(tab, new Microsoft.Maui.Graphics.Rect(0, 0, 1, 36));
            AbsoluteLayout.SetLayoutFlags(tab, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.WidthProportional);
            tabs.Add(tab);
            
            // Incremented after creation, so indexes run 0, 1, 2 in insertion order.
            currentIndex++;
            
            RenderTabs();
        }


        void onHighlightTabEventHandler(object sender, EventArgs args)
        {
            // Throws InvalidCastException unless the sender passes TabButtonEventArgs, as
            // TabButtonComponent does.
            int tabIndex = ((TabButtonEventArgs)args).tabIndex;
            selectedIndex = tabIndex;
            HighlightSelectedTab();
        }

        /// <summary>
        /// Selects the tab at a given index.
        /// </summary>
        /// <param name="index">Index.</param>
        public void SelectTabAtIndex(int index)
        {
            // No range check: an index with no tab highlights none of them.
            selectedIndex = index;
            HighlightSelectedTab();
        }

        void HighlightSelectedTab()
        {
            foreach (var tab in tabs)
            {
                tab.Highlight(tab.tabIndex == selectedIndex);
            }
            // Only the column changes; the bar keeps the row it got when RenderTabs added it.
            Grid.SetColumn(underlineSelected, selectedIndex);
        }

        /// <summary>
        /// Creates the empty grid.
        /// </summary>
        void CreateEmptyGrid()
        {
            groupGrid = new Grid();
		    groupGrid.Padding = new Thickness(0, 0, 0, 0);
			groupGrid.Margin = new Thickness(0, 0, 0, 0);
			groupGrid.HorizontalOptions = LayoutOptions.Fill;
			groupGrid.VerticalOptions = LayoutOptions.Fill;
			AbsoluteLayout.SetLayoutBounds(groupGrid, new Microsoft.Maui.Graphics.Rect(0, 0, 1, 40));
			AbsoluteLayout.SetLayoutFlags(groupGrid, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.WidthProportional);
			
            // Throws if PrimaryColor is missing from the app resources.
            groupGrid.BackgroundColor = (Color)Application.Current.Resources["PrimaryColor"];
            
            // A title adds a second equal star row, so title and tabs share the height.
            if(Title != "")
            {
                groupGrid.RowDefinitions.Add(new RowDefinition()
                {
                    Height = new GridLength(1, GridUnitType.Star) 
                });
            }
			groupGrid.RowDefinitions.Add(new RowDefinition
			{
				Height = new GridLength(1, GridUnitType.Star) 
			});
        }

        /// <summary>
        /// Renders the tabs.
        /// </summary>
        public void RenderTabs()
        {
            CreateEmptyGrid();

            for (int c = 0; c < tabs.Count; c++)
            {
               groupGrid.ColumnDefinitions.Add(new ColumnDefinition
               {
                   Width= new GridLength(1, GridUnitType.Star)
               });
            }

            // With a title, the title takes the first row and the tabs the second.
            int tabsRow = 0;
            if(Title != "")
            {
                groupGrid.Add(TitleContainer, 0, 0);
                // The title spans the first two tab columns.
                Grid.SetColumnSpan(TitleContainer, 2);
                tabsRow = 1;
            }

            for (int c = 0; c < tabs.Count; c++)
            {
                groupGrid.Add(tabs[c], c, tabsRow);
            }
            // Added after the tabs so the bar draws over the selected tab's cell.
            groupGrid.Add(underlineSelected, selectedIndex, tabsRow);
            
            HighlightSelectedTab();
            
            // The grid is rebuilt each time and becomes the content.
            this.Content = groupGrid;
        }
    }
