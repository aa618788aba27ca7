/*
 * Sixteen button states: eight base states, each with a Lit counterpart.
 */
namespace BRITETIX.SpriteEngine1
{
  public enum ButtonState
  {
    Up,
    Down,
    UpOver,
    DownOver,
    DownMouseDown,
    UpMouseDown,
    UpDisabled,
    DownDisabled,
    LitUp,
    LitDown,
    LitUpOver,
    LitDownOver,
    LitDownMouseDown,
    LitUpMouseDown,
    LitUpDisabled,
    LitDownDisabled
  }
}
