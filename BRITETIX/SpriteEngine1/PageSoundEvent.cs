/*
 * Value type linking a sound name, a page index and a sound event type.
 */
namespace BRITETIX.SpriteEngine1
  {
  public struct PageSoundEvent
    {
    public string SoundName;
    public int PageIndex;
    public SoundEventType SoundEventType;
    }
  }
