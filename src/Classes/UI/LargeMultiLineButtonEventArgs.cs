/*
 * Event data carrying one untyped value for a button's click handler.
 */
using System;

namespace DralaNor.Classes.UI
{
    public class LargeMultiLineButtonEventArgs : EventArgs
    {
        public object value { get; set; }
	}

}
