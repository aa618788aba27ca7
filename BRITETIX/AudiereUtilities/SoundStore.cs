/*
 * Keeps sound effects under case-insensitive names and lets callers play, stop and adjust them by
 * name. Sounds open on a given device or on a default device, which is opened on first use.
 * Name-based accessors do nothing, or return 0, when the name is not stored. Dispose releases
 * every stored sound and, unless CloseDefaultDeviceDuringDisposal was set to false, the default
 * device as well.
 */
using System;

using System.IO;
using System.Runtime.CompilerServices;
using ManagedAudiere;
using BRITETIX.GenericTypes;



namespace BRITETIX.AudiereUtilities
{


	public class SoundStore : IDisposable
	{

		/// <summary>
		/// Opened on demand by DefaultDevice and reset to null by CloseDefaultDevice, so the next
		/// use opens a new device.
		/// </summary>
		private AudioDevice fDefaultDevice;

		DisposingNamedObjectList<SoundEffect> List;
		bool fCloseDefaultDeviceDuringDisposal;
		/// <summary>
		/// Decides only whether Dispose closes the default device; the sound effects are disposed
		/// either way.
		/// </summary>
		public bool CloseDefaultDeviceDuringDisposal
		{
			get
			{
				return fCloseDefaultDeviceDuringDisposal;
			}
			set
			{
				fCloseDefaultDeviceDuringDisposal = value;
			}
		}
		public void set_PitchShift(string SoundName, float value)
		{
			SoundEffect S;
			S = GetSoundEffect(SoundName);
			if (S != null)
			{
				S.PitchShift = value;
			}
		}
		/// <summary>
		/// An unknown name yields 0, the same as a stored pitch shift of 0, so call SoundExists
		/// first when the two cases must be told apart.
		/// </summary>
		public float get_PitchShift(string SoundName)
		{
			SoundEffect S;
			float Result;
			Result = 0f;
			S = GetSoundEffect(SoundName);
			if (S != null)
			{
				Result = S.PitchShift;
			}
			return Result;
		}
		public void set_Pan(string SoundName, float value)
		{
			SoundEffect S;
			S = GetSoundEffect(SoundName);
			if (S != null)
			{
				S.Pan = value;
			}
		}
		public float get_Pan(string SoundName)
		{
			SoundEffect S;
			float Result;
			Result = 0f;
			S = GetSoundEffect(SoundName);
			if (S != null)
			{
				Result = S.Pan;
			}
			return Result;
		}
		[IndexerName("Volume")]
		public float this[string SoundName]
		{
			set
			{
				SoundEffect S;
				S = GetSoundEffect(SoundName);
				if (S != null)
				{
					S.Volume = value;
				}
			}
			get
			{
				SoundEffect S;
				float Result;
				Result = 0f;
				S = GetSoundEffect(SoundName);
				if (S != null)
				{
					Result = S.Volume;
				}
				return Result;
			}
		}
		protected AudioDevice DefaultDevice
		{
			get
			{
				if (fDefaultDevice == null)
				{
					CreateDefaultDevice();
				}
				return fDefaultDevice;
			}
		}
		/// <summary>
		/// If opening the autodetected device throws, the null device is opened instead; an
		/// exception from that second call reaches the caller.
		/// </summary>
		void CreateDefaultDevice()
		{
			try
			{
				fDefaultDevice = Audiere.OpenDevice("autodetect");
			}
			catch
			{
				fDefaultDevice = Audiere.OpenDevice("null");
			}
		}
		public SoundStore()
		{
			List = new DisposingNamedObjectList<SoundEffect>();
			fCloseDefaultDeviceDuringDisposal = true;
			// Ordinal, case-ignoring comparison makes "Beep" and "beep" the same entry for every
			// lookup, add and remove.
			List.NameComparer = StringComparer.OrdinalIgnoreCase;
		}
		public void Add(AudioDevice Device, string Filename, string SoundName)
		{
			SoundEffect Sound;
			// When the name is already stored, the file is never opened and the first sound under
			// that name stays.
			if (SoundExists(SoundName))
			{
				return;
			}
			Sound = Audiere.OpenSoundEffect(Device, Filename, SoundEffectType.SINGLE);
			List.Add(SoundName, Sound);
		}
		public void Add(string Filename, string SoundName)
		{
			Add(DefaultDevice, Filename, SoundName);
		}
		public void Add(string Filename)
		{
			Add(DefaultDevice, Filename);
		}
		public void Add(AudioDevice Device, string Filename)
		{
			string SoundName;
			// For example, "sounds/Beep.wav" is stored under "Beep", so "Beep.wav" and "Beep.ogg"
			// collide and only the first one added is kept.
			SoundName = Path.GetFileNameWithoutExtension(Filename);
			Add(Device, Filename, SoundName);
		}
		public void AddFromFolder(string FolderName)
		{
			string[] Files;
			int I;
			// Each file is added on the default device under its name without extension.
			Files = Directory.GetFiles(FolderName);
			for (I = 0;I <= Files.Length - 1;I++)
			{
				Add(Files[I]);
			}
		}
		public void AddFromFolder(string FolderName, string SearchPattern)
		{
			string[] Files;
			int I;
			Files = Directory.GetFiles(FolderName, SearchPattern);
			for (I = 0;I <= Files.Length - 1;I++)
			{
				Add(Files[I]);
			}
		}
		public void Remove(string SoundName)
		{
			int I;
			SoundEffect S;
			I = List.IndexOf(SoundName);
			if (I >= 0)
			{
				// The sound is fetched before RemoveAt so it can still be disposed once it leaves
				// the list.
				S = List.get_Object(I);
				List.RemoveAt(I);
				S.Dispose();
			}
		}
		public void Clear()
		{
			int I;
			SoundEffect S;
			// Walking from the last index down means RemoveAt never shifts an item that has not
			// been visited yet.
			for (I = List.Count - 1;I >= 0;I--)
			{
				S = List.get_Object(I);
				List.RemoveAt(I);
				S.Dispose();
			}
		}
		public void Play(string SoundName)
		{
			SoundEffect S;
			if (SoundName != null)
			{
				S = GetSoundEffect(SoundName);
				if (S != null)
				{
					S.Play();
				}
			}
		}
		public void Stop(string SoundName)
		{
			SoundEffect S;
			S = GetSoundEffect(SoundName);
			if (S != null)
			{
				S.Stop();
			}
		}
		public void StopAll()
		{
			int I;
			for (I = 0;I <= List.Count - 1;I++)
			{
				List.get_Object(I).Stop();
			}
		}
		public bool SoundExists(string SoundName)
		{

			SoundEffect S;
			S = GetSoundEffect(SoundName);
			return S != null;
		}
		public SoundEffect GetSoundEffect(string SoundName)
		{
			int I;
			SoundEffect Result;
			Result = null;
			I = List.IndexOf(SoundName);
			if (I >= 0)
			{
				Result = List.get_Object(I);
			}
			return Result;
		}
		public AudioDevice GetDefaultDevice()
		{
			return DefaultDevice;
		}
		public void CloseDefaultDevice()
		{
			AudioDevice D;
			D = fDefaultDevice;
			if (D != null)
			{
				// The field is cleared before disposal so DefaultDevice opens a new device rather
				// than returning the disposed one.
				fDefaultDevice = null;
				D.Dispose();
			}
		}
		public void Dispose()
		{
			// Sounds are released before the default device is closed.
			List.DisposeOfAllDisposableItemsAndRemoveThemFromList();
			if (fCloseDefaultDeviceDuringDisposal)
			{
				CloseDefaultDevice();
			}
		}
	}







}
