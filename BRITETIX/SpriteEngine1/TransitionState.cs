/*
 * One assembly-wide static float slot, zero until assigned.
 */
namespace BRITETIX.SpriteEngine1
{
  internal static class TransitionState
  {
    public static float Value;
  }
}
