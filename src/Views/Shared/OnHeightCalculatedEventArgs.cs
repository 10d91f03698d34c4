/*
 * Event data carrying one height value as a settable double.
 */
using System;

namespace DralaNor.Views.Shared
{
    public class OnHeightCalculatedEventArgs : EventArgs
    {
        public double Height { get; set; }
    }
}
