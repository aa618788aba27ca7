/*
 * Holds a list of sprite frames cut from a grid of equal cells in one bitmap. The bitmap is either
 * passed in or read from a file, now or on first use. A file load records the name and grid in
 * LoadSettings. The indexer and LoadNowFromFilenameIfNotAlreadyLoaded read the file only when
 * frames are not loaded and a filename is set, while FrameCount answers from the recorded count
 * until then. An empty filename marks a set that cannot be reloaded, so only file-backed sets can
 * drop their frames and rebuild them later.
 */
using System.Drawing;
using BRITETIX.GenericTypes;

namespace BRITETIX.SpriteEngine1
{
	/// <summary>
	/// Keeps the grid layout and file name so that a postponed or dropped load can be carried out
	/// later.
	/// </summary>
	internal struct FrameSetLoadSettings
	{
		public string Filename;
		public int FramesWide, FramesHigh, FrameCount;
	}

	public class FrameSet : DisposableObject
	{
		private bool fFramesLoaded, fFrameWidthAndHeightKnown;
		private int fFrameWidth, fFrameHeight;
		private DisposingList<SpriteFrame> FrameList;
		private FrameSetLoadSettings LoadSettings;

		public FrameSet()
		{
			LoadSettings.Filename = ""; // no file for this one, and I don't want to use up extra memory with a nullable string
			FrameList = new DisposingList<SpriteFrame>();
		}

		[System.Runtime.CompilerServices.IndexerName("Frames")]
		public SpriteFrame this[int index]
		{
			get
			{
				// The first access to a postponed file set reads the file here, so an index is
				// always resolved against the loaded list.
				if (!FramesLoaded && LoadSettings.Filename != "")
				{
					LoadFromLoadSettings();
				}
				return FrameList[index];
			}
		}

		public int FrameCount
		{
			get
			{
				// Before loading, the requested count is reported without reading the file. For
				// example, LoadHorizontalStripFromFile(name, 8, true) reports 8 at once.
				if (FramesLoaded || LoadSettings.Filename == "")
				{
					return FrameList.Count;
				}
				else
				{
					return LoadSettings.FrameCount;
				}
			}
		}

		public void Clear()
		{
			fFramesLoaded = false;
			fFrameWidthAndHeightKnown = false;
			fFrameWidth = 0;
			fFrameHeight = 0;
			FrameList.DisposeOfAllDisposableItemsAndRemoveThemFromList();
			FrameList.Clear();

			LoadSettings.Filename = "";
		}

		public void LoadFromFile(string SourceFilename, int FramesWide, int FramesHigh, int _FrameCount, bool PostponeActualLoadingUntilFramesAreActuallyNeeded)
		{
			// Clear drops the old frames and filename before the new settings are stored, so a
			// postponed load never serves the previous frames.
			Clear();
			LoadSettings.Filename = SourceFilename;
			LoadSettings.FramesWide = FramesWide;
			LoadSettings.FramesHigh = FramesHigh;
			LoadSettings.FrameCount = _FrameCount;
			if (!PostponeActualLoadingUntilFramesAreActuallyNeeded)
			{
				LoadFromLoadSettings();
			}
		}

		public void LoadFromFile(string SourceFilename, int FramesWide, int FramesHigh, bool PostponeActualLoadingUntilFramesAreActuallyNeeded)
		{
			// Without a count, every cell of the grid becomes a frame: 4 by 3 gives 12.
			LoadFromFile(SourceFilename, FramesWide, FramesHigh, FramesWide * FramesHigh, PostponeActualLoadingUntilFramesAreActuallyNeeded);
		}

		public void LoadHorizontalStripFromFile(string SourceFilename, int FramesWide, int _FrameCount, bool PostponeActualLoadingUntilFramesAreActuallyNeeded)
		{
			LoadFromFile(SourceFilename, FramesWide, 1, _FrameCount, PostponeActualLoadingUntilFramesAreActuallyNeeded);
		}

		public void LoadHorizontalStripFromFile(string SourceFilename, int FramesWide, bool PostponeActualLoadingUntilFramesAreActuallyNeeded)
		{
			LoadFromFile(SourceFilename, FramesWide, 1, FramesWide, PostponeActualLoadingUntilFramesAreActuallyNeeded);
		}

