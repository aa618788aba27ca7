/*
 * Four sound actions: play or stop, on show or hide.
 */
namespace BRITETIX.SpriteEngine1
{
  public enum SoundEventType
  {
    PlayOnShow,
    StopOnShow,
    PlayOnHide,
    StopOnHide
  }
}
