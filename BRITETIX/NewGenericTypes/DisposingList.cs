/*
 * Extends List<T> so that disposing the list disposes each element that implements IDisposable
 * while leaving the elements in place. Dispose holds the list's monitor for the whole pass; a
 * second method both disposes such items and removes them.
 */
using System;
using System.Collections.Generic;

namespace BRITETIX.NewGenericTypes
{
	public class DisposingList<T> : List<T>, IDisposable
	{
		// Constructors:

		public DisposingList() : base()
		{
		}

		public DisposingList(IEnumerable<T> collection) : base(collection)
		{
		}

		public DisposingList(int capacity) : base(capacity)
		{
		}

		// Public methods:

		public void Dispose()
		{
			// The call to SuppressFinalize comes before the items are disposed, so it still
			// applies if one of them throws.
			GC.SuppressFinalize(this);
			LockedDisposeOfAllDisposableItems();
		}

		public void DisposeOfAllDisposableItems()
		{
			// Dispose of all disposable items in the list:
			int Count = this.Count - 1;
			for (int i = 0; i <= Count; i ++)
			{
				T CurrentObject = this[i];
				if (CurrentObject is IDisposable)
				{
					IDisposable Disposable = (IDisposable) CurrentObject;
					Disposable.Dispose();
				}
			}
		}

		public void DisposeOfAllDisposableItemsAndRemoveThemFromList()
		{
			int i = 0;
			while (i < Count)
			{
				T CurrentObject = this[i];
				if (CurrentObject is IDisposable)
				{
					// The item leaves the list before Dispose runs, so it is gone even if Dispose
					// throws. i is not advanced because the removal shifts the next item into slot
					// i.
					RemoveAt(i);
					IDisposable Disposable = (IDisposable) CurrentObject;
					Disposable.Dispose();
				}
				else
					i ++;
			}
		}

		// Protected methods:

		protected void LockedDisposeOfAllDisposableItems()
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				DisposeOfAllDisposableItems();
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}
	}
}
