/*
 * Defines a tab in a tab strip: its text, tag, visibility, horizontal position and mouse-driven
 * states, plus the delegate and internal enums used for tab and close-button drawing. Each tab
 * reaches its strip through TabSet.TabSets.TabStrip and asks it to redraw when something visible
 * changes. Movement is animated: SetX records a start and end time and a start and destination x,
 * GetCalculatedX interpolates linearly against the strip's stopwatch, and each
 * UpdateMovementPosition call advances x until the time is up. Mouse flags feed UpdateState and
 * UpdateCloseButtonState, which derive the displayed state.
 */
using System;

namespace BRITETIX.TabStrip
{
	#region delegate
	public delegate void UpdateAnimationsDelegate();
	#endregion

	#region enums
	internal enum TabState
	{
		Unselected,
		Over,
		Selected
	}

	internal enum TabBitmap
	{
		Left=0,
		Middle=1,
		Right=2
	}

	internal enum ButtonState
	{
		Up,
		Over,
		MouseDown
	}
	#endregion

	public class Tab
	{
		private string text="";
		private object tag;
		private TabCollection tabSet;

		internal int width;

		//This value shouldn't be modified when a tab is moving, use MovementDestX instead
		private int x;
		private bool visible = true;
		private bool inTrashCan;

		#region Animated Movement Variables
		/// <summary>
		/// A null start time means the tab is at rest; while it is set, these four fields describe
		/// a linear move from MovementStartX to MovementDestX between the start and end times, in
		/// stopwatch milliseconds.
		/// </summary>
		private long? MovementStartTime = null;
		private long MovementEndTime;
		private int MovementStartX;
		private int MovementDestX;
		#endregion

		private TabState state;
		private ButtonState closeButtonState;

		/// <summary>
		/// Raw mouse flags; changing one recomputes State or CloseButtonState, whose setters redraw
		/// only when the derived value actually changes.
		/// </summary>
		private bool mouseIsOverThisTab;
		private bool mouseIsOverCloseButton;
		private bool mousedDownOverTab;
		private bool mousedDownOverCloseButton;

