/*
 * Mouse callback taking the sender and a SpriteEngineMouseEventArgs.
 */
namespace BRITETIX.SpriteEngine1
{
  public delegate void SpriteEngineMouseEventHandler(object Sender, SpriteEngineMouseEventArgs Args);
}
