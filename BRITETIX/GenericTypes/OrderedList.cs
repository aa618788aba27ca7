/*
 * Keeps items in an inner List<T> sorted by a replaceable IComparer, inserting each new item at
 * its binary-search position so lookups stay logarithmic. Items that compare equal sit side by
 * side, and the index, occurrence and removal methods find the whole run by walking outward from
 * the binary-search hit. Flags decide whether equal items or the same reference twice are
 * accepted, and whether positional Insert and index assignment are refused or redirected to sorted
 * insertion. Reference methods scan either only the equal run or, with Slow, the whole list.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace BRITETIX.GenericTypes {
// this implementation assumes the user considers two objects of the same type 'equal' when that type's custom comparer implements some sort of 'equals' function; if that function is context-sensitive (eg, a membership-in-list test), then you'll get sorted items, but you might not get the ordering you were seeking


public class OrderedList<T> : IList<T> {
/// <summary>
/// Never null: both constructors and the Comparer setter fall back to Comparer&lt;T&gt;.Default.
/// </summary>
private IComparer<T> fComparer;
private List<T> List;
private bool allowDuplicateItems;
/// <summary>
/// Left false by both constructors, so a fresh list accepts equal items but throws when the very
/// same reference is added again; for value types ReferenceEquals compares separate boxes, so that
/// check never matches.
/// </summary>
private bool allowDuplicateReferences;
/// <summary>
/// False by default, so Insert and the index setter throw InvalidOperationException.
/// </summary>
private bool ignoreIndexWhereItsInappropriate;

#region IList<T> members - collection
public bool IsReadOnly {
	get {
		return false;
	}
}

public int Count {
	get {
		return this.List.Count;
	}
}
#endregion

#region IList<T> members - Items
public T this[int index] {
	get {
		return this.List[index];
	}
	set {
	  // With the flag set, the value goes to its sorted position, not to index. Where Add refuses
	  // the value, the old item is put back.
	  if (ignoreIndexWhereItsInappropriate) {
			T OldItem = List[index];
			RemoveAt(index);
			try {
				Add(value);
			} catch {
				// The old item goes back at the index it came from, which keeps the order because
				// it was sorted there before.
				List.Insert(index, OldItem);
				throw;
			}
		} else {
	  	throw new System.InvalidOperationException("Setting an item at a specific index in an OrderedList is not permitted.");
	  }
	}
}
#endregion

private bool ItemsAreEqual(T a, T b) {
	return this.Comparer.Compare(a, b) == 0;
}

public OrderedList() : base() {
	this.List = new List<T>();
  allowDuplicateItems = true;
  // assign the default comparer
	fComparer = System.Collections.Generic.Comparer<T>.Default;
}

public OrderedList(IComparer<T> AComparer) {
	this.List = new List<T>();
  allowDuplicateItems = true;
	if (AComparer != null)
	  fComparer = AComparer;
	else
	  fComparer = System.Collections.Generic.Comparer<T>.Default;
}

public void Add(T ItemToAdd) {
	Add(ItemToAdd, false);
}

public void Add(T ItemToAdd, bool Slow) {
  // BinarySearch returns the index of some equal item, not necessarily the first, or the
  // complement of the insertion point when none is equal.
  int index = BinarySearch(ItemToAdd);
  if (index >= 0) {
    if (!allowDuplicateItems)
  	  throw new System.InvalidOperationException("Adding duplicate items to this OrderedList is not permitted.");
    // Runs only after an equal item was found; without Slow the reference is sought only within
    // the run of equal items.
    if (!allowDuplicateReferences)
      if (IndexOfObjectReference(ItemToAdd, Slow) >= 0)
        throw new System.InvalidOperationException("Adding duplicate object references to this OrderedList is not permitted.");
    // Inserting at the hit index places the new item just before that equal item, which keeps the
    // list sorted.
    List.Insert(index, ItemToAdd);
  }
  else {
    // XOR with -1 is the bitwise complement: a search result of -3 gives insertion point 2.
    index = index ^ -1;
    List.Insert(index, ItemToAdd);
  }
}

public System.Collections.ObjectModel.ReadOnlyCollection<T> AsReadOnly() {
  // The wrapper reads through this list, so it reflects later changes.
  return new System.Collections.ObjectModel.ReadOnlyCollection<T>(this);
}

public int BinarySearch(T ItemToFind) {
	return this.List.BinarySearch(ItemToFind, this.Comparer);
}

public void Clear() {
	this.List.Clear();
}

public bool Contains(T ItemToLookFor) {
	return this.BinarySearch(ItemToLookFor) >= 0;
}

public void CopyTo(T[] AnArray) {
	this.List.CopyTo(AnArray);
}

public void CopyTo(T[] AnArray, Int32 DestinationIndex) {
	this.List.CopyTo(AnArray, DestinationIndex);
}

public void CopyTo(Int32 SourceIndex, T[] AnArray, int DestinationIndex, Int32 _Count) {
	this.List.CopyTo(SourceIndex, AnArray, DestinationIndex, _Count);
}

public IEnumerator<T> GetEnumerator() {
	// The enumerator reads items through this list's indexer and makes no version check, so
	// changing the list while enumerating does not throw.
	return new OrderedListEnumerator<T>(this);
}

IEnumerator IEnumerable.GetEnumerator() {
	return GetEnumerator_();
}

public IEnumerator GetEnumerator_() {
	return new OrderedListEnumerator<T>(this);
}

public Int32 IndexOf(T ItemToFind) {
  int Index = this.BinarySearch(ItemToFind);
  if (Index < 0) {
  	Index = -1;
    return Index;
  }
  // The search may land anywhere inside a run of equal items, so stepping back finds the first: in
  // [1, 2, 2, 2, 3] a hit at index 2 for 2 walks back to index 1. The walk is linear in the run's
  // length.
  while ((Index >= 1) && (ItemsAreEqual(List[Index - 1], ItemToFind)))
  	Index--;
	return Index;
}

public Int32 LastIndexOf(T ItemToFind) {
  int Index = this.BinarySearch(ItemToFind);
  if (Index < 0) {
  	Index = -1;
    return Index;
  }
  while ((Index + 1 < this.List.Count) && (ItemsAreEqual(List[Index + 1], ItemToFind)))
  	Index++;
	return Index;
}

/// <summary>
/// LastIndex briefly holds the search hit, then both ends are widened over the equal run; both are
/// -1 when nothing is equal.
/// </summary>
public void FirstAndLastIndexOf(T ItemToFind, out Int32 FirstIndex, out Int32 LastIndex) {
	LastIndex = this.BinarySearch(ItemToFind);
	if (LastIndex < 0) {
		FirstIndex = -1;
		LastIndex = -1;
		return;
	}
  FirstIndex = LastIndex;
  while ((FirstIndex >= 1) && (ItemsAreEqual(List[FirstIndex - 1], ItemToFind)))
  	FirstIndex = FirstIndex - 1;
	while ((LastIndex + 1 < this.List.Count) && (ItemsAreEqual(List[LastIndex + 1], ItemToFind)))
  	LastIndex = LastIndex + 1;
}

public Int32 IndexOfObjectReference(T ItemToFind, [System.Runtime.InteropServices.DefaultParameterValueAttribute(false)]  bool Slow) {
  int FirstIndex, LastIndex;
  // Slow scans every item, which finds the reference even when it does not sit among items that
  // compare equal to it; on an empty list the range is 0 to -1 and the loop never runs.
  if (Slow) {
  	FirstIndex = 0;
  	LastIndex = this.Count - 1;
  } else
    this.FirstAndLastIndexOf(ItemToFind, out FirstIndex, out LastIndex);
  if (FirstIndex < 0)
    return -1;
  for (int i = FirstIndex; i <= LastIndex; i++)
  	if (Object.ReferenceEquals(ItemToFind, List[i]))
  	  return i;
  return -1;
}

public Int32 LastIndexOfObjectReference(T ItemToFind, [System.Runtime.InteropServices.DefaultParameterValueAttribute(false)]  bool Slow) {
  int FirstIndex, LastIndex;
  if (Slow) {
  	FirstIndex = 0;
  	LastIndex = this.Count - 1;
  } else
    FirstAndLastIndexOf(ItemToFind, out FirstIndex, out LastIndex);
  if (FirstIndex < 0)
    return -1;
  for (int i = LastIndex; i >= FirstIndex; i--)
  	if (Object.ReferenceEquals(ItemToFind, List[i]))
  	  return i;
  return -1;
}

public void FirstAndLastIndexOfObjectReference(T ItemToFind, out Int32 FirstIndex, out Int32 LastIndex, [System.Runtime.InteropServices.DefaultParameterValueAttribute(false)]  bool Slow) {
  int SearchFirstIndex, SearchLastIndex;
  if (Slow) {
    SearchFirstIndex = 0;
    SearchLastIndex = Count - 1;
  } else
	  FirstAndLastIndexOf(ItemToFind, out SearchFirstIndex, out SearchLastIndex);
  FirstIndex = -1;
  LastIndex = -1;
  if (SearchFirstIndex < 0)
    return;
  for (int i = SearchFirstIndex; i <= SearchLastIndex; i++)
  	if (Object.ReferenceEquals(ItemToFind, List[i])) {
  	  FirstIndex = i;
    	break;
    }
  LastIndex = FirstIndex;
  if (FirstIndex == -1)
    return;
  // The backward search stops above FirstIndex, so with a single occurrence LastIndex stays equal
  // to FirstIndex.
  for (int i = SearchLastIndex; i >= FirstIndex + 1; i--)
  	if (Object.ReferenceEquals(ItemToFind, List[i])) {
  	  LastIndex = i;
    	break;
    }
}

public void Insert(int index, T ItemToInsert) {
	if (ignoreIndexWhereItsInappropriate) {
		// The requested index is ignored; the item goes to its sorted position.
		Add(ItemToInsert);
	} else {
  	throw new System.InvalidOperationException("Inserting at a specific index in an OrderedList is not permitted.");
  }
}

public Int32 OccurrenceCount(T ItemToCount) {
	int FirstIndex = this.BinarySearch(ItemToCount);
  if (FirstIndex < 0)
  	return 0;
  int Index = FirstIndex;
  while ((Index >= 1) && (ItemsAreEqual(List[Index - 1], ItemToCount)))
  	Index--;
  int LastIndex = FirstIndex;
  while ((LastIndex + 1 < this.List.Count) && (ItemsAreEqual(List[LastIndex + 1], ItemToCount)))
  	LastIndex++;
	// For [1, 2, 2, 3] counting 2 gives first 1 and last 2, so 2 - 1 + 1 = 2.
	return LastIndex - Index + 1;
}

public Boolean Remove(T ItemToRemove) {
	// Removes the first item that compares equal, which need not be the same reference as the
	// argument.
	int FirstIndex = IndexOf(ItemToRemove);
  bool Result = FirstIndex >= 0;
  if (Result) {
  	List.RemoveAt(FirstIndex);
  }
  return Result;
}

public Int32 RemoveAllOccurrences(T ItemToRemove) {
	int FirstIndex, LastIndex;
  FirstAndLastIndexOf(ItemToRemove, out FirstIndex, out LastIndex);
  if (FirstIndex < 0)
  	return 0;
 	// The run is contiguous, so one RemoveRange drops it: first 1 and last 3 remove 3 items.
 	int Count = LastIndex + 1 - FirstIndex;
  List.RemoveRange(FirstIndex, Count);
  return Count;
}

public void RemoveAt(Int32 index) {
	this.List.RemoveAt(index);
}

public Boolean RemoveOneOccurrence(T ItemToRemove) {
	// Removes whichever equal item the search hits, skipping the walk to the first one that Remove
	// does.
	int Index = this.BinarySearch(ItemToRemove);
  bool Result = Index >= 0;
  if (Result)
  	this.List.RemoveAt(Index);
  return Result;
}

public Int32 RemoveAllObjectReferences(T ItemToRemove, [System.Runtime.InteropServices.DefaultParameterValueAttribute(false)]  bool Slow) {
  int FirstIndex, LastIndex;
  if (Slow) {
  	FirstIndex = 0;
  	LastIndex = this.Count - 1;
  } else
    this.FirstAndLastIndexOf(ItemToRemove, out FirstIndex, out LastIndex);
  int Count = 0;
  if (FirstIndex < 0)
    return Count;
  // Walking downward means each removal only shifts items already visited.
  for (int i = LastIndex; i >= FirstIndex; i--)
  	if (Object.ReferenceEquals(ItemToRemove, List[i])) {
  		List.RemoveAt(i);
		  Count++;
    }
  return Count;
}

public void Sort() {
  // List.Sort is not stable, so items that compare equal may change their relative order.
  List.Sort(this.Comparer);
}

public Int32 Capacity {
  get {
  	return List.Capacity;
  }
  set {
    List.Capacity = value;
  }
}

public Boolean AllowDuplicateItems {
  get {
  	return allowDuplicateItems;
  }
  set {
    allowDuplicateItems = value;
  }
}

public Boolean AllowDuplicateReferences {
  get {
  	return allowDuplicateReferences;
  }
  set {
    allowDuplicateReferences = value;
  }
}

public Boolean IgnoreIndexWhereItsInappropriate {
  get {
  	return ignoreIndexWhereItsInappropriate;
  }
  set {
    ignoreIndexWhereItsInappropriate = value;
  }
}

public IComparer<T> Comparer {
  get {
  	return fComparer;
  }
  set {
	  if (value != null)
	    fComparer = value;
	  else
	    fComparer = System.Collections.Generic.Comparer<T>.Default;
	  // Changing the comparer re-sorts the existing items at once, so later binary searches use
	  // the new order.
	  this.Sort();
  }
}
}

}
