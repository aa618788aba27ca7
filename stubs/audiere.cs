// Stand-in for the native audiere audio library (audiere.dll) that ManagedAudiere/ wraps.
// The native library is served by no registry here and the audio device is not rebuilt: this
// keeps the native side's state (devices, sound effects and their volume, pan, pitch shift and
// playing state) in unmanaged memory, recognises WAV (RIFF/WAVE) and Ogg (OggS) files when a
// sound effect is opened, and plays nothing: no sound is heard.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace audiere
{
	public enum SampleFormat
	{
		SF_U8 = 0,
		SF_S16 = 1,
	}

	public struct AudioDevice { private int Unused; }

	public struct SoundEffect
	{
		private float Volume;
		private float Pan;
		private float PitchShift;
		private int Playing;

		public void play() { Playing = 1; }
		public void stop() { Playing = 0; }
		public bool isPlaying() { return Playing != 0; }
		public float getVolume() { return Volume; }
		public void setVolume(float value) { Volume = value; }
		public float getPan() { return Pan; }
		public void setPan(float value) { Pan = value; }
		public float getPitchShift() { return PitchShift; }
		public void setPitchShift(float value) { PitchShift = value; }

		internal void Initialize()
		{
			Volume = 1f;
			Pan = 0f;
			PitchShift = 1f;
			Playing = 0;
		}
	}

	public struct CDDevice { private int Unused; }
	public struct File { private int Unused; }
	public struct LoopPointSource { private int Unused; }
	public struct MIDIDevice { private int Unused; }
	public struct MIDIStream { private int Unused; }
	public struct OutputStream { private int Unused; }
	public struct SampleBuffer { private int Unused; }
	public struct SampleSource { private int Unused; }
}

internal static unsafe class Module1
{
	internal static int AdrGetSampleSize(audiere.SampleFormat format)
	{
		switch (format)
		{
			case audiere.SampleFormat.SF_U8: return 1;
			case audiere.SampleFormat.SF_S16: return 2;
			default: return 0;
		}
	}

	/// <summary>
	/// "autodetect", "null" and "" open the silent output; any other device name fails (null).
	/// </summary>
	internal static audiere.AudioDevice* AdrOpenDevice(string name)
	{
		if (name != "autodetect" && name != "null" && name != "")
			return null;
		return (audiere.AudioDevice*)Marshal.AllocHGlobal(sizeof(audiere.AudioDevice));
	}

	/// <summary>
	/// Reads the file's header: a WAV or Ogg file opens; a missing, short or other file fails (null).
	/// </summary>
	internal static audiere.SoundEffect* AdrOpenSoundEffect(audiere.AudioDevice* device, string filename, int type)
	{
		if (device == null || !System.IO.File.Exists(filename))
			return null;
		byte[] header = new byte[12];
		int read;
		using (FileStream stream = System.IO.File.OpenRead(filename))
			read = stream.Read(header, 0, header.Length);
		string text = System.Text.Encoding.ASCII.GetString(header, 0, read);
		bool wav = read == 12 && text.StartsWith("RIFF") && text.Substring(8) == "WAVE";
		bool ogg = read >= 4 && text.StartsWith("OggS");
		if (!wav && !ogg)
			return null;
		audiere.SoundEffect* effect = (audiere.SoundEffect*)Marshal.AllocHGlobal(sizeof(audiere.SoundEffect));
		effect->Initialize();
		return effect;
	}

	internal static void AdrRelease(void* p)
	{
		Marshal.FreeHGlobal((IntPtr)p);
	}

	// The std helpers: Assign copies a handle, Release clears one, Copy copies a buffer, and
	// Transfer moves a cursor, leaving the source cleared.
	internal static void AssignHandle(std.Handle* target, std.Handle* source) { *target = *source; }
	internal static void ReleaseHandle(std.Handle* target) { *target = default(std.Handle); }
	internal static void CopyBuffer(std.Buffer* target, std.Buffer* source) { *target = *source; }
	internal static void TransferCursor(std.Cursor* target, std.Cursor* source)
	{
		*target = *source;
		*source = default(std.Cursor);
	}
}
