/*
 * Walks an OrderedList by index through its indexer, starting before the first item after
 * construction or Reset. No version check is made, so changes to the list during enumeration do
 * not throw here.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;

namespace BRITETIX.GenericTypes {

public class OrderedListEnumerator<T> : IEnumerator<T> {  
private OrderedList<T> List;
private Int32 CurrentIndex;

public T Current {
	get {
		return this.List[this.CurrentIndex];
	}
}

object IEnumerator.Current {
	get {
		return List[CurrentIndex];
	}
}

public OrderedListEnumerator(OrderedList<T> AList) : base() {
	Debug.Assert(AList != null, "BRITETIX.GenericTypes.OrderedListEnumerator<T>.<Constructor>(AList: BRITETIX.GenericTypes.OrderedList<T>) precondition assigned(AList)");
  List = AList;
  Reset();
}

public Boolean MoveNext() {
	int NewIndex = this.CurrentIndex + 1;
	bool result = NewIndex < this.List.Count;
	// Once CurrentIndex reaches Count it stays there, so further MoveNext calls keep returning
	// false instead of pushing the index on.
	if (this.CurrentIndex < this.List.Count) // in case we've been mucking around with the list
    this.CurrentIndex = NewIndex;
	return result;
}

public void Reset() {
	this.CurrentIndex = -1;
}

public void Dispose() {
}
}
}
