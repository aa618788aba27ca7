/*
 * Pairs a name with a value. NamedObjectList keeps these pairs in name order, and only Name takes
 * part in comparisons.
 */
using System;

namespace BRITETIX.NewGenericTypes
{
	internal class NamedObject<T>
	{
		// Private data:
		
		private string name;
		private T _object;

		// Public properties:

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}
		public T Object
		{
			get
			{
				return _object;
			}
            set
            {
				_object = value;
            }
		}
	}
}
