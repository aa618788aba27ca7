/*
 * Exception type for sprite engine errors; each of the four standard constructors passes its
 * arguments unchanged to Exception and adds no state.
 */
using System;
using System.Runtime.Serialization;

namespace BRITETIX.SpriteEngine1
{
	public class SpriteEngineException : Exception
	{
		public SpriteEngineException()
		{
	}

		public SpriteEngineException(string message) : base(message)
		{
	}

		public SpriteEngineException(string message, Exception innerException) : base(message, innerException)
		{
	}

		/// <summary>
		/// Used when a serialized instance is rebuilt, letting the base class restore its stored
		/// data.
		/// </summary>
		protected SpriteEngineException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
	}
}

}
