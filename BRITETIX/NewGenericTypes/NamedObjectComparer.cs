/*
 * Orders NamedObject entries by Name alone, using the supplied string comparer, so entries with
 * equal names compare equal whatever their values.
 */
using System.Collections.Generic;

namespace BRITETIX.NewGenericTypes
{
	internal class NamedObjectComparer<T> : IComparer<NamedObject<T>>
	{
		// Data members:

		IComparer<string> nameComparer;

		// Constructors:

		public NamedObjectComparer(IComparer<string> ANameComparer)
		{
			nameComparer = ANameComparer;
		}

		
		// IComparer<NamedObject> implementation:

		public int Compare(NamedObject<T> x, NamedObject<T> y)
		{
			return nameComparer.Compare(x.Name, y.Name);
		}

		// Properties:

		public IComparer<string> NameComparer
		{
			get { return nameComparer; }
		}
	}
}
