/*
 * Stores each name and value as a NamedObject inside an OrderedList sorted by NameComparer that
 * refuses equal names, so every lookup by name is a binary search over that order. Integer
 * positions used by RemoveAt and by the Object and Name views are sorted positions, not insertion
 * order, and they can shift after any Add or SetItem. The three nested collections hold a
 * reference to this list and read through it, so they show its current contents.
 */
using System;
using System.Collections.Generic;

namespace BRITETIX.NewGenericTypes
{
	// This does a similar job to the .NET Framework's ListDictionary
	// class, except that this class does the following things:
	//
	// 1) It allows the use of custom name comparers.
	// 2) It gives you great control over disposal of any disposable
	//    objects that it contains.  By default it will leave existing
	//    objects alone when they're replaced, or when items are removed.
	//    When clearing the list, it can dispose of the contained
	//    objects; it looks to see whether there are duplicate
	//    references elsewhere in the list, and skips disposal if it
	//    finds one.
	// 3) It provides a property indexer that provides direct access
	//    to the value associated with a certain name.

	public class NamedObjectList<T>
	{
		// Data members:

		private ItemCollection item;
		private ObjectCollection _object;
		private NameCollection name;
		private IComparer<string> fNameComparer;
		private OrderedList<NamedObject<T>> List;

		// Properties:

		public ItemCollection Item
        {
            get
            {
                return item;
            }
        }
        public ObjectCollection Object
        {
            get
            {
                return _object;
            }
        }
		public NameCollection Name
		{
			get
			{
				return name;
			}
		}

		// Constructors:

		public NamedObjectList()
		{
			item = new ItemCollection(this);
            _object = new ObjectCollection(this);
            name = new NameCollection(this);
			// List must exist before NameComparer is assigned below, because that setter writes
			// List.Comparer.
			List = new OrderedList<NamedObject<T>>();
			// Names that compare equal under NameComparer cannot coexist. The same object may
			// still be stored under several names.
			List.AllowDuplicateItems = false;
			List.AllowDuplicateReferences = true;
			NameComparer = StringComparer.CurrentCulture;
		}

		// Internal methods:

        internal T get_Object(int Index)
        {
			return List[Index].Object;
        }

		internal string get_Name(int Index)
		{
			return List[Index].Name;
		}

		// Public methods:

		public void Add(string _Name, T ObjectToAdd)
		{
			// Checking first gives the caller NamedObjectAlreadyExistsException rather than the
			// plain InvalidOperationException that OrderedList.Add would throw for a duplicate.
			int Index = IndexOf(_Name);
			if (Index >= 0)
				throw new NamedObjectAlreadyExistsException(
					"An object with this name (\"" + _Name + "\") already exists in the list.");
			NamedObject<T> NamedObject = new NamedObject<T>();
			NamedObject.Name = _Name;
			NamedObject.Object = ObjectToAdd;
			List.Add(NamedObject);
		}

		public void Clear()
		{
			Clear(false);
		}

		public void Clear(bool DisposeOfObjectsThatSupportIDisposable)
		{
			if (DisposeOfObjectsThatSupportIDisposable)
			{
				// Entries are removed from the end with the omit flag on, so a shared object is
				// disposed once, when its last entry goes. Example: A and B both hold x. Removing
				// index 1 finds x at 0 and skips disposal; removing index 0 finds no other copy
				// and disposes x.
				while (Count > 0)
					RemoveAt(Count - 1, true, true);
			}
			else
				List.Clear();
		}

		public int IndexOf(string _Name)
		{
			// The probe carries only a name, which is all the comparer reads. A missing name gives
			// a negative result, the complement of its insertion point.
			NamedObject<T> NamedObject = new NamedObject<T>();
			NamedObject.Name = _Name;
			return List.BinarySearch(NamedObject);
		}

