/*
 * Plain value types and enums for device names, a sample layout and file-format and sound-effect
 * choices.
 */
namespace ManagedAudiere
{
	public struct AudioDeviceDesc
	{
		public string name;
		public string description;
	}

	public struct SampleFormatData
	{
		public int channel_count;

		public int sample_rate;

		/// <summary>
		/// A default-initialised struct holds SF_U8, because that member is 0.
		/// </summary>
		public SampleFormat sample_format;
	}

	public enum FileFormat
	{
		FF_SPEEX = 7,
		FF_AIFF = 6,
		FF_MOD = 5,
		FF_MP3 = 4,
		FF_FLAC = 3,
		FF_OGG = 2,
		FF_WAV = 1,
		/// <summary>
		/// Zero is autodetect, so an unset FileFormat value means autodetect.
		/// </summary>
		FF_AUTODETECT = 0,
	}

	public enum SampleFormat
	{
		SF_S16 = 1,
		SF_U8 = 0,
	}

	public enum SoundEffectType
	{
		MULTIPLE = 1,
		SINGLE = 0,
	}
}
