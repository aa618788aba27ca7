/*
 * Maps string names to values of type T by keeping NamedObject pairs in an OrderedList sorted by
 * name, so name lookups are binary searches while value lookups are linear scans. The inner list
 * refuses a second entry whose name compares equal, and Add checks first so it can throw
 * NamedObjectAlreadyExistsException instead. Removal, Clear and SetItem can optionally dispose the
 * removed value, and can skip that disposal while the same value is still held under another name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BRITETIX.GenericTypes {
// this generic list holds named items of type T
public class NamedObjectList<T> {
	
/// <summary>
/// Sorted by NameComparer; every index taken or returned by this class is a position in that sorted
/// order, so indexes shift whenever an entry is added or removed.
/// </summary>
private OrderedList<NamedObject<T>> List;
	
public IComparer<String> NameComparer {
	set {
		fNameComparer = value;
		// Setting the inner list's Comparer also re-sorts the entries already stored, so a new
		// comparer applies to them at once.
		List.Comparer = new NamedObjectComparer<T>(value);
	}
	get {
		return fNameComparer;
	}
}
private IComparer<String> fNameComparer;

public String get_Name(int Index) {
	return List[Index].Name;
}
public T get_Object(int Index) {
	return List[Index].Object;
}
public T this [string _Name] {
	get {
		int index = IndexOf(_Name);
		// In release builds this assertion is absent, and a missing name passes a negative index
		// to the inner list, which then throws ArgumentOutOfRangeException.
		Debug.Assert(index >= 0, "(index >= 0)");
		return this.get_Object(index);
	}
}

public NamedObjectList() : base() {
	List = new OrderedList<NamedObject<T>>();
	List.AllowDuplicateItems = false;
	// With AllowDuplicateItems false, OrderedList.Add throws on an equal name before it reaches
	// the reference check, so this setting does not affect adds.
	List.AllowDuplicateReferences = true;
	// Names compare ordinally ignoring case, so "Key" and "KEY" name the same entry.
	NameComparer = StringComparer.OrdinalIgnoreCase;
}

public void Add(string _Name, T ObjectToAdd) {
	int index = IndexOf(_Name);
	if (index < 0) {
		NamedObject<T> NameAndObject = new NamedObject<T>();
		NameAndObject.Name = _Name;
		NameAndObject.Object = ObjectToAdd;
	  List.Add(NameAndObject);
	} else
	  throw new NamedObjectAlreadyExistsException("An object with this name (\"" + _Name + "\") already exists in the list.");
}

public void Clear() {
	Clear(false);
}

public void Clear(bool DisposeOfObjectsThatSupportIDisposable) {
	if (DisposeOfObjectsThatSupportIDisposable) {
		// Removing from the end with the omit flag set disposes a shared value once: for entries 0
		// and 2 holding the same object, entry 2 is removed undisposed since entry 0 still holds
		// it, then entry 0 is removed and disposed.
		while (this.Count > 0)
			RemoveAt(this.Count - 1, true, true);
	} else
	  List.Clear();
}

public void Remove(string _Name, bool DisposeOfObjectIfItSupportsIDisposable, bool OmitObjectDisposalIfItExistsElsewhereInTheList) {
	int index = IndexOf(_Name);
	if (index >= 0) {
 	  RemoveAt(index, DisposeOfObjectIfItSupportsIDisposable, OmitObjectDisposalIfItExistsElsewhereInTheList);
	}
}

public void Remove(string _Name, bool DisposeOfObjectIfItSupportsIDisposable) {
	Remove(_Name, DisposeOfObjectIfItSupportsIDisposable, false);
}

public void Remove(string _Name) {
	Remove(_Name, false, false);
}

/// <summary>
/// Disposal runs before the entry is taken out, so the omit check excludes Index itself; matching
/// uses Object.Equals, so an equal but distinct value held under another name also suppresses
/// disposal.
/// </summary>
public void RemoveAt(int Index, bool DisposeOfObjectIfItSupportsIDisposable, bool OmitObjectDisposalIfItExistsElsewhereInTheList) {
	// the list may handle duplicate references, but we're going to clear the item, so we have to apply our own method of considering whether to dispose
	if (DisposeOfObjectIfItSupportsIDisposable) {
		object DisposableObject = get_Object(Index);
		if (DisposableObject is IDisposable) {
			IDisposable ItemToDispose = (IDisposable) DisposableObject;
			if (OmitObjectDisposalIfItExistsElsewhereInTheList) {
				  if (IndexOfObjectExcludingIndex(((T)DisposableObject), Index) < 0)
				    ItemToDispose.Dispose();
			} else
				  ItemToDispose.Dispose();
		}
	}
	List.RemoveAt(Index);
}

public void RemoveAt(int Index, bool DisposeOfObjectIfItSupportsIDisposable) {
	RemoveAt(Index, DisposeOfObjectIfItSupportsIDisposable, false);
}

public void RemoveAt(int Index) {
	RemoveAt(Index, false, false);
}

/// <summary>
/// Returns the raw BinarySearch result: a negative value is the complement of the insertion point,
/// not always -1; with names "a" and "c", IndexOf("b") is -2.
/// </summary>
public int IndexOf(String _Name) {
	NamedObject<T> NamedObjectToCompare = new NamedObject<T>();
	NamedObjectToCompare.Name = _Name;
	return List.BinarySearch(NamedObjectToCompare);
}

public int IndexOfObject(T ObjectToFind) {
	NamedObject<T> Item;
	for (int index = 0; index < List.Count; index++) {
		Item = List[index];
		if (Object.Equals(ObjectToFind, Item.Object))
			return index;
	}
	return -1;
}

public int IndexOfObjectExcludingIndex(T ObjectToFind, int Index) {
	NamedObject<T> Item;
	for (int index = 0; index < List.Count; index++) {
	  if (index != Index) {
		  Item = List[index];
		  if (Object.Equals(ObjectToFind, Item.Object))
			  return index;
	  }
	}
	return -1;
}

/// <summary>
/// Replacing removes the old entry, possibly disposing its value, then adds the new pair at its
/// sorted position, so the entry's index can change; with no existing entry the pair is simply
/// added.
/// </summary>
public void SetItem(string _Name, T _Object, bool DisposeOfOldObjectWhereItemIsReplacedAndSupportsIDisposable, bool OmitObjectDisposalIfItExistsElsewhereInTheList) {
	NamedObject<T> NameAndObject = new NamedObject<T>();  
	NameAndObject.Name = _Name;
	NameAndObject.Object = _Object;
	int index = IndexOf(_Name);
	if (index >= 0)
		RemoveAt(index, DisposeOfOldObjectWhereItemIsReplacedAndSupportsIDisposable, OmitObjectDisposalIfItExistsElsewhereInTheList);
	List.Add(NameAndObject);
}

public void SetItem(string _Name, T _Object, bool DisposeOfOldObjectWhereItemIsReplacedAndSupportsIDisposable) {
	SetItem(_Name, _Object, DisposeOfOldObjectWhereItemIsReplacedAndSupportsIDisposable, false);
}

public void SetItem(string _Name, T _Object) {
	SetItem(_Name, _Object, false);
}

public int Count {
	get {
		return List.Count;
	}
}

public int Capacity {
	get {
	  return List.Capacity;
	}
	set {
		List.Capacity = value;
	}
}
}

}
