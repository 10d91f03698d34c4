using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;
using Nito.AsyncEx;

using View = Microsoft.Maui.Controls.View;

namespace DralaNor.Classes.UI
{
    public class TabButtonEventArgs : EventArgs
    {
        public int tabIndex { get; set; }
    }
    /// <summary>
    /// Represents a tab button.
    /// </summary>
    public class TabButtonComponent : ContentView
    {
        Label titleLabel;
        Button tabButton;
        public int tabIndex;

        event EventHandler onTabSelected;
        event EventHandler onHighlightTab;

        /// <summary>
        /// Shows the title with a transparent button over it that reports the tab's index.
        /// </summary>
        public TabButtonComponent(string title, int tabIndex, EventHandler onHighlightTab, EventHandler onTabSelected)
        {
            this.tabIndex = tabIndex;
            this.onHighlightTab = onHighlightTab;
            this.onTabSelected = onTabSelected;
            titleLabel = new Label { Text = title, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            tabButton = new Button { BackgroundColor = Colors.Transparent };
            tabButton.Clicked += OnTabButtonClicked;
            Content = new Grid { Children = { titleLabel, tabButton } };
            Highlight(false);
        }

        /// <summary>
        /// Highlight the tab button.
        /// </summary>
        /// <param name="value">If set to <c>true</c> value.</param>
        public void Highlight(bool value)
        {
            if (value)
            {
                titleLabel.TextColor = Colors.White;
            }
            else
            {
                titleLabel.TextColor = Color.FromArgb("#addceb");
            }
        }

        void OnClicked()
        {
            // he who gets event handler, gets notified
            // in this case it should be tab group
            if (onTabSelected != null && onHighlightTab != null)
            {
                onTabSelected(this, new EventArgs());
                var args = new TabButtonEventArgs();
                args.tabIndex = tabIndex;
                 // AsyncContext.Run blocks the UI thread until the highlight handler and any async
                 // work it queues finish, so a handler that waits on the UI thread can deadlock.
                 AsyncContext.Run(() =>
                {
                  onHighlightTab(this, args);  
                });
            }
        }

        private void OnTabButtonClicked(object sender, EventArgs e)
        {
            OnClicked();
        }
    }
}
