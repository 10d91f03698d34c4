/*
 * Shows one wizard step as a round numbered button and forwards its clicks to the owning wizard
 * component. A click runs OnClick, which ignores steps past the component's selectedStep and
 * otherwise raises the select handler and then the highlight handler with the step in
 * StepNumberButtonEventArgs.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using System;
using Color = Microsoft.Maui.Graphics.Color;

namespace DralaNor.Classes.UI;

	public class StepNumberButtonEventArgs: EventArgs
	{
		public StepNumber buttonStep { get; set; }
	}

	public class StepByStepWizardButton : ContentView
	{
		private StepByStepWizardComponent stepByStepWizardComponent;
		Button button;
		Color selectedColor;
		Color unselectedColor;
		public StepNumber step;
		int buttonWidth;
		event EventHandler onTabSelected;
		event EventHandler onHighlightTab;

		/// <summary>
		/// Shows the step as a round button of the given width, in the unselected colour.
		/// </summary>
		public StepByStepWizardButton(StepByStepWizardComponent stepByStepWizardComponent, Color colorSelected, Color colorUnselected, int buttonWidth, StepNumber step, EventHandler onHighlightTab, EventHandler onTabSelected)
		{
			this.stepByStepWizardComponent = stepByStepWizardComponent;
			selectedColor = colorSelected;
			unselectedColor = colorUnselected;
			this.buttonWidth = buttonWidth;
			this.step = step;
			this.onHighlightTab = onHighlightTab;
			this.onTabSelected = onTabSelected;
			// Height equals width and the corner radius is half of it, so the button is a circle;
			// width 50 gives radius 25.
			button = new Button { Text = ((int)step).ToString(), WidthRequest = buttonWidth, HeightRequest = buttonWidth, CornerRadius = buttonWidth / 2, Padding = new Thickness(0) };
			button.Clicked += OnButtonClicked;
			Content = button;
			Highlight(false);
		}
		
		public void Highlight(bool value)
		{
			if (value)
			{
				button.BackgroundColor = selectedColor;
			}
			else
			{
				button.BackgroundColor = unselectedColor;
			}
		}

		public void OnClick()
		{
			// Both handlers must be set; a button given no select handler ignores every click.
			if(onTabSelected!=null && onHighlightTab!=null) {

				if (stepByStepWizardComponent.selectedStep < step) {
					return;
				}

				StepNumberButtonEventArgs args = new StepNumberButtonEventArgs();
				args.buttonStep = step;
				// The select handler runs before the highlight one, which may move the component's
				// selectedStep.
				onTabSelected(this, args);
				onHighlightTab(this, args);}
		}

		private void OnButtonClicked(object sender, EventArgs e)
		{
			OnClick();
		}
	}
