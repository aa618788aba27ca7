/*
 * Extends List<T> so that disposing the list disposes every element that implements IDisposable,
 * while the elements stay in the list. Dispose locks on the list instance for that pass; the
 * public helpers take no lock. The removing variant takes each disposable item out before
 * disposing it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace BRITETIX.GenericTypes {

public class DisposingList<T> : List<T>, IDisposable {

protected void LockedDisposeOfAllDisposableItems() {
	System.Threading.Monitor.Enter(this);
	try {
		DisposeOfAllDisposableItems();
	} finally {
		System.Threading.Monitor.Exit(this);
	}
}

public void DisposeOfAllDisposableItems() {
	for (int i = 0; i < this.Count; i++) {
		T item = this[i];
		if (item is IDisposable)
			((IDisposable)item).Dispose();
	}
}

public void DisposeOfAllDisposableItemsAndRemoveThemFromList() {
	int i = 0;
	while(i < this.Count) {
		T item = this[i];
		if (item is IDisposable) {
			// The index is not advanced here because the next item has shifted down into position
			// i.
			this.RemoveAt(i);
			((IDisposable)item).Dispose();
		} else
			i++;
	}
}

#region IDisposable Members
public void Dispose() {
	GC.SuppressFinalize(this);
	LockedDisposeOfAllDisposableItems();
}
#endregion

public DisposingList() : base() {}

public DisposingList(int capacity) : base(capacity) {}

public DisposingList(System.Collections.Generic.IEnumerable<T> collection) : base(collection) {}

}

}
