/*
 * Describes file formats by a description and a list of extensions, and gets a sample format's
 * size from a native routine.
 */
using System.Collections.Generic;
using ManagedAudiere;


namespace ManagedAudiere
{
	public class FileFormatDesc
	{
		public string description;

		public List<string> extensions;
	}

	public partial class Audiere
	{
		public static int GetSampleSize(SampleFormat format)
		{
			// The enum cast keeps the integer value, so SF_S16 (1) is passed on as 1.
			return Module1.AdrGetSampleSize((audiere.SampleFormat)format);
		}
	}
}
