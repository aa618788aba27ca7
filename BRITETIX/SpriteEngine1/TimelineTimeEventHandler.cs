/*
 * Signature of Timeline's before- and after-processing events.
 */
namespace BRITETIX.SpriteEngine1
{
  public delegate void TimelineTimeEventHandler(object Sender, TimelineTimeEventArgs Args);
}
