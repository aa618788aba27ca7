/*
 * One assembly-wide static long slot, zero until assigned.
 */
namespace BRITETIX.SpriteEngine1
{
  internal static class SpriteTime
  {
    public static long Value;
  }
}
