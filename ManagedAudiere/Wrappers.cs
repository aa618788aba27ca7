/*
 * Wraps native audio objects in managed classes. The static Audiere methods open a native device
 * or sound effect, throw when the native call returns null, and hand the pointer to a wrapper that
 * keeps it. SoundEffect forwards play, stop, volume, pan and pitch shift to its native object.
 * Each wrapper's finalizer calls Dispose(false), which releases a non-null native pointer and then
 * nulls the field, so a repeated call does nothing.
 */
namespace ManagedAudiere
{
// The other half of each wrapper class: it releases the native object it points at.

public partial class Audiere
{
	/// <summary>
	/// Throws when the native library cannot open the named device.
	/// </summary>
	unsafe public static AudioDevice OpenDevice(string name)
	{
		// A null pointer is the native side's only sign of failure, so it is turned into an
		// exception here.
		global::audiere.AudioDevice* device = Module1.AdrOpenDevice(name);
		if (device == null)
			throw new System.Exception("Could not open audio device \"" + name + "\"");
		return new AudioDevice(device);
	}

	/// <summary>
	/// Throws when the file is missing or not a sound the native library can read.
	/// </summary>
	unsafe public static SoundEffect OpenSoundEffect(AudioDevice device, string filename, SoundEffectType type)
	{
		// The effect is opened on the device's native pointer, and the SoundEffectType goes across
		// as its integer value.
		global::audiere.SoundEffect* effect = Module1.AdrOpenSoundEffect(device.Native, filename, (int)type);
		if (effect == null)
			throw new System.Exception("Could not open sound effect \"" + filename + "\"");
		return new SoundEffect(effect);
	}
}

public partial class AudioDevice
{
	unsafe internal AudioDevice(global::audiere.AudioDevice* device)
	{
		m_AudioDevice = device;
	}

	/// <summary>
	/// Lets the static openers pass the kept native device to the native library.
	/// </summary>
	unsafe internal global::audiere.AudioDevice* Native
	{
		get { return m_AudioDevice; }
	}
}

public partial class SoundEffect
{
	unsafe internal SoundEffect(global::audiere.SoundEffect* effect)
	{
		m_SoundEffect = effect;
	}

	unsafe internal global::audiere.SoundEffect* Native
	{
		get { return m_SoundEffect; }
	}

	/// <summary>
	/// Play, Stop and the three properties call through m_SoundEffect directly, so they need an
	/// object that Dispose has not yet cleared to null.
	/// </summary>
	unsafe public void Play()
	{
		m_SoundEffect->play();
	}

	unsafe public void Stop()
	{
		m_SoundEffect->stop();
	}

	unsafe public float Volume
	{
		get { return m_SoundEffect->getVolume(); }
		set { m_SoundEffect->setVolume(value); }
	}

	unsafe public float Pan
	{
		get { return m_SoundEffect->getPan(); }
		set { m_SoundEffect->setPan(value); }
	}

	unsafe public float PitchShift
	{
		get { return m_SoundEffect->getPitchShift(); }
		set { m_SoundEffect->setPitchShift(value); }
	}
}

public partial class AudioDevice
{
	~AudioDevice()
	{
		Dispose(false);
	}

	unsafe protected virtual void Dispose(bool disposing)
	{
		// The disposing flag is not consulted: the native object is released the same way from the
		// finalizer or from any other caller, and the null check means it is released at most
		// once.
		if (m_AudioDevice != null)
		{
			Module1.AdrRelease(m_AudioDevice);
			m_AudioDevice = null;
		}
	}
}

public partial class CDDevice
{
	~CDDevice()
	{
		Dispose(false);
	}

	unsafe protected virtual void Dispose(bool disposing)
	{
		if (m_CDDevice != null)
		{
			Module1.AdrRelease(m_CDDevice);
			m_CDDevice = null;
		}
	}
}

public partial class File
{
	~File()
	{
		Dispose(false);
	}

	unsafe protected virtual void Dispose(bool disposing)
	{
		if (m_File != null)
		{
			Module1.AdrRelease(m_File);
			m_File = null;
		}
	}
}

public partial class LoopPointSource
{
	~LoopPointSource()
	{
		Dispose(false);
	}

	unsafe protected virtual void Dispose(bool disposing)
	{
		if (m_LoopPointSource != null)
		{
			Module1.AdrRelease(m_LoopPointSource);
			m_LoopPointSource = null;
		}
	}
}

public partial class MIDIDevice
{
	~MIDIDevice()
	{
		Dispose(false);
	}

	unsafe protected virtual void Dispose(bool disposing)
	{
		if (m_MIDIDevice != null)
		{
			Module1.AdrRelease(m_MIDIDevice);
			m_MIDIDevice = null;
		}
	}
}

public partial class MIDIStream
{
	~MIDIStream()
	{
		Dispose(false);
	}

	unsafe protected virtual void Dispose(bool disposing)
	{
		if (m_MIDIStream != null)
		{
			Module1.AdrRelease(m_MIDIStream);
			m_MIDIStream = null;
		}
	}
}

public partial class OutputStream
{
	~OutputStream()
	{
		Dispose(false);
	}

	unsafe protected virtual void Dispose(bool disposing)
	{
		if (m_OutputStream != null)
		{
			Module1.AdrRelease(m_OutputStream);
			m_OutputStream = null;
		}
	}
}

public partial class SampleBuffer
{
	~SampleBuffer()
	{
		Dispose(false);
	}

	unsafe protected virtual void Dispose(bool disposing)
	{
		if (m_SampleBuffer != null)
		{
			Module1.AdrRelease(m_SampleBuffer);
			m_SampleBuffer = null;
		}
	}
}

public partial class SampleSource
{
	~SampleSource()
	{
		Dispose(false);
	}

	unsafe protected virtual void Dispose(bool disposing)
	{
		if (m_SampleSource != null)
		{
			Module1.AdrRelease(m_SampleSource);
			m_SampleSource = null;
		}
	}
}

public partial class SoundEffect
{
	~SoundEffect()
	{
		Dispose(false);
	}

	unsafe protected virtual void Dispose(bool disposing)
	{
		if (m_SoundEffect != null)
		{
			Module1.AdrRelease(m_SoundEffect);
			m_SoundEffect = null;
		}
	}
}
}
