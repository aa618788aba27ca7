using System;
using System.Drawing;

namespace BRITETIX.TabStrip
{
	/// <summary>
	/// A tab strip button
	/// </summary>
	public class TabStripButton : IDisposable
	{
		/********
		* Fields
		********/

		/// <summary>
		/// The up bitmap
		/// </summary>
		internal Bitmap upBitmap = null;

		/// <summary>
		/// The down bitmap
		/// </summary>
		internal Bitmap downBitmap = null;

		/// <summary>
		/// The over bitmap
		/// </summary>
		internal Bitmap overBitmap = null;

		/// <summary>
		/// The mousedown bitmap
		/// </summary>
		internal Bitmap mouseDownBitmap = null;

		/// <summary>
		/// The disabled bitmap
		/// </summary>
		internal Bitmap disabledBitmap = null;

		private bool enabled = true;
		private bool visible = true;
		private int x, y;
		private bool down = false;
		private bool mouseOver = false;
		private bool mouseDown = false;
		private TabStripButtonState state;
		private TabStripButtonCollection buttons;
		private TabStripButtonAlignment alignment;

		/************
		* Properties
		************/

		/// <summary>
		/// The button state (hidden, up, down, disabled, etc)
		/// </summary>
		internal TabStripButtonState State
		{
			get { return state; }
			set
			{
				state = value;
				// Every assignment asks for a redraw, even when the state is unchanged, so this
				// runs on each UpdateState call.
				Buttons.TabStrip.RequestRedraw();
			}
		}

		internal bool MouseDown
		{
			get { return mouseDown; }
			set
			{
				mouseDown = value;
				UpdateState();
			}
		}

		internal bool MouseOver
		{
			get { return mouseOver; }
			set
			{
				mouseOver = value;
				UpdateState();
			}
		}

		/// <summary>
		/// The collection the button belongs to
		/// </summary>
		internal TabStripButtonCollection Buttons
		{
			get { return buttons; }
		}

		/// <summary>
		/// True if the button is enabled
		/// </summary>
		public bool Enabled
		{
			get { return enabled; }
			set
			{
				enabled = value;
				UpdateState();
			}
		}

		/// <summary>
		/// True if the button is visible
		/// </summary>
		public bool Visible
		{
			get { return visible; }
			set
			{
				visible = value;
				UpdateState();
			}
		}

		/// <summary>
		/// True if the button is "down" (ie: selected)
		/// </summary>
		public bool Down
		{
			get { return down; }
			set
			{
				down = value;
				UpdateState();
			}
		}

		/// <summary>
		/// The bitmap for the current state
		/// </summary>
		internal Bitmap StateBitmap
		{
			get
			{
				// A state without its own picture falls back to the up picture. Hidden always
				// yields null, and so does any state when no up picture was loaded.
				if (state == TabStripButtonState.Hidden)
				{
					return null;
				}
				if ((state == TabStripButtonState.Disabled) && (disabledBitmap != null))
				{
					return disabledBitmap;
				}
				if ((state == TabStripButtonState.MouseDown) && (mouseDownBitmap != null))
				{
					return mouseDownBitmap;
				}
				if ((state == TabStripButtonState.Down) && (downBitmap != null))
				{
					return downBitmap;
				}
				if ((state == TabStripButtonState.Over) && (overBitmap != null))
				{
					return overBitmap;
				}
				return upBitmap;
			}
		}

		/// <summary>
		/// How to align the button
		/// </summary>
		public TabStripButtonAlignment Alignment
		{
			get { return alignment; }
			set
			{
				alignment = value;
				Buttons.TabStrip.RequestRedraw();
			}
		}

		/// <summary>
		/// The X offset of the upper-left corner of the button
		/// </summary>
		public int X
		{
			get { return x; }
			set
			{
				x = value;
				Buttons.TabStrip.RequestRedraw();
			}
		}

		/// <summary>
		/// The Y offset of the upper-left corner of the button
		/// </summary>
		public int Y
		{
			get { return y; }
			set
			{
				y = value;
				Buttons.TabStrip.RequestRedraw();
			}
		}

