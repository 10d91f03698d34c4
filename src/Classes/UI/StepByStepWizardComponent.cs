/*
 * Lays out wizard steps as a row of round buttons joined by a connector line, and tracks which
 * step is selected. AddButton numbers each new button with the next StepNumber from FIRST and
 * rebuilds the whole grid. selectedStep is shared with the buttons: they refuse clicks on later
 * steps, the click handler only lets it stay or move back, and SelectTabAtStep or GoToStep set it
 * directly.
 */
using DralaNor.Views;
using Microsoft.Maui.Controls;
using Color = Microsoft.Maui.Graphics.Color;

namespace DralaNor.Classes.UI;

	public class StepByStepWizardComponent : ContentView
	{
		List<StepByStepWizardButton> buttons;
		Grid groupGrid;
		StepNumber nextAvailableStep = StepNumber.FIRST;
		public StepNumber selectedStep = StepNumber.FIRST;
		int buttonWidth=100;
		Color lineColor=Color.FromArgb("#c4e3f8");
		
		public StepByStepWizardComponent(Color lineColor_, int buttonWidth_=100)
		{
			lineColor = lineColor_;
			buttonWidth = buttonWidth_;
			buttons = new List<StepByStepWizardButton>();
			
		}

		public void AddButton(Color colorSelected, Color colorUnselected, EventHandler onSelectEventHandler = null)
		{
			var tab = new StepByStepWizardButton(
				stepByStepWizardComponent: this,
				colorSelected: colorSelected,
				colorUnselected: colorUnselected,
				buttonWidth: buttonWidth/2,
				step: nextAvailableStep,
				onHighlightTab: onHighlightTabEventHandler,
				onTabSelected: onSelectEventHandler);
			
			tab.Padding = new Thickness(0, 0, 0, 0);
			tab.Margin = new Thickness(0, 0, 0, 0);
			tab.HorizontalOptions = LayoutOptions.Center;
			tab.VerticalOptions = LayoutOptions.Center;
			tab.WidthRequest = buttonWidth;
			tab.BackgroundColor = Colors.Transparent;
			AbsoluteLayout.SetLayoutBounds(tab, new Microsoft.Maui.Graphics.Rect(0, 0, buttonWidth, 1));
			AbsoluteLayout.SetLayoutFlags(tab, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.WidthProportional);
		 
			buttons.Add(tab);	
			// Enum arithmetic: the next button gets the following step value.
			nextAvailableStep+=1;
			RenderButtons();
		}


		private void onHighlightTabEventHandler(object sender, EventArgs args)
		{
			StepNumber stepNumber = ((StepNumberButtonEventArgs)args).buttonStep;

			// Clicks can only keep the selection or move it backwards, never forward.
			if (selectedStep >= stepNumber)
			{
				selectedStep = stepNumber;
				HighlightSelectedTab();
			}
		}

		public void SelectTabAtStep(StepNumber step)
		{
			selectedStep = step;
			HighlightSelectedTab();
		}

		public void GoToStep(StepNumber step)
		{
			// Setting selectedStep first lets the matching button pass its forward check, so its
			// select handler fires; a step that no button has just clears every highlight.
			SelectTabAtStep(step);
			foreach (var button in buttons)
			{
				if (button.step == step)
				{
					button.OnClick();
				}
			}

		}

		void HighlightSelectedTab()
		{
			foreach (var button in buttons)
			{
				button.Highlight(button.step == selectedStep);
			}

		}

		private void CreateEmptyGrid()
		{
			groupGrid = new Grid();
			groupGrid.ColumnSpacing = 0;
		    groupGrid.Padding = new Thickness(0, 0, 0, 0);
			groupGrid.Margin = new Thickness(0, 0, 0, 0);
			groupGrid.HorizontalOptions = LayoutOptions.Center;
			groupGrid.VerticalOptions = LayoutOptions.Center;
			AbsoluteLayout.SetLayoutBounds(groupGrid, new Microsoft.Maui.Graphics.Rect(0, 0, buttonWidth, buttonWidth));
			AbsoluteLayout.SetLayoutFlags(groupGrid, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.WidthProportional);
		 
			groupGrid.BackgroundColor = Colors.Transparent;
			groupGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
		}

		public void RenderButtons()
		{
			CreateEmptyGrid();

			for (int c = 0; c < buttons.Count; c++)
			{
			   groupGrid.ColumnDefinitions.Add(new ColumnDefinition
			   {
				   Width= new GridLength(1, GridUnitType.Star)
			   });
			}
			
			for (int c = 0; c < buttons.Count; c++)
			{
			   // The connector line sits under the step button in the same cell.
			   var line = new BoxView
					   {
						   BackgroundColor = lineColor, VerticalOptions = LayoutOptions.Center, HeightRequest=8
					   };
				// End lines cover the half slot toward the inside and middle ones the full slot,
				// so segments meet between circles; with buttonWidth 100 that is 50, 100, …, 50. A
				// single button gets only the right half.
				if (c == 0)
				{
					line.HorizontalOptions=LayoutOptions.End;
					line.WidthRequest = buttonWidth / 2;
				}
				else if(c == buttons.Count-1)
				{
					line.HorizontalOptions=LayoutOptions.Start;
					line.WidthRequest = buttonWidth / 2;
				}
				else
				{
					line.HorizontalOptions=LayoutOptions.CenterAndExpand;
					line.WidthRequest=buttonWidth;
				}
				groupGrid.Add(line, c, 0);
				// Added after the line so the button draws over it.
				groupGrid.Add(buttons[c], c, 0);
			}
			
			HighlightSelectedTab();
			this.Content = groupGrid;
		}
	}
