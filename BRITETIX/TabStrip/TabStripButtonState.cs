/*
 * Lists the display states a tab-strip button can take, including disabled and hidden.
 */
namespace BRITETIX.TabStrip
{
	enum TabStripButtonState
	{
		Up,
		Down,
		Over,
		MouseDown,
		Disabled,
		Hidden
	}
}