		/// <summary>
		/// The width of the button
		/// </summary>
		public int Width
		{
			get
			{
				// The size always comes from the up picture, whatever state is shown. This throws
				// if no up picture is loaded or after Dispose.
				return upBitmap.Width;
			}
		}

		/// <summary>
		/// The height of the button
		/// </summary>
		public int Height
		{
			get
			{
				return upBitmap.Height;
			}
		}

		/********
		* Events
		********/

		/// <summary>The Clicked event</summary>
		public event System.EventHandler Clicked;

		/// <summary>Fire the <see cref="Clicked"/> event.</summary>
		protected internal void OnClicked(System.EventArgs e)
		{
			if (Clicked != null)
				Clicked(this, e);
		}

		/*********
		* Methods
		*********/

		/// <summary>
		/// Create a tab strip button
		/// </summary>
		public TabStripButton(TabStripButtonCollection _Buttons)
		{
			buttons = _Buttons;
			// UpdateState sets State, which calls Buttons.TabStrip.RequestRedraw, so the
			// collection and its TabStrip must both be non-null here.
			UpdateState();
		}

		/// <summary>
		/// Loads the specified bitmap
		/// </summary>
		/// <param name="DestVar">Where to store the bitmap</param>
		/// <param name="Filename">The file to load or null</param>
		internal void LoadBitmap(ref Bitmap DestVar, string Filename)
		{
			Bitmap oldBitmap = DestVar;
			Bitmap newBitmap = null;
			// A null or empty name clears the slot and disposes any picture it held.
			if ((Filename != null) && (Filename != ""))
			{
				// A Bitmap made from a stream needs that stream for its whole life, so the stream
				// is not disposed here.
				System.IO.MemoryStream stream = StreamUtilities.CreateMemoryStreamCopyOfFile(Filename);
				newBitmap = new Bitmap(stream);
			}
			// The old picture is disposed only after the new one has loaded, so a failed load
			// leaves DestVar unchanged.
			DestVar = newBitmap;
			if (oldBitmap != null)
			{
				oldBitmap.Dispose();
			}
		}

		/// <summary>
		/// The priority is Hidden, Disabled, MouseDown, Over, Down, then Up, so hovering over a
		/// selected button shows Over rather than Down.
		/// </summary>
		private void UpdateState()
		{
			if (!Visible)
			{
				State = TabStripButtonState.Hidden;
				return;
			}
			if (!Enabled)
			{
				State = TabStripButtonState.Disabled;
				return;
			}
			// A press only counts while the pointer is over the button. A press dragged off falls
			// through to Down or Up.
			if (MouseDown && MouseOver)
			{
				State = TabStripButtonState.MouseDown;
				return;
			}
			if (MouseOver)
			{
				State = TabStripButtonState.Over;
				return;
			}
			if (Down)
			{
				State = TabStripButtonState.Down;
				return;
			}
			State = TabStripButtonState.Up;
		}

		/// <summary>
		/// Dispose of this button
		/// </summary>
		/// <param name="disposing">True if the caller has called dispose.</param>
		protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Our caller called Dispose.
				if (upBitmap != null)
				{
					// Each field is cleared before its bitmap is disposed, so StateBitmap returns
					// null rather than a disposed picture, and a second Dispose does nothing.
					Bitmap oldBaseBitmap = upBitmap;
					upBitmap = null;
					oldBaseBitmap.Dispose();
				}
				if (downBitmap != null)
				{
					Bitmap oldBaseBitmap = downBitmap;
					downBitmap = null;
					oldBaseBitmap.Dispose();
				}
				if (overBitmap != null)
				{
					Bitmap oldBaseBitmap = overBitmap;
					overBitmap = null;
					oldBaseBitmap.Dispose();
				}
				if (mouseDownBitmap != null)
				{
					Bitmap oldBaseBitmap = mouseDownBitmap;
					mouseDownBitmap = null;
					oldBaseBitmap.Dispose();
				}
				if (disabledBitmap != null)
				{
					Bitmap oldBaseBitmap = disabledBitmap;
					disabledBitmap = null;
					oldBaseBitmap.Dispose();
				}
			}
		}

		/// <summary>
		/// Dispose of this button
		/// </summary>
		public void Dispose()
		{
			// Run the Dispose code
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
