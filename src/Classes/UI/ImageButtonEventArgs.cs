/*
 * Carries the index of the selected tile, set by ImageButtonComponent.OnClicked.
 */
using Microsoft.Maui.Graphics;
using System;

namespace DralaNor.Classes.UI
{
    public class ImageButtonEventArgs : EventArgs
    {
        public string buttonIndex { get; set; }

    }
}