		public void LoadVerticalStripFromFile(string SourceFilename, int FramesHigh, int _FrameCount, bool PostponeActualLoadingUntilFramesAreActuallyNeeded)
		{
			LoadFromFile(SourceFilename, 1, FramesHigh, _FrameCount, PostponeActualLoadingUntilFramesAreActuallyNeeded);
		}

		public void LoadVerticalStripFromFile(string SourceFilename, int FramesHigh, bool PostponeActualLoadingUntilFramesAreActuallyNeeded)
		{
			LoadFromFile(SourceFilename, 1, FramesHigh, FramesHigh, PostponeActualLoadingUntilFramesAreActuallyNeeded);
		}

		public void LoadFromFile(string SourceFilename, int FramesWide, int FramesHigh, int _FrameCount)
		{
			LoadFromFile(SourceFilename, FramesWide, FramesHigh, _FrameCount, false);
		}

		public void LoadFromFile(string SourceFilename, int FramesWide, int FramesHigh)
		{
			LoadFromFile(SourceFilename, FramesWide, FramesHigh, false);
		}

		public void LoadHorizontalStripFromFile(string SourceFilename, int FramesWide, int _FrameCount)
		{
			LoadHorizontalStripFromFile(SourceFilename, FramesWide, _FrameCount, false);
		}

		public void LoadHorizontalStripFromFile(string SourceFilename, int FramesWide)
		{
			LoadHorizontalStripFromFile(SourceFilename, FramesWide, false);
		}

		public void LoadVerticalStripFromFile(string SourceFilename, int FramesHigh, int _FrameCount)
		{
			LoadVerticalStripFromFile(SourceFilename, FramesHigh, _FrameCount, false);
		}

		public void LoadVerticalStripFromFile(string SourceFilename, int FramesHigh)
		{
			LoadVerticalStripFromFile(SourceFilename, FramesHigh, false);
		}

