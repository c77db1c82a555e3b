/*
 * Declares callbacks through which an implementer receives mouse press, move, release and leave
 * events.
 */
using System;

namespace PivotDataTable
{
	internal interface IMouseHandler
	{
		void MouseDown(System.Windows.Forms.MouseEventArgs e);
		void MouseMove(System.Windows.Forms.MouseEventArgs e);
		void MouseUp(System.Windows.Forms.MouseEventArgs e);
		/// <summary>
		/// Leave carries plain EventArgs, so no pointer position or buttons reach it.
		/// </summary>
		void MouseLeave(EventArgs e);
	}
}
