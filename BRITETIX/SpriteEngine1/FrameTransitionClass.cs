/*
 * One assembly-wide static FrameTransition.MetaClass slot, shared by all callers.
 */
namespace BRITETIX.SpriteEngine1
{
  internal static class FrameTransitionClass
  {
    public static FrameTransition.MetaClass Value;
  }
}
