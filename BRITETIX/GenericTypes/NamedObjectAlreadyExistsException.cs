/*
 * Exception thrown by NamedObjectList.Add when the name is already present; it derives from
 * InvalidOperationException, so handlers for that base type also catch it, and it adds only the
 * standard constructors.
 */
using System;

namespace BRITETIX.GenericTypes {

public class NamedObjectAlreadyExistsException : System.InvalidOperationException {
	public NamedObjectAlreadyExistsException()
	: base() {}

	public NamedObjectAlreadyExistsException(String message)
	: base(message) {}

	public NamedObjectAlreadyExistsException(String message, Exception innerException)
	: base(message, innerException) {}

	protected NamedObjectAlreadyExistsException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
	: base(info, context) {}
}

}
