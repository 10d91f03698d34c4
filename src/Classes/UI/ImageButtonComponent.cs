/*
 * Base class for image tiles. The constructor stores the title, image, colors, size, order and an
 * index, then calls the virtual Render. When OnClicked runs, the tile raises its selection handler
 * with that index.
 */
using DralaNor.Classes;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System;

namespace DralaNor.Classes.UI
{
    public class ImageButtonComponent : ContentView
    {
        protected string title;
        protected Label titleLabel;
        protected Button mainButton;
        protected Color bgColor;
        protected Color textColor;
        protected Image bgImage;
        protected double width;
        protected double height;
        protected int order;

        /// <summary>
        /// Overwritten by the constructor's index, and sent in ImageButtonEventArgs.
        /// </summary>
        public string buttonIndex = "0";

        protected event EventHandler onButtonSelected;

        public ImageButtonComponent(int _order, String _title, Image _bgImage, Color _bgColor, Color _textColor, string index, EventHandler onSelectEventHandler, double _width = 150, double _height = 150)
        {
            title = _title;
            order = _order;
            bgImage = _bgImage;
            bgColor = _bgColor;
            textColor = _textColor;
            width = _width;
            height = _height;
            buttonIndex = index;
            onButtonSelected = onSelectEventHandler;

            // Render is virtual and is called from this constructor, so an override runs before
            // the derived constructor's body and sees only the base fields set.
            Render();
        }

        public virtual void Render()
        {

        }

        protected void OnClicked()
        {
            // A click is ignored when no handler was given.
            if (onButtonSelected != null)
            {
                ImageButtonEventArgs args = new();
                args.buttonIndex = buttonIndex;

                onButtonSelected.Invoke(this, args);
            }
        }

    }
}
