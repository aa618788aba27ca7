/*
 * NamedObjectList.Add throws this when the name is already present. It derives from
 * InvalidOperationException, so handlers for that type also catch it.
 */
using System;

namespace BRITETIX.NewGenericTypes
{
	public class NamedObjectAlreadyExistsException :
		System.InvalidOperationException
	{
		// Constructors:

		public NamedObjectAlreadyExistsException()
		{
		}

		public NamedObjectAlreadyExistsException(string message) :
			base(message)
		{
		}

        /// <summary>
        /// Lets the serialization runtime rebuild the exception from stored data.
        /// </summary>
        protected NamedObjectAlreadyExistsException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

		public NamedObjectAlreadyExistsException(string message,
			Exception innerException) :
			base(message, innerException)
		{
		}
	}
}
