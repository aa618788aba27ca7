
/*
 * Reference type carrying a sound name and a boolean Play flag.
 */
using BRITETIX.GenericTypes;

namespace BRITETIX.SpriteEngine1
  {
  public class PageSoundEventArgs
    {
    public string SoundName;
    public bool Play;
    }
  }
