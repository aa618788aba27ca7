/*
 * Adds disposal of IDisposable values to NamedObjectList. Dispose runs the non-removing pass, so
 * names and entries stay in the list, while the removing pass takes each disposable entry out by
 * index before disposing it.
 */
using System;

namespace BRITETIX.GenericTypes {
public class DisposingNamedObjectList<T> : NamedObjectList<T>, IDisposable {

public void DisposeOfAllDisposableItems() {
	T item;
	for (int i = 0; i < this.Count; i++) {
		item = this.get_Object(i);
		if (item is IDisposable)
			((IDisposable)item).Dispose();
	}
}

public void DisposeOfAllDisposableItemsAndRemoveThemFromList() {
	int i = 0;
	while(i < this.Count) {
		T item = this.get_Object(i);
		if (item is IDisposable) {
			this.RemoveAt(i);
			((IDisposable)item).Dispose();
		} else
			i++;
	}
}

#region IDisposable Members
public void Dispose() {
	DisposeOfAllDisposableItems();
}
#endregion
}

}
