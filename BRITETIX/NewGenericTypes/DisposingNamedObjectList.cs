/*
 * Adds disposal of contained values to NamedObjectList, reading each value by its sorted position
 * through get_Object. Disposing the list disposes the values but keeps the entries.
 */
using System;

namespace BRITETIX.NewGenericTypes
{
	public class DisposingNamedObjectList<T> : NamedObjectList<T>, IDisposable
	{
		public void Dispose()
		{
			DisposeOfAllDisposableItems();
		}

		public void DisposeOfAllDisposableItems()
		{
			// Dispose of all disposable items in the list:
			int Count = this.Count - 1;
			for (int i = 0; i <= Count; i ++)
			{
				T CurrentObject = get_Object(i);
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
				T CurrentObject = get_Object(i);
				if (CurrentObject is IDisposable)
				{
					// The base RemoveAt without flags only drops the entry and disposes nothing;
					// disposal happens here. i stays put because the next entry shifts into its
					// slot.
					RemoveAt(i);
					IDisposable Disposable = (IDisposable) CurrentObject;
					Disposable.Dispose();
				}
				else
					i ++;
			}
		}
	}
}
