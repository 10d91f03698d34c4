using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DralaNor.Classes.UI
{
    /// <summary>
    /// Shadow effect settings for a view: offset, blur radius and colour. It has no platform part,
    /// so it only carries the values.
    /// </summary>
    public class ViewShadowEffect : RoutingEffect
    {
        public double DistanceX { get; set; }
        public double DistanceY { get; set; }
        public double Radius { get; set; }
        public Color Color { get; set; }
    }
}
