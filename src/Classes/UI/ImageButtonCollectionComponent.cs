/*
 * Abstract base for views that hold image buttons. Subclasses must create the buttons list, which
 * this constructor leaves null, and lay the buttons out in Render.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace DralaNor.Classes.UI
{
    public abstract class ImageButtonCollectionComponent : ContentView
    {
        protected List<ImageButtonComponent> buttons;

        public abstract void AddButton(ImageButtonComponent button);

        public abstract void Render();

		protected ImageButtonCollectionComponent()
		{
		}

	}
}
