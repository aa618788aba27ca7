/*
 * Keeps items in a private List<T> held in comparer order: each insert goes to the slot found by
 * binary search, and replacing the comparer re-sorts the list. Because equal items end up next to
 * each other, the first, last, count and removal methods widen a single search hit into a range.
 * allowDuplicateItems and allowDuplicateReferences decide what Add accepts.
 * ignoreIndexWhereItsInappropriate lets the IList Insert and indexer setter work by discarding the
 * index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;

namespace BRITETIX.NewGenericTypes
{
	public class OrderedList<T> : IList<T>
	{
		// Data members:

		bool allowDuplicateItems;
		/// <summary>
		/// Defaults to false, because neither constructor sets it. It is checked only when an equal
		/// item is already present.
		/// </summary>
		bool allowDuplicateReferences;
		/// <summary>
		/// Defaults to false, so Insert and the indexer setter throw until it is set.
		/// </summary>
		bool ignoreIndexWhereItsInappropriate;
		IComparer<T> comparer;
		List<T> List;

		// Constructors:

		public OrderedList()
		{
			List = new List<T>();
			allowDuplicateItems = true;
			comparer = Comparer<T>.Default;
		}

		public OrderedList(IComparer<T> AComparer)
		{
			List = new List<T>();
			allowDuplicateItems = true;
			if (AComparer == null)
				comparer = Comparer<T>.Default;
			else
				comparer = AComparer;
		}

		// Public methods:

		public void Add(T ItemToAdd)
		{
			Add(ItemToAdd, false);
		}

		public void Add(T ItemToAdd, bool Slow)
		{
			// Example: for [2,5,9], adding 7 gets -3 here, and ~(-3) is 2, giving [2,5,7,9].
			int Index = BinarySearch(ItemToAdd);
			if (Index >= 0)
			{
				if (!allowDuplicateItems)
					throw new InvalidOperationException(
						"Adding duplicate items to this OrderedList is not permitted.");
				// Slow is passed on to IndexOfObjectReference, which then scans the whole list
				// instead of only the run of equal items.
				if (!allowDuplicateReferences &&
					IndexOfObjectReference(ItemToAdd, Slow) >= 0)
					throw new InvalidOperationException(
						"Adding duplicate object references to this OrderedList is not permitted.");
				// The item goes in before the hit. List<T>.BinarySearch may return any one of
				// several equal items, so the item's position among its equals is not fixed.
				List.Insert(Index, ItemToAdd);
			}
			else
			{
				Index = ~Index;
				List.Insert(Index, ItemToAdd);
			}
		}

		public ReadOnlyCollection<T> AsReadOnly()
		{
			// The wrapper is a read-only view over this list, not a copy.
			return new ReadOnlyCollection<T>(this);
		}

		public int BinarySearch(T ItemToFind)
		{
			return List.BinarySearch(ItemToFind, Comparer);
		}

		public void Clear()
		{
			List.Clear();
		}

		public bool Contains(T ItemToLookFor)
		{
			return (BinarySearch(ItemToLookFor) >= 0);
		}

		public void CopyTo(T[] AnArray)
		{
			List.CopyTo(AnArray);
		}
		
		public void CopyTo(T[] AnArray, int DestinationIndex)
		{
			List.CopyTo(AnArray, DestinationIndex);
		}

		public void CopyTo(int SourceIndex, T[] AnArray, int DestinationIndex, int _Count)
		{
			List.CopyTo(SourceIndex, AnArray, DestinationIndex, _Count);
		}

		public void FirstAndLastIndexOf(T ItemToFind, out int FirstIndex, out int LastIndex)
		{
			int FoundIndex = BinarySearch(ItemToFind);
			if (FoundIndex < 0)
			{
				FirstIndex = -1;
				LastIndex = -1;
				return;
			}
			FirstIndex = FoundIndex;
			// Starting from the hit, this widens outward to cover the whole run of equal items.
			while (FirstIndex >= 1 && ItemsAreEqual(List[FirstIndex - 1], ItemToFind))
				FirstIndex --;
			LastIndex = FoundIndex;
			while (LastIndex + 1 < List.Count && ItemsAreEqual(List[LastIndex + 1], ItemToFind))
				LastIndex ++;
		}

		public void FirstAndLastIndexOfObjectReference(T ItemToFind,
			out int FirstIndex, out int LastIndex,
			[DefaultParameterValue(false)] bool Slow)
		{
			int TempFirstIndex, TempLastIndex;
			// Slow scans every index. The fast path only scans the run of equal items, which holds
			// the reference only if the comparer reports an object as equal to itself.
			if (Slow)
			{
				TempFirstIndex = 0;
				TempLastIndex = this.Count - 1;
			}
			else // not Slow
				FirstAndLastIndexOf(ItemToFind, out TempFirstIndex, out TempLastIndex);
			FirstIndex = -1;
			LastIndex = -1;
			if (TempFirstIndex < 0)
				return;
			for (int i = TempFirstIndex; i <= TempLastIndex; i ++)
			{
				if (ReferenceEquals(ItemToFind, List[i]))
				{
					FirstIndex = i;
					break;
				}
			}
			LastIndex = FirstIndex;
			if (FirstIndex == -1)
				return;
			// Scanning back from the end finds the last match. If no later match exists, LastIndex
			// stays equal to FirstIndex.
			for (int i = TempLastIndex; i > FirstIndex; i --)
			{
				if (ReferenceEquals(ItemToFind, List[i]))
				{
					LastIndex = i;
					return;
				}
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			return new OrderedListEnumerator<T>(this);
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return new OrderedListEnumerator<T>(this);
		}

		public int IndexOf(T ItemToFind)
		{
			int Index = BinarySearch(ItemToFind);
			if (Index < 0)
				return -1;
			// This walks back so that the first of several equal items is returned.
			while (Index >= 1 && ItemsAreEqual(
				List[Index - 1], ItemToFind))
				Index --;
			return Index;
		}

		public int IndexOfObjectReference(T ItemToFind,
			[DefaultParameterValue(false)] bool Slow)
		{
			int FirstIndex, LastIndex;
			if (Slow)
			{
				FirstIndex = 0;
				LastIndex = this.Count - 1;
			}
			else // not Slow
				FirstAndLastIndexOf(ItemToFind, out FirstIndex, out LastIndex);
			if (FirstIndex < 0)
				return -1;
			for (int i = FirstIndex; i <= LastIndex; i ++)
			{
				if (ReferenceEquals(ItemToFind, List[i]))
					return i;
			}
			return -1;
		}

		public void Insert(int index, T ItemToInsert)
		{
			if (!ignoreIndexWhereItsInappropriate)
				throw new InvalidOperationException(
				"Inserting at a specific index in an OrderedList is not permitted.");
			// The index is discarded, and the item goes to its sorted position.
			Add(ItemToInsert);
		}

		private bool ItemsAreEqual(T a, T b)
		{
			return (Comparer.Compare(a, b) == 0);
		}

		public int LastIndexOf(T ItemToFind)
		{
			int Index = BinarySearch(ItemToFind);
			if (Index < 0)
				return -1;
			while (Index + 1 < List.Count && ItemsAreEqual(List[Index + 1], ItemToFind))
				Index ++;
			return Index;
		}

		public int LastIndexOfObjectReference(T ItemToFind,
			[DefaultParameterValue(false)] bool Slow)
		{
			int FirstIndex, LastIndex;
			if (Slow)
			{
				FirstIndex = 0;
				LastIndex = this.Count - 1;
			}
			else // not Slow
				FirstAndLastIndexOf(ItemToFind, out FirstIndex, out LastIndex);
			if (FirstIndex < 0)
				return -1;
			for (int i = LastIndex; i >= FirstIndex; i --)
			{
				if (ReferenceEquals(ItemToFind, List[i]))
					return i;
			}
			return -1;
		}

		public int OccurrenceCount(T ItemToCount)
		{
			int Index = BinarySearch(ItemToCount);
			if (Index < 0)
				return 0;
			int FirstIndex = Index;
			while (FirstIndex >= 1 && ItemsAreEqual(List[FirstIndex - 1], ItemToCount))
				FirstIndex --;
			int LastIndex = Index;
			while (LastIndex + 1 < List.Count && ItemsAreEqual(List[LastIndex + 1], ItemToCount))
				LastIndex ++;
			// Example: if equal items fill indexes 2 to 4, the result is 4 - 2 + 1 = 3.
			return LastIndex - FirstIndex + 1;
		}

		public bool Remove(T ItemToRemove)
		{
			// This removes the first equal item, which need not be the same reference as
			// ItemToRemove.
			int Index = IndexOf(ItemToRemove);
			bool Result = (Index >= 0);
			if (Result)
				List.RemoveAt(Index);
			return Result;
		}

		public int RemoveAllObjectReferences(T ItemToRemove,
			[DefaultParameterValue(false)] bool Slow)
		{
			int FirstIndex, LastIndex;
			if (Slow)
			{
				FirstIndex = 0;
				LastIndex = this.Count - 1;
			}
			else // not Slow
				FirstAndLastIndexOf(ItemToRemove, out FirstIndex, out LastIndex);
			int Result = 0;
			if (FirstIndex < 0)
				return Result;
			// Going backwards means each removal shifts only indexes that have already been
			// visited.
			for (int i = LastIndex; i >= FirstIndex; i --)
			{
				if (ReferenceEquals(ItemToRemove, List[i]))
				{
					List.RemoveAt(i);
					Result ++;
				}
			}
			return Result;
		}

		public int RemoveAllOccurrences(T ItemToRemove)
		{
			int FirstIndex, LastIndex;
			FirstAndLastIndexOf(ItemToRemove, out FirstIndex, out LastIndex);
			if (FirstIndex < 0)
				return 0;
            // Example: FirstIndex 3 and LastIndex 5 remove 3 items.
            int Count = LastIndex + 1 - FirstIndex;
			List.RemoveRange(FirstIndex, Count);
			return Count;
		}

		public void RemoveAt(int index)
		{
			List.RemoveAt(index);
		}

		public bool RemoveOneOccurrence(T ItemToRemove)
		{
			// This removes whichever equal item the search lands on.
			int Index = BinarySearch(ItemToRemove);
			bool Result = (Index >= 0);
			if (Result)
				List.RemoveAt(Index);
			return Result;
		}

		public void Sort()
		{
			List.Sort(Comparer);
		}

		// Public properties:

		public bool AllowDuplicateItems
		{
			get
			{
				return allowDuplicateItems;
			}
			set
			{
				allowDuplicateItems = value;
			}
		}

		public bool AllowDuplicateReferences
		{
			get
			{
				return allowDuplicateReferences;
			}
			set
			{
				allowDuplicateReferences = value;
			}
		}

		public int Capacity
		{
			get
			{
				return List.Capacity;
			}
			set
			{
				List.Capacity = value;
			}
		}

		public IComparer<T> Comparer
		{
			get
			{
				return comparer;
			}
			set
			{
				if (value == null)
					comparer = Comparer<T>.Default;
                else
				    comparer = value;
				// BinarySearch relies on the stored order matching the comparer, so the list is
				// re-sorted on every assignment, even when the same comparer is set again.
				Sort();
			}
		}

		public int Count
		{
			get
			{
				return List.Count;
			}
		}

		public bool IgnoreIndexWhereItsInappropriate
		{
			get
			{
				return ignoreIndexWhereItsInappropriate;
			}
			set
			{
				ignoreIndexWhereItsInappropriate = value;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				// The list accepts changes through Add and Remove, even though Insert and the
				// indexer setter depend on the flag.
				return false;
			}
		}

		public T this[int index]
		{
			get
			{
				return List[index];
			}
			set
			{
				if (ignoreIndexWhereItsInappropriate)
				{
					// The item is removed and then re-added so it lands in sorted position rather
					// than at index. Where Add refuses the value, the old item is put back.
					T OldItem = List[index];
					RemoveAt(index);
					try
					{
						Add(value);
					}
					catch
					{
						List.Insert(index, OldItem);
						throw;
					}
				}
				else
					throw new InvalidOperationException(
					"Setting an item at a specific index in an OrderedList is not permitted.");
			}
		}
	}
}
