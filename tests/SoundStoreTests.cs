/*
 * Exercises SoundStore over temp folders of small generated files, with fixed byte headers for
 * .wav and .ogg names and plain text for anything else. Sounds are looked up by file base name
 * ignoring case, played and stopped, given volume, pan and pitch by name, and removed, cleared or
 * disposed. Native reads each wrapper's pointer so a fact can see whether the native object was
 * released. Missing names are ignored by Play, Stop and the setters, and read back as 0.
 */
using System;
using System.IO;
using System.Text;
using File = System.IO.File;
using BRITETIX.AudiereUtilities;
using ManagedAudiere;
using Xunit;

// The SoundStore of BRITETIX/AudiereUtilities over ManagedAudiere and the audiere stand-in, as the game uses it.
public class SoundStoreTests
{
    static string Folder(params string[] names)
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        foreach (string name in names)
        {
            byte[] data;
            // The file's extension picks its content, so each pattern load sees only files of its
            // own kind.
            if (name.EndsWith(".wav"))
                data = Encoding.ASCII.GetBytes("RIFF\x24\0\0\0WAVEfmt \x10\0\0\0\x01\0\x01\0\x40\x1f\0\0\x40\x1f\0\0\x01\0\x08\0data\0\0\0\0");
            else if (name.EndsWith(".ogg"))
                data = Encoding.ASCII.GetBytes("OggS\0\x02\0\0\0\0\0\0\0\0");
            else
                data = Encoding.ASCII.GetBytes("not a sound");
            File.WriteAllBytes(Path.Combine(folder, name), data);
        }
        return folder;
    }

    // The native object behind a wrapper, or null once it has been released.
    static unsafe audiere.SoundEffect* Native(SoundEffect effect)
    {
        return effect.Native;
    }

    [Fact]
    public void SoundsLoadFromAFolderByPatternUnderTheirFileNames()
    {
        string folder = Folder("Boom.wav", "click.ogg", "boom.ogg", "notes.txt");
        using (var store = new SoundStore())
        {
            // Only the *.wav and *.ogg patterns are loaded, so notes.txt never becomes a sound.
            // Boom.wav and boom.ogg share the name boom, and both spellings of the lookup return
            // the same object.
            store.AddFromFolder(folder, "*.wav");
            store.AddFromFolder(folder, "*.ogg");
            Assert.True(store.SoundExists("BOOM"));
            Assert.True(store.SoundExists("Click"));
            Assert.False(store.SoundExists("notes"));
            Assert.Same(store.GetSoundEffect("boom"), store.GetSoundEffect("Boom"));
        }
    }

    [Fact]
    public unsafe void SoundsPlayAndStopByName()
    {
        using (var store = new SoundStore())
        {
            // With no pattern both wav files load. Play and Stop on a missing or null name do
            // nothing and do not throw.
            store.AddFromFolder(Folder("a.wav", "b.wav"));
            store.Play("a");
            store.Play("b");
            store.Play("missing");
            store.Play(null);
            Assert.True(Native(store.GetSoundEffect("a"))->isPlaying());
            store.Stop("a");
            store.Stop("missing");
            // Stopping one sound leaves the other playing until StopAll.
            Assert.False(Native(store.GetSoundEffect("a"))->isPlaying());
            Assert.True(Native(store.GetSoundEffect("b"))->isPlaying());
            store.StopAll();
            Assert.False(Native(store.GetSoundEffect("b"))->isPlaying());
        }
    }

    [Fact]
    public void VolumePanAndPitchShiftAreSetAndReadByName()
    {
        using (var store = new SoundStore())
        {
            // The second argument registers the sound under "Shot" instead of its file name. The
            // indexer is the volume, which starts at 1.
            store.Add(Path.Combine(Folder("a.wav"), "a.wav"), "Shot");
            Assert.Equal(1f, store["shot"]);
            store["shot"] = 0.25f;
            store.set_Pan("SHOT", -0.5f);
            store.set_PitchShift("Shot", 2f);
            Assert.Equal(0.25f, store.GetSoundEffect("Shot").Volume);
            Assert.Equal(-0.5f, store.get_Pan("shot"));
            Assert.Equal(2f, store.get_PitchShift("shot"));

            // Setting a missing name is ignored, and every read for it gives 0.
            store["missing"] = 0.5f;
            Assert.Equal(0f, store["missing"]);
            Assert.Equal(0f, store.get_Pan("missing"));
            Assert.Equal(0f, store.get_PitchShift("missing"));
        }
    }

    [Fact]
    public unsafe void RemovingClearingAndDisposingReleaseTheSounds()
    {
        // No using block here: Dispose is called by hand so the released pointers can be checked
        // after it.
        var store = new SoundStore();
        store.AddFromFolder(Folder("a.wav", "b.wav", "c.wav"));
        SoundEffect a = store.GetSoundEffect("a");
        SoundEffect b = store.GetSoundEffect("b");
        // Remove matches names ignoring case and releases the native sound. Clear releases the
        // remaining ones.
        store.Remove("A");
        store.Remove("missing");
        Assert.False(store.SoundExists("a"));
        Assert.True(Native(a) == null);

        AudioDevice device = store.GetDefaultDevice();
        store.Clear();
        Assert.False(store.SoundExists("c"));
        Assert.True(Native(b) == null);

        store.AddFromFolder(Folder("d.wav"));
        SoundEffect d = store.GetSoundEffect("d");
        // Dispose releases the sounds still held and also the device that GetDefaultDevice
        // returned.
        store.Dispose();
        Assert.True(Native(d) == null);
        Assert.True(device.Native == null);
    }

    [Fact]
    public void AFileThatIsNotASoundIsRefusedAndTheStoreIsUnchanged()
    {
        string folder = Folder("a.wav", "bad.wav");
        // bad.wav is overwritten with text, so loading it must throw. A missing file must throw
        // too, neither may be registered, and the sound added before stays in the store.
        File.WriteAllText(Path.Combine(folder, "bad.wav"), "RIFF but not a wave");
        using (var store = new SoundStore())
        {
            store.Add(Path.Combine(folder, "a.wav"));
            Assert.ThrowsAny<Exception>(() => store.Add(Path.Combine(folder, "bad.wav")));
            Assert.ThrowsAny<Exception>(() => store.Add(Path.Combine(folder, "missing.wav")));
            Assert.False(store.SoundExists("bad"));
            Assert.False(store.SoundExists("missing"));
            Assert.True(store.SoundExists("a"));
        }
    }
}
