/*
 * A large tile variant that adds no layout of its own; its width and height default to 0 rather
 * than the base's 150.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System;

namespace DralaNor.Classes.UI
{
    public class ImageButtonLargeComponent : ImageButtonComponent
    {

        public ImageButtonLargeComponent(int _order, String _title, Image _bgImage, Color _bgColor, Color _textColor, string index, EventHandler onSelectEventHandler, double _width = 0, double _height = 0) : base(_order, _title, _bgImage, _bgColor, _textColor, index, onSelectEventHandler, _width, _height)
        {
        }

        /// <summary>
        /// Routes a click to the base OnClicked, which sends this tile's index.
        /// </summary>
        void MainButtonClicked(object sender, EventArgs e)
        {
            OnClicked();
        }
    }
}
