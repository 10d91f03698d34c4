/*
 * A square tile variant whose height is always 150; only the width, which defaults to 150, can be
 * chosen.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace DralaNor.Classes.UI
{
    public class ImageButtonSquareComponent : ImageButtonComponent
    {

        public ImageButtonSquareComponent(int _order, String _title, Image _bgImage, Color _bgColor, Color _textColor, string index, EventHandler onSelectEventHandler, double _width = 150) : base(_order, _title, _bgImage, _bgColor, _textColor, index, onSelectEventHandler, _width, 150)
        {
        }

        /// <summary>
        /// Routes a click to OnClicked so that the selection handler receives buttonIndex.
        /// </summary>
        void MainButtonClicked(object sender, EventArgs e)
        {
            OnClicked();
        }

    }
}