		public int IndexOfObject(T ObjectToFind)
		{
			int Count = List.Count;
			for (int i = 0; i < Count; i ++)
			{
				NamedObject<T> NamedObject = List[i];
				// object.Equals applies T's own Equals where it is overridden, so a distinct but
				// equal object counts as a match.
				if (object.Equals(ObjectToFind, NamedObject.Object))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// RemoveAt uses this to learn whether the same object also sits under another name.
		/// </summary>
		public int IndexOfObjectExcludingIndex(T ObjectToFind, int Index)
		{
			int Count = List.Count;
			for (int i = 0; i < Count; i ++)
			{
				if (i != Index)
				{
					NamedObject<T> NamedObject = List[i];
					if (object.Equals(ObjectToFind, NamedObject.Object))
						return i;
				}
			}
			return -1;
		}

		public void Remove(string _Name)
		{
			Remove(_Name, false, false);
		}

		public void Remove(string _Name,
			bool DisposeOfObjectIfItSupportsIDisposable)
		{
			Remove(_Name, DisposeOfObjectIfItSupportsIDisposable, false);
		}

		public void Remove(string _Name,
			bool DisposeOfObjectIfItSupportsIDisposable,
			bool OmitObjectDisposalIfItExistsElsewhereInTheList)
		{
			int Index = IndexOf(_Name);
			// A name that is not present is ignored, and nothing is removed or disposed.
			if (Index >= 0)
				RemoveAt(Index, DisposeOfObjectIfItSupportsIDisposable,
					OmitObjectDisposalIfItExistsElsewhereInTheList);
		}

		public void RemoveAt(int Index)
		{
			RemoveAt(Index, false, false);
		}

		public void RemoveAt(int Index, bool DisposeOfObjectIfItSupportsIDisposable)
		{
			RemoveAt(Index, DisposeOfObjectIfItSupportsIDisposable, false);
		}

		public void RemoveAt(int Index, bool DisposeOfObjectIfItSupportsIDisposable,
			bool OmitObjectDisposalIfItExistsElsewhereInTheList)
		{
			if (DisposeOfObjectIfItSupportsIDisposable)
			{
				// Disposal happens before removal, so if Dispose throws, the entry stays in the
				// list.
				object Object = get_Object(Index);
				if (Object is IDisposable)
				{
					IDisposable Disposable = (IDisposable) Object;
					bool OkToDispose = true;
					if (OmitObjectDisposalIfItExistsElsewhereInTheList)
					{
						if (IndexOfObjectExcludingIndex((T) Object, Index) >= 0)
							OkToDispose = false;
					}
					if (OkToDispose)
						Disposable.Dispose();
				}
			}
			List.RemoveAt(Index);
		}

		public void SetItem(string _Name, T _Object)
		{
			SetItem(_Name, _Object, false);
		}

		public void SetItem(string _Name, T _Object,
			bool DisposeOfOldObjectWhereItemIsReplacedAndSupportsIDisposable)
		{
			SetItem(_Name, _Object, DisposeOfOldObjectWhereItemIsReplacedAndSupportsIDisposable, false);
		}

		public void SetItem(string _Name, T _Object,
			bool DisposeOfOldObjectWhereItemIsReplacedAndSupportsIDisposable,
			bool OmitObjectDisposalIfItExistsElsewhereInTheList)
		{
			NamedObject<T> NamedObject = new NamedObject<T>();
			NamedObject.Name = _Name;
			NamedObject.Object = _Object;
			// The old entry must go before Add, since equal names are refused. The new entry then
			// lands in sorted position, which is where the old one was only if nothing else moved.
			int Index = IndexOf(_Name);
			if (Index >= 0)
				RemoveAt(Index, DisposeOfOldObjectWhereItemIsReplacedAndSupportsIDisposable,
					OmitObjectDisposalIfItExistsElsewhereInTheList);
			List.Add(NamedObject);
		}

		// Public properties:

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

		public int Count
		{
			get
			{
				return List.Count;
			}
		}

		public IComparer<string> NameComparer
		{
			get
			{
				return fNameComparer;
			}
			set
			{
				fNameComparer = value;
				// The OrderedList re-sorts its existing entries under the new comparer, so binary
				// searches stay valid.
				List.Comparer = new NamedObjectComparer<T>(value);
			}
		}

		// Child classes:

		public class ItemCollection
		{
			private NamedObjectList<T> outer;

			public ItemCollection(NamedObjectList<T> Outer)
			{
				outer = Outer;
			}

			public T this[string Name]
			{
				get
				{
					// A missing name gives a negative index, which the list indexer rejects with
					// an exception.
					int Index = outer.IndexOf(Name);
					return outer.Object[Index];
				}
			}

			public int Count
			{
				get
				{
					return outer.Count;
				}
			}
		}

		public class ObjectCollection
		{
			private NamedObjectList<T> outer;

			public ObjectCollection(NamedObjectList<T> Outer)
			{
				outer = Outer;
			}

			/// <summary>
			/// Positions follow name order, so index 0 is the value whose name sorts first.
			/// </summary>
			public T this[int index]
			{
				get
				{
					return outer.get_Object(index);
				}
			}

			public int Count
			{
				get
				{
					return outer.Count;
				}
			}
		}

		public class NameCollection
		{
			private NamedObjectList<T> outer;

			public NameCollection(NamedObjectList<T> Outer)
			{
				outer = Outer;
			}

			public string this[int index]
			{
				get
				{
					return outer.get_Name(index);
				}
			}

			public int Count
			{
				get
				{
					return outer.Count;
				}
			}
		}
	}
}
