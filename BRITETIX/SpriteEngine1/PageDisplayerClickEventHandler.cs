/*
 * Click callback taking the sender and a PageDisplayerClickEventArgs.
 */
namespace BRITETIX.SpriteEngine1
{
  public delegate void PageDisplayerClickEventHandler(object Sender, PageDisplayerClickEventArgs Args);
}
