using System;
using Microsoft.Maui.Controls;
using DralaNor;
using DralaNor.Classes;

namespace DralaNor.Classes.UI
{
    public class SatisfactionLevelButtonEventArgs : EventArgs
    {
        public SatisfactionLevel buttonIndex { get; set; }
    }

    public class SatisfactionLevelButtonComponent : ContentView
    {
        #region atributs

        /// <summary>
        /// Both handlers come from the constructor; a click reports only when both are set.
        /// </summary>
        private event EventHandler onTabSelected;
        private event EventHandler onHighlightTab;

        ImageButton imageButton;

        string imageNameSelected;
        string imageNameUnselected;

        int buttonWidth;

        public SatisfactionLevel satisfactionLevelIndex;

        #endregion

        /// <summary>
        /// Builds the smiley as an image button showing the unselected image until highlighted.
        /// </summary>
        public SatisfactionLevelButtonComponent(string imageNameSelected, string imageNameUnselected, int buttonWidth, SatisfactionLevel index, EventHandler onHighlightTab, EventHandler onTabSelected)
        {
            this.imageNameSelected = imageNameSelected;
            this.imageNameUnselected = imageNameUnselected;
            this.buttonWidth = buttonWidth;
            satisfactionLevelIndex = index;
            this.onHighlightTab = onHighlightTab;
            this.onTabSelected = onTabSelected;

            imageButton = new ImageButton { WidthRequest = buttonWidth, HeightRequest = buttonWidth, BackgroundColor = Colors.Transparent };
            imageButton.Clicked += tapGestureRecognizer_Tapped;
            Content = imageButton;
            Highlight(false);
        }

        #region metodes

        /// <summary>
        /// Determina si l'element està seleccionat.
        /// </summary>
        public void Highlight(bool value)
        {
            // True shows the selected image and false the unselected one; no other state is kept.
            if (value == true)
            {
                imageButton.Source = imageNameSelected;
            }
            else
            {
                imageButton.Source = imageNameUnselected;
            }
        }

        #endregion

        #region accions

        /// <summary>
        /// Al pulsar el botó de pestanya.
        /// </summary>
        private void OnClicked()
        {
            // If either handler is missing, the click is dropped entirely; neither one fires on
            // its own.
            if (onTabSelected != null && onHighlightTab != null)
            {
                SatisfactionLevelButtonEventArgs args = new SatisfactionLevelButtonEventArgs();
                args.buttonIndex = satisfactionLevelIndex;

                // Selection is reported before highlighting, both with the same level in the
                // arguments.
                onTabSelected(this, args);
                onHighlightTab(this, args);
            }
        }

        /// <summary>
        /// Al fer click sobre el component.
        /// </summary>
        private void tapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            OnClicked();
        }

        #endregion
    }
}
