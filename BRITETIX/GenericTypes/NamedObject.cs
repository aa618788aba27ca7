/*
 * Pairs a name with a value of type T, and orders such pairs by name alone through a supplied
 * string comparer, so the value never affects ordering; NamedObjectList keeps its entries sorted
 * with this comparer.
 */
using System;
using System.Collections.Generic;

namespace BRITETIX.GenericTypes {

class NamedObject<T> {
	private String FName;
	private T FObject;

	public NamedObject() {
	}

	public String Name {
		get {
			return FName;
		}
		set {
			FName = value;
		}
	}

	public T Object {
		get {
			return FObject;
		}
		set {
			FObject = value;
		}
	}
}

class NamedObjectComparer<T> : IComparer<NamedObject<T>> {
	private IComparer<String> fNameComparer;
  public NamedObjectComparer(IComparer<String> ANameComparer) {
	  fNameComparer = ANameComparer;
  }

	public Int32 Compare(NamedObject<T> x, NamedObject<T> y) {
	  return fNameComparer.Compare(x.Name, y.Name);
	}

	public IComparer<String> NameComparer {
		get {
			return fNameComparer;
		}
	}
}
}