		private void LoadFromLoadSettings()
		{
			// The file bitmap is disposed after cutting. The frames stay valid because each one is
			// drawn into its own new bitmap.
			using (Bitmap Bitmap = new Bitmap(LoadSettings.Filename))
			{
				InternalLoadFromBitmap(Bitmap, LoadSettings.FramesWide, LoadSettings.FramesHigh, LoadSettings.FrameCount);
			}
		}
		protected void InternalLoadFromBitmapWithoutCopying(Bitmap ABitmap, int FramesWide, int FramesHigh, int _FrameCount)
		{
			int X, Y, I;
			Bitmap Image;
			SpriteFrame NewFrame;
			Rectangle R;
			FrameList.DisposeOfAllDisposableItemsAndRemoveThemFromList();
			FrameList.Clear();
			// Integer division sets the cell size, so leftover pixels at the right and bottom go
			// unused: a 100-pixel-wide strip of 3 frames gives 33-pixel frames. Both counts must
			// be nonzero.
			fFrameWidth = ABitmap.Width / FramesWide;
			fFrameHeight = ABitmap.Height / FramesHigh;
			fFrameWidthAndHeightKnown = true;
			FrameList.Capacity = _FrameCount;
			I = 0;
			// Cells are taken row by row, left to right. Once _FrameCount frames exist, the break
			// leaves the inner loop and every later row breaks at once, so no more frames are cut.
			for (Y = 0; Y < FramesHigh; Y++)
			{
				for (X = 0; X < FramesWide; X++)
				{
					if (I >= _FrameCount)
					{
						break;
					}
					else
					{
						Image = new Bitmap(fFrameWidth, fFrameHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
						try
						{
							using (Graphics Graphics = Graphics.FromImage(Image))
							{
								R = new Rectangle(X * fFrameWidth, Y * fFrameHeight, fFrameWidth, fFrameHeight);
								Graphics.DrawImage(ABitmap, 0, 0, R, GraphicsUnit.Pixel);
							}
							NewFrame = new SpriteFrame();
							try
							{
								NewFrame.SetImage(Image, false);
								try
								{
									FrameList.Add(NewFrame);
								}
								catch
								{
									// With Image cleared, the outermost catch no longer disposes
									// the bitmap once it has been given to the frame.
									Image = null; // non-essential but kind of makes sense
									throw;
								}
							}
							catch
							{
								NewFrame.Dispose();
								throw;
							}
						}
						catch
						{
							// If creating or filling the frame failed before the hand-off, the new
							// bitmap is disposed here.
							if (Image != null)
								Image.Dispose();
							throw;
						}
						I++;
					}
				}
			}
			fFramesLoaded = true;
		}

		protected void InternalLoadFromBitmap(Bitmap ABitmap, int FramesWide, int FramesHigh, int _FrameCount)
		{
			int X, Y;
			// Pixels are copied into a fresh BitmapArray and the frames are cut from that copy, so
			// the caller's bitmap is only read. Both arrays are disposed once the frames exist.
			using (BitmapArray BitmapArray = new BitmapArray(ABitmap))
			{
				using (BitmapArray BitmapArray2 = new BitmapArray(BitmapArray.Width, BitmapArray.Height))
				{
					for (Y = 0; Y < BitmapArray.Height; Y++)
					{
						for (X = 0; X < BitmapArray.Width; X++)
						{
							BitmapArray2.Pixels[X, Y] = BitmapArray.Pixels[X, Y];
						}
					}
					InternalLoadFromBitmapWithoutCopying(BitmapArray2.Bitmap, FramesWide, FramesHigh, _FrameCount);
				}
			}
		}


		/// <summary>
		/// Bitmap loads clear the filename, so the set is not file-backed: it will not load lazily,
		/// and ClearNowAndReloadLaterIfNeededAgain leaves it alone.
		/// </summary>
		public void LoadFromBitmap(Bitmap ABitmap, int FramesWide, int FramesHigh, int _FrameCount)
		{
			LoadSettings.Filename = "";
			InternalLoadFromBitmap(ABitmap, FramesWide, FramesHigh, _FrameCount);
		}

		public void LoadFromBitmap(Bitmap ABitmap, int FramesWide, int FramesHigh)
		{
			LoadSettings.Filename = "";
			InternalLoadFromBitmap(ABitmap, FramesWide, FramesHigh, FramesWide * FramesHigh);
		}

		public void LoadHorizontalStripFromBitmap(Bitmap ABitmap, int FramesWide, int _FrameCount)
		{
			LoadSettings.Filename = "";
			InternalLoadFromBitmap(ABitmap, FramesWide, 1, _FrameCount);
		}

		public void LoadHorizontalStripFromBitmap(Bitmap ABitmap, int FramesWide)
		{
			LoadSettings.Filename = "";
			InternalLoadFromBitmap(ABitmap, FramesWide, 1, FramesWide);
		}

		public void LoadVerticalStripFromBitmap(Bitmap ABitmap, int FramesHigh, int _FrameCount)
		{
			LoadSettings.Filename = "";
			InternalLoadFromBitmap(ABitmap, 1, FramesHigh, _FrameCount);
		}

		public void LoadVerticalStripFromBitmap(Bitmap ABitmap, int FramesHigh)
		{
			LoadSettings.Filename = "";
			InternalLoadFromBitmap(ABitmap, 1, FramesHigh, FramesHigh);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				FrameList.Dispose();
			}
			
		}

		/// <summary>
		/// For a file-backed set, frees the frames but keeps the filename, grid and frame size, so
		/// the next indexer access reloads them. For a set loaded from a bitmap it does nothing and
		/// returns false.
		/// </summary>
		public bool ClearNowAndReloadLaterIfNeededAgain()
		{
			bool Result;
			Result = LoadSettings.Filename != "";
			if (Result)
			{
				fFramesLoaded = false;
				FrameList.DisposeOfAllDisposableItemsAndRemoveThemFromList();
				FrameList.Clear();
			}
			return Result;
		}

		/// <summary>
		/// Returns true only when this call actually read the file.
		/// </summary>
		public bool LoadNowFromFilenameIfNotAlreadyLoaded()
		{
			bool Result = false;
			if (!FramesLoaded && Filename != "")
			{
				LoadFromLoadSettings();
				Result = true;
			}
			return Result;
		}

		public int FrameWidth { get { return fFrameWidth; } }

		public int FrameHeight { get { return fFrameHeight; } }

		public bool FrameWidthAndHeightKnown { get { return fFrameWidthAndHeightKnown; } }

		public bool IsEmpty { get { return FrameCount < 1; } }

		public string Filename { get { return LoadSettings.Filename; } }

		public bool FramesLoaded { get { return fFramesLoaded; } }

		/// <summary>
		/// True when a file is recorded but its frames are not in memory, whether the load was
		/// postponed or dropped.
		/// </summary>
		public bool LoadingPostponed { get { return !FramesLoaded && Filename != ""; } }
	}
}
