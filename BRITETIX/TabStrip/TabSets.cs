/*
 * Keeps the ordered list of tab collections owned by one tab strip and tracks which is selected.
 * The constructor creates a first set and RemoveAt refuses to remove the last one, so the list is
 * never empty. Insert and RemoveAt shift selectedIndex so it keeps pointing at the same set, or a
 * neighbour when the selected set is removed.
 */
using System;
using System.Collections.Generic;

namespace BRITETIX.TabStrip
{
	public class TabSets
	{
		private TabStrip tabStrip;
		private List<TabCollection> TabSetList = new List<TabCollection>();
		private int selectedIndex;

		public TabSets(TabStrip _TabStrip)
		{
			tabStrip = _TabStrip;
			Add();
		}

		public TabStrip TabStrip
		{
			get
			{
				return tabStrip;
			}
		}

		public int SelectedIndex
		{
			get
			{
				return selectedIndex;
			}
			set
			{
				if (value < 0 || value >= Count)
					throw new IndexOutOfRangeException();
				if (value != selectedIndex)
				{
					// The outgoing set is told to complete its movement and any drag is cancelled
					// before switching; widths are marked stale since the new set holds different
					// tabs.
					this[selectedIndex].ForceImmediateMoveCompletion();
					TabStrip.DraggingTab = false;
					selectedIndex = value;
					TabStrip.TabWidthsAreCorrect = false;
					TabStrip.UpdateStatesOfAllTabs();
					TabStrip.RequestRedraw();
				}
			}
		}

		public TabCollection SelectedTabSet
		{
			get
			{
				return this[SelectedIndex];
			}
		}

		public int Count
		{
			get
			{
				return TabSetList.Count;
			}
		}

		public TabCollection this[int index]
		{
			get
			{
				return TabSetList[index];
			}
		}

		public int Add()
		{
			int NewIndex = TabSetList.Count;
			TabCollection TabsTabCollection = new TabCollection(this);
			TabSetList.Add(TabsTabCollection);
			return NewIndex;
		}

		public TabCollection Insert(int index)
		{
			TabCollection TabsTabCollection = new TabCollection(this);
			// Inserting at or before the selected position pushes the selected set right; e.g.
			// selected 2, insert at 1 gives selectedIndex 3.
			if (index <= selectedIndex)
			{
				TabSetList.Insert(index, TabsTabCollection);
				selectedIndex++;
			}
			else
			{
				TabSetList.Insert(index, TabsTabCollection);
			}
			return TabsTabCollection;
		}

		public void RemoveAt(int index)
		{
			if (Count <= 1)
				throw new Exception("At least one tab-set must always exist - the last one may not be removed.");

			if (index == SelectedIndex)
			{
				// The same index now picks the right neighbour, or the new last set; e.g. three
				// sets with index 2 selected and removed gives selectedIndex 1.
				int NewSelectedIndex = index;
				TabSetList.RemoveAt(index);
				if (NewSelectedIndex >= Count)
					NewSelectedIndex = Count - 1;
				TabStrip.DraggingTab = false;
				selectedIndex = NewSelectedIndex;
				TabStrip.RequestRedraw();
			}
			else if (index > SelectedIndex)
			{
				TabSetList.RemoveAt(index);
			}
			else
			{
				TabSetList.RemoveAt(index);
				selectedIndex--;
			}
		}

		public void Remove(TabCollection TabSet)
		{
			int index = IndexOf(TabSet);
			if (index >= 0)
				RemoveAt(index);
		}

		public int IndexOf(TabCollection TabSet)
		{
			return TabSetList.IndexOf(TabSet);
		}
	}
}
