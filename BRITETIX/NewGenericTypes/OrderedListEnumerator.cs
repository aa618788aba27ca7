/*
 * Walks an OrderedList by position, starting at -1, and reads each item through the list's
 * indexer. Each step therefore sees the list as it is at that moment. Dispose does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BRITETIX.NewGenericTypes
{
	public class OrderedListEnumerator<T> :
		IEnumerator<T>, IEnumerator
	{
		// Data members:

		private int CurrentIndex;
		private OrderedList<T> List;

		// Constructors:

		public OrderedListEnumerator(OrderedList<T> AList)
		{
			List = AList;
			Reset();
		}

		// Public methods:

		public void Dispose()
		{
		}

		public bool MoveNext()
		{
			int NewIndex = CurrentIndex + 1;
			bool Result = (NewIndex < List.Count);
			// Example: with Count 2, the calls return true, true and false, leaving CurrentIndex
			// at 2. Later calls keep it at 2 and return false.
			if (CurrentIndex < List.Count)
				CurrentIndex = NewIndex;
			return Result;
		}

		public void Reset()
		{
			CurrentIndex = -1;
		}

		// Public properties:

		public T Current
		{
			get
			{
				return List[CurrentIndex];
			}
		}

		public object Current_
		{
			get
			{
				return List[CurrentIndex];
			}
		}

		object IEnumerator.Current
		{
			get
			{
				return List[CurrentIndex];
			}
		}
	}
}
