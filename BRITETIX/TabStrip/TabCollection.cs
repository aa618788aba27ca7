/*
 * Holds the ordered tabs of one tab strip, reached through the owning TabSets, along with the
 * selected tab. Changes are reported back to that strip. Add, Insert, RemoveAt and ChangeTabIndex
 * mark tab widths stale and request a redraw, while SwapTabs only requests a redraw. Selection
 * changes raise a changing event and a changed event around a refresh of every tab's state.
 * Removing the selected tab clears the selection first, so those events fire while the tab is
 * still listed.
 */
using System;
using System.Collections.Generic;

namespace BRITETIX.TabStrip
{
    public class TabCollection
    {
        private TabSets tabSets;
        private Tab selectedTab;

        public TabCollection(TabSets _tabSets)
        {
            this.tabSets = _tabSets;
        }

        public TabSets TabSets
        {
            get { return this.tabSets; }
        }

        public int Count
        {
            get { return Tabs.Count; }
        }

        public Tab this[int index]
        {
            get { return Tabs[index]; }
        }

        public Tab SelectedTab
        {
            get { return this.selectedTab; }
            set
            {
                if (this.selectedTab != value)
                {
                    // Both events are built from this collection. The changing event carries the
                    // tab being left, which may be null, and the changed event carries the new
                    // one.
                    TabEventArgs tabEventArgs = new TabEventArgs(this, this.selectedTab);
                    this.TabSets.TabStrip.OnTabSelectionChanging(tabEventArgs);

                    this.selectedTab = value;
                    // Tab states are refreshed after the field is assigned, so they reflect the
                    // new selection before the changed event is raised.
                    this.TabSets.TabStrip.UpdateStatesOfAllTabs();

                    tabEventArgs = new TabEventArgs(this, this.selectedTab);
                    this.TabSets.TabStrip.OnTabSelectionChanged(tabEventArgs);
                }
            }
        }

        public int SelectedTabIndex
        {
            get { return IndexOf(SelectedTab); }
            set
            {
                // Any out-of-range index, including the -1 that IndexOf returns for an absent tab,
                // clears the selection instead of throwing.
                if ((value < 0) || (value >= Count))
                {
                    SelectedTab = null;
                    return;
                }

                SelectedTab = this[value];
            }
        }

        public int Add()
        {
            // The count is read before adding, so it is the new tab's index; a list of three tabs
            // returns 3.
            int result = Tabs.Count;
            Tab tab = new Tab(this);

            Tabs.Add(tab);
            this.TabSets.TabStrip.TabWidthsAreCorrect = false;
            this.TabSets.TabStrip.RequestRedraw();
            return result;
        }

        public Tab Insert(int index)
        {
            Tab tab = new Tab(this);
            Tabs.Insert(index, tab);
            this.TabSets.TabStrip.TabWidthsAreCorrect = false;
            this.TabSets.TabStrip.RequestRedraw();
            return tab;
        }

        public void RemoveAt(int index)
        {
            Tab tab = this[index];
            // Clearing the selection before removal raises the selection events while the tab is
            // still in the list.
            if (SelectedTab == tab)
            {
                SelectedTab = null;
            }

            Tabs.RemoveAt(index);
            this.TabSets.TabStrip.TabWidthsAreCorrect = false;
            this.TabSets.TabStrip.RequestRedraw();
        }

        public void Remove(Tab Tab)
        {
            int tabIndex = IndexOf(Tab);
            if (tabIndex >= 0)
            {
                RemoveAt(tabIndex);
            }
        }

        public int IndexOf(Tab Tab)
        {
            return Tabs.IndexOf(Tab);
        }

        public int IndexOfTabText(string TabText)
        {
            for (int i = 0; i < Count; i++)
            {
                Tab Tab = this[i];

                // Returns the first match; string == compares ordinally and case-sensitively.
                if (Tab.Text == TabText)
                {
                    return i;
                }
            }

            return -1; // indicates that it was not found
        }

        public void Clear()
        {
            // Each tab goes through RemoveAt, so the selection is cleared with its events, and the
            // tab widths and a redraw are requested.
            while (Count > 0)
            {
                RemoveAt(0);
            }
        }

        public void ChangeTabIndex(int SourceIndex, int DestIndex)
        {
            if (SourceIndex != DestIndex)
            {
                // After the removal, later indices shift down by one, so DestIndex counts
                // positions in the shortened list. Moving index 1 to 3 in A,B,C,D gives A,C,D,B.
                Tab tab = Tabs[SourceIndex];
                Tabs.RemoveAt(SourceIndex);
                Tabs.Insert(DestIndex, tab);
            }

            // Widths and a redraw are requested even when the two indices are equal.
            this.TabSets.TabStrip.TabWidthsAreCorrect = false;
            this.TabSets.TabStrip.RequestRedraw();
        }

        public void SwapTabs(int Index1, int Index2)
        {
            Tab tab1 = Tabs[Index1];
            Tab tab2 = Tabs[Index2];

            Tabs[Index2] = tab1;
            Tabs[Index1] = tab2;
            // Only a redraw is requested here; the tab widths are not marked stale.
            this.TabSets.TabStrip.RequestRedraw();
        }

        public void CloseTabAndSelectAnotherIfNecessary(Tab Tab)
        {
            int tabIndex = IndexOf(Tab);
            if (tabIndex >= 0)
            {
                CloseTabAndSelectAnotherIfNecessary(tabIndex);
            }
        }

        public void CloseTabAndSelectAnotherIfNecessary(int TabIndex)
        {
            Tab tab = this[TabIndex];
            if (SelectedTab == tab)
            {
                RemoveAt(TabIndex);

                // After removal, the right-hand neighbour has moved into TabIndex. Closing the
                // selected tab at index 2 of three leaves two, so index 1 is chosen. Closing the
                // only tab gives -1, and nothing is selected.
                int tabIndexToSelect = TabIndex;
                if (TabIndex >= Count)
                {
                    tabIndexToSelect = Count - 1;
                }

                if (tabIndexToSelect >= 0)
                {
                    SelectedTab = this[tabIndexToSelect];
                }
            }
            else
            {
                // Closing an unselected tab leaves the selection unchanged.
                RemoveAt(TabIndex);
            }
        }

        public void ForceImmediateMoveCompletion()
        {
            for (int c = 0; c < this.Count; c++)
            {
                this[c].ForceImmediateMoveCompletion();
            }
        }

        /// <summary>
        /// The order of this list defines every index used by the members above.
        /// </summary>
        private List<Tab> Tabs = new List<Tab>();
    }
}
