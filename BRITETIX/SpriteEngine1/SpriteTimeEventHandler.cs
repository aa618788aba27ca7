/*
 * Time callback taking the sender and a SpriteTimeEventArgs.
 */
namespace BRITETIX.SpriteEngine1
{
  public delegate void SpriteTimeEventHandler(object Sender, SpriteTimeEventArgs Args);
}
