/*
 * Relays mouse down, move, up and leave calls unchanged to the matching handlers of one measure
 * collection, which tracks presses, starts drags and opens its settings.
 */
using System;
using System.Windows.Forms;

namespace PivotDataTable 
{
	/// <summary>
	/// Forwards mouse messages to a measure collection
	/// </summary>
	internal class MouseEventForwarder : IMouseHandler
	{
		/// <summary>
		/// Set once in the constructor; MeasureCollection creates its forwarder with itself.
		/// </summary>
		private MeasureCollection collection;

		public MouseEventForwarder(MeasureCollection collection)
		{
			this.collection = collection;
		}

		public void MouseDown(MouseEventArgs e)
		{
			collection.OnMouseDown(e);
		}

		public void MouseMove(MouseEventArgs e)
		{
			collection.OnMouseMove(e);
		}

		public void MouseUp(MouseEventArgs e)
		{
			collection.OnMouseUp(e);
		}

		public void MouseLeave(EventArgs e)
		{
			collection.OnMouseLeave(e);
		}
	}
}
