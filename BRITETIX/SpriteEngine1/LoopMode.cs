/*
 * Three loop modes; Unlooped is first, so it is the default.
 */
namespace BRITETIX.SpriteEngine1
{
  public enum LoopMode
  {
    Unlooped,
    Forward,
    Backward
  }
}
