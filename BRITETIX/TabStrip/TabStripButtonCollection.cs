using System;
using System.Collections.Generic;

namespace BRITETIX.TabStrip
{
	/// <summary>
	/// A collection of TabStripButton
	/// </summary>
	public class TabStripButtonCollection : IDisposable
	{
		/********
		* Fields
		********/

		List<TabStripButton> ButtonList = new List<TabStripButton>();
		private TabStrip tabStrip;

		/************
		* Properties
		************/

		/// <summary>
		/// The TabStrip that owns this collection
		/// </summary>
		public TabStrip TabStrip
		{
			get { return tabStrip; }
		}

		/// <summary>
		/// The number of buttons in the collection
		/// </summary>
		public int Count
		{
			get { return ButtonList.Count; }
		}

		/// <summary>
		/// A button in this collection
		/// </summary>
		public TabStripButton this[int index]
		{
			get { return ButtonList[index]; }
		}

		/// <summary>
		/// Remove a button from this collection
		/// </summary>
		/// <param name="index">The button to remove</param>
		public void RemoveAt(int index)
		{
			// The button leaves the list before it is disposed, so the collection never holds a
			// disposed button.
			TabStripButton button = ButtonList[index];
			ButtonList.RemoveAt(index);
			button.Dispose();
		}

		/// <summary>
		/// Remove all buttons from this collection
		/// </summary>
		public void Clear()
		{
			// Each pass removes and disposes the first button. An empty collection does nothing.
			while (Count > 0)
				RemoveAt(0);
		}

		/// <summary>
		/// Create a collection of tab strip buttons
		/// </summary>
		public TabStripButtonCollection(TabStrip _TabStrip)
		{
			tabStrip = _TabStrip;
		}

		/// <summary>
		/// Dispose of this collection
		/// </summary>
		/// <param name="disposing">True if the caller has called dispose.</param>
		protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Our caller called Dispose.
				Clear();
			}
		}

		/// <summary>
		/// Dispose of this collection
		/// </summary>
		public void Dispose()
		{
			// Run the Dispose code
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Add a button to this collection
		/// </summary>
		/// <param name="upFilename">The up button image</param>
		/// <param name="mouseDownFilename">The mousedown button image</param>
		/// <param name="overFilename">The over button image</param>
		/// <param name="downFilename">The down button image or null</param>
		/// <param name="disabledFilename">The disabled button image or null</param>
		/// <returns>The index of the newly added button</returns>
		public int Add(string upFilename, string mouseDownFilename, string overFilename, string downFilename, string disabledFilename)
		{
			// Taken before the add, this is the new button's index once it is appended.
			int rVal = ButtonList.Count;
			// The constructor already requests a redraw through this collection's TabStrip, before
			// any picture is loaded.
			TabStripButton button = new TabStripButton(this);
			try
			{
				button.LoadBitmap(ref button.upBitmap, upFilename);
				button.LoadBitmap(ref button.mouseDownBitmap, mouseDownFilename);
				button.LoadBitmap(ref button.overBitmap, overFilename);
				button.LoadBitmap(ref button.downBitmap, downFilename);
				button.LoadBitmap(ref button.disabledBitmap, disabledFilename);
				ButtonList.Add(button);
			}
			catch
			{
				// A failed load disposes the pictures loaded so far. The button is never added, so
				// Count is unchanged.
				button.Dispose();
				throw;
			}
			return rVal;
		}

		/// <summary>
		/// Add a button to this collection
		/// </summary>
		/// <param name="upFilename">The up button image</param>
		/// <param name="mouseDownFilename">The mousedown button image</param>
		/// <param name="overFilename">The over button image</param>
		/// <returns>The index of the newly added button</returns>
		public int Add(string upFilename, string mouseDownFilename, string overFilename)
		{
			// Without down and disabled pictures, those states show the up picture.
			return Add(upFilename, mouseDownFilename, overFilename, null, null);
		}
	}
}
