/*
 * Event data and handler delegate for tab-strip button events, carrying the button's index, which
 * is fixed at construction.
 */
using System;

namespace BRITETIX.TabStrip
{
	public delegate void TabStripButtonEventHandler(object sender, TabStripButtonEventArgs e);

	public class TabStripButtonEventArgs : EventArgs
	{
		private int buttonIndex;
		public int ButtonIndex
		{
			get
			{
				return buttonIndex;
			}
		}

		public TabStripButtonEventArgs(int _ButtonIndex)
		{
			buttonIndex = _ButtonIndex;
		}
	}
}