		public object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				// Widths are recalculated only when this tab's set is on screen; another set picks
				// the change up when selected, because changing SelectedIndex marks widths as
				// incorrect.
				if(visible!=value)
				{
					visible = value;
					//If this is in the currently selected tab-set then we need to update the tabstrip
					if (TabSet.TabSets.SelectedTabSet == TabSet)
					{
						TabSet.TabSets.TabStrip.CalculateTabWidths();
						TabSet.TabSets.TabStrip.RequestRedraw();
					}
				}
			}
		}

		public bool InTrashCan
		{
			get
			{
				return inTrashCan;
			}
			set
			{
				inTrashCan = value;
				//If this is in the currently selected tab-set then we need to update the tabstrip
				if (TabSet.TabSets.SelectedTabSet == TabSet)
				{
					TabSet.TabSets.TabStrip.CalculateTabWidths();
					TabSet.TabSets.TabStrip.RequestRedraw();
				}
			}
		}

		public int X
		{
			get
			{
				return x;
			}
		}

		internal bool Moving
		{
			get
			{
				return MovementStartTime.HasValue;
			}
		}

		internal ButtonState CloseButtonState
		{
			get
			{
				return closeButtonState;
			}
			set
			{
				if (closeButtonState != value)
				{
					closeButtonState = value;
					TabSet.TabSets.TabStrip.RequestRedraw();
				}
			}
		}

		public bool MousedDownOverCloseButton
		{
			get
			{
				return mousedDownOverCloseButton;
			}
			set
			{
				if (mousedDownOverCloseButton != value)
				{
					mousedDownOverCloseButton = value;
					UpdateCloseButtonState();
				}
			}
		}

		internal TabState State
		{
			get
			{
				return state;
			}
			set
			{
				if (state != value)
				{
					state = value;
					TabSet.TabSets.TabStrip.RequestRedraw();
				}
			}
		}

		internal bool MouseIsOverThisTab
		{
			get
			{
				return mouseIsOverThisTab;
			}
			set
			{
				if (mouseIsOverThisTab != value)
				{
					mouseIsOverThisTab = value;
					UpdateState();
				}
			}
		}

		internal bool MouseIsOverCloseButton
		{
			get
			{
				return mouseIsOverCloseButton;
			}
			set
			{
				if (mouseIsOverCloseButton != value)
				{
					mouseIsOverCloseButton = value;
					UpdateCloseButtonState();
				}
			}
		}

		public TabCollection TabSet
		{
			get
			{
				return tabSet;
			}
		}

		public int Index
		{
			get
			{
				return TabSet.IndexOf(this);
			}
			set
			{
				TabSet.ChangeTabIndex(Index, value);
			}
		}

		#region Event handler for the close button being clicked
		public EventHandler CloseButtonClicked;
		#endregion

		public Tab(TabCollection _TabStripTabCollection)
		{
			tabSet = _TabStripTabCollection;
		}

		public int Width
		{
			get
			{
				TabStrip tabStrip = TabSet.TabSets.TabStrip;
				// Widths are computed lazily for the whole strip, so reading one tab's width may
				// recalculate every width first.
				if (!tabStrip.TabWidthsAreCorrect)
					tabStrip.CalculateTabWidths(); //ensure that the width of this tab has been calculated if necessary
				return width;
			}
		}

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				// Null is stored as an empty string, so Text is never null.
				if (value == null)
					value = "";
				if (text != value)
				{
					text = value;
					TabStrip tabStrip = TabSet.TabSets.TabStrip;
					tabStrip.RequestRedraw();
				}
			}
		}

		#region Animated Movement functions
		/// <summary>
		/// Retargets the tab to Value, animating over Milliseconds or moving at once when
		/// Milliseconds is zero or less; calls that would not change the target do nothing.
		/// </summary>
		internal void SetX(int Value, int Milliseconds)
		{
			//If the tab is moving to a location, and it's already moving to the new location then no need to update anything
			if (Moving && MovementDestX == Value)
				return;

			//If the tab isn't moving, and it's already at the new location then no need to update anything
			if (!Moving && x == Value)
				return;

			//If there's no time for an animated movement, perform instantaneous location update
			if (Milliseconds <= 0)
			{
				if (Moving)
				{
					// Freezes x at the current interpolated position before replacing the
					// movement.
					x = GetCalculatedX();

					// A zero-length movement is recorded instead of clearing it, so Moving stays
					// true until the next UpdateMovementPosition or ForceImmediateMoveCompletion
					// sets x to Value; GetCalculatedX already reports Value meanwhile.
					MovementStartTime = TabSet.TabSets.TabStrip.Stopwatch.Milliseconds;
					MovementEndTime = MovementStartTime.Value;
					MovementStartX = x;
					MovementDestX = Value;

					TabSet.TabSets.TabStrip.RequestRedraw();
				}
				else if (x != Value)
				{
					x = Value;

					TabSet.TabSets.TabStrip.RequestRedraw();
				}

				return;
			}

			long Time = TabSet.TabSets.TabStrip.Stopwatch.Milliseconds;

			// Starting from the current interpolated position lets a retargeted tab turn around
			// smoothly instead of jumping back to its old start.
			x=GetCalculatedX(Time);

			MovementStartTime = Time;
			MovementEndTime = Time + Milliseconds;
			MovementStartX = x;
			MovementDestX = Value;

			TabSet.TabSets.TabStrip.RequestRedraw();
		}

		internal void SetX(int Value)
		{
			SetX(Value, 0);
		}

		internal void UpdateMovementPosition()
		{
			// Must only be called while Moving, since .Value on a null start time throws.
			long MovementDuration = MovementEndTime - MovementStartTime.Value;

			long MovementElapsedTime = TabSet.TabSets.TabStrip.Stopwatch.Milliseconds - MovementStartTime.Value;

			if (MovementElapsedTime < MovementDuration)
			{
				x = GetCalculatedX();

				TabSet.TabSets.TabStrip.RequestRedraw();
			}
			else //Otherwise the movement has finished
			{
				// Ending the movement here clears the start time, so Moving becomes false and
				// later SetX calls compare against x.
				x = MovementDestX;

				MovementStartTime = null;

				TabSet.TabSets.TabStrip.RequestRedraw();
			}
		}

		internal void ForceImmediateMoveCompletion()
		{
			if (Moving)
			{
				x = MovementDestX;

				MovementStartTime = null;

				TabSet.TabSets.TabStrip.RequestRedraw();
			}
		}
		#endregion

		internal int GetCalculatedX()
		{
			return GetCalculatedX(TabSet.TabSets.TabStrip.Stopwatch.Milliseconds);
		}

		internal int GetCalculatedX(long StopwatchTime)
		{
			if (!MovementStartTime.HasValue)
				return x;

			long MovementDuration = MovementEndTime - MovementStartTime.Value;

			if (MovementDuration <= 0)
				return MovementDestX;

			// Capped at the duration, so a movement that has run its time gives its destination.
			long ElapsedMovementTime = Math.Min(StopwatchTime - MovementStartTime.Value, MovementDuration);

			int Distance = MovementDestX - MovementStartX;

			// Integer division truncates toward zero; e.g. from 100 to 200 over 300 ms, after 150
			// ms this gives 100*150/300 = 50, so x is 150.
			int DistMoved = (int)((Distance * ElapsedMovementTime) / MovementDuration);

			return MovementStartX + DistMoved;
		}

		internal void UpdateState()
		{
			// Selected outranks hover, which outranks unselected: a hovered selected tab shows as
			// Selected.
			TabState NewState = TabState.Unselected;
			if (MouseIsOverThisTab)
				NewState = TabState.Over;
			if (TabSet.SelectedTab == this)
				NewState = TabState.Selected;			
			State = NewState;
		}

		private void UpdateCloseButtonState()
		{
			// Pressing outranks hovering: MouseDown wins even when the pointer has left the
			// button.
			ButtonState NewButtonState = ButtonState.Up;
			if (MouseIsOverCloseButton)
				NewButtonState = ButtonState.Over;
			if (mousedDownOverCloseButton)
				NewButtonState = ButtonState.MouseDown;
			CloseButtonState = NewButtonState;
		}
	}
}
