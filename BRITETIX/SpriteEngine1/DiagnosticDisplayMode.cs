/*
 * Three diagnostic display modes, numbered 0 to 2 in order.
 */
namespace BRITETIX.SpriteEngine1
{
  public enum DiagnosticDisplayMode
  {
    NormalDisplay,
    OnlyChanges,
    OverlayChanges,
  }
}
