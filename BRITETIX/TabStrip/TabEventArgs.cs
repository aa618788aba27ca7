/*
 * Carries a tab and a tab-set for tab events via TabEventHandler; both values are fixed at
 * construction.
 */
using System;

namespace BRITETIX.TabStrip
{
	public delegate void TabEventHandler(object sender,TabEventArgs e);

	public class TabEventArgs : EventArgs
	{
		private Tab tab;
		private TabCollection tabSet;

		public TabCollection TabSet
		{
			get { return tabSet; }
		}

		public Tab Tab
		{
			get
			{
				return tab;
			}
		}

		public TabEventArgs(TabCollection _TabSet, Tab _tab)
		{
			tabSet = _TabSet;
			tab=_tab;
		}
	}
}
