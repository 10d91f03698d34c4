/*
 * Shows an on/off switch as an image button that swaps between the toggle_on and toggle_off
 * images. Nothing appears until Render builds the layout and button from width, height and the
 * current state. Each click then flips the state, swaps the image and raises onValueChanged with
 * the new state and Key.
 */
using Acr.UserDialogs;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;
using Font = Microsoft.Maui.Font;

namespace DralaNor.Classes.UI;
    public class ChangeToggleValueEventArgs : EventArgs
    {
       public bool IsSelected { get; set; }
       public string Key { get; set; }
    }
/// <summary>
/// This should be used outside Table Section items (List Items). It allow to change with boolean properties.
/// </summary>
/// <seealso cref="Microsoft.Maui.Controls.ContentView" />
public class ToogleButtonComponent : Microsoft.Maui.Controls.ContentView
{
    /// <summary>
    /// Read only by Render, so changes made after it need another Render call.
    /// </summary>
    public double width = 49;
    public double height = 30;
    private bool IsSelected = false;
    private string Key;
    ImageButton Button;
    
    event EventHandler onValueChanged;
    
    private void ReloadButtonImage()
    {
        Button.Source = IsSelected ? "toggle_on" : "toggle_off";
    }
    
    /// <summary>
    /// Renders the toogle button.
    /// </summary>
    public void Render()
    {

		StackLayout layout = new StackLayout
		{
			MinimumHeightRequest = height,
			MinimumWidthRequest = width,
			BackgroundColor = Colors.Transparent,
		};


		Button = new ImageButton()
        {
			WidthRequest = width,
            HeightRequest = height,
            MinimumWidthRequest = width,
            MinimumHeightRequest = height,
            BackgroundColor = Colors.Transparent,
            HorizontalOptions = LayoutOptions.End,
            VerticalOptions = LayoutOptions.Center,
            Margin = 0,
            Source = IsSelected ? "toggle_on" : "toggle_off",
        };
        Button.Clicked += OnButtonClicked;
        
        AbsoluteLayout.SetLayoutBounds(Button, new Microsoft.Maui.Graphics.Rect(0, 0, width, height));

        layout.Children.Add(Button);

        Content = layout;
        Content.Margin = 0;
    }

    /// <summary>
    /// The state flips before the image swap and the event, so listeners get the new value.
    /// </summary>
    private void OnButtonClicked(object sender, EventArgs e)
    {
        IsSelected = !IsSelected;
        ReloadButtonImage();
        var args = new ChangeToggleValueEventArgs { IsSelected = IsSelected, Key = Key };
        // Null-conditional invoke: with no subscriber a click still toggles.
        onValueChanged?.Invoke(this, args);
    }
}
