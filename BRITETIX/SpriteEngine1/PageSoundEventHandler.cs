/*
 * Sound callback taking the sender and a PageSoundEventArgs.
 */
namespace BRITETIX.SpriteEngine1
{
  public delegate void PageSoundEventHandler(object Sender, PageSoundEventArgs Args);
}
