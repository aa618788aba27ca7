/*
 * One assembly-wide static nullable ClickInfo slot, null until assigned.
 */
namespace BRITETIX.SpriteEngine1
{
  internal static class NullableClickInfo
  {
    public static System.Nullable<ClickInfo> Value;
  }
}
