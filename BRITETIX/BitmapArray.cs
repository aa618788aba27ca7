/*
 * Wraps a GDI+ Bitmap in 32bpp ARGB format whose pixel memory is a pinned managed int array, so
 * pixels can be read and written as packed ints or channel by channel. Every constructor sets the
 * width and height and then calls CreateBitmapAndArray, which sizes and pins the array and builds
 * the Bitmap over its address. Pixel members reach the array through PixelArray, which locks the
 * Bitmap on first use; reading the Bitmap property unlocks it, so each switch between pixel access
 * and Bitmap use changes the lock state. Dispose takes the Bitmap through that property, so it is
 * unlocked before the pin and the Bitmap are released.
 */
namespace BRITETIX
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using System.Diagnostics;
	using System.Drawing.Imaging;
	
	//This class allows direct access to the bitmap data stored in memory.
	//The format of the bitmap pixels is always ARGB (32bpp), with 8 bits per channel.
	
	public class BitmapArray:FinalizableObject
	{
		/// <summary>
		/// Row length in bytes handed to the Bitmap, Width * 4, so consecutive rows lie Width ints
		/// apart in the array, which is what GetPixelIndex assumes.
		/// </summary>
		private int fStride;
		private int fHeight;
		private int fWidth;
		private Bitmap fBitmap;
		private int[] fPixelArray;
		/// <summary>
		/// Pins the array so the garbage collector cannot move it while the Bitmap reads and writes
		/// its memory; null once disposed, which makes a second Dispose do nothing.
		/// </summary>
		private GCHandle? Handle;
		/// <summary>
		/// Under Mono's GDI+ the Bitmap keeps its own copy of what a Graphics draws on it. While
		/// the array is in use the Bitmap is held locked, which copies those pixels into the
		/// array; the next use of Bitmap unlocks it, which copies the array's pixels back.
		/// </summary>
		private BitmapData LockedBitmapData;
		/// <summary>
		/// Every pixel member reads the array through this getter, so any pixel access first locks
		/// the whole Bitmap in read/write mode if it is not already locked.
		/// </summary>
		private int[] PixelArray
		{
			get
			{
				if (LockedBitmapData == null)
					LockedBitmapData = fBitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
				return fPixelArray;
			}
		}
		private int PixelFormatSizeInBytes;
		
		public BitmapArray Pixels => this;

		/// <summary>
		/// Row-major pixel as a packed ARGB int; x is not checked against Width, so with Width 100
		/// the call [103, 2] gives index 303, the same pixel as [3, 3].
		/// </summary>
		public int this[int x, int y]
		{
			get
			{
				return PixelArray[GetPixelIndex(x, y)];
			}
			set
			{
				PixelArray[GetPixelIndex(x, y)] = value;
			}
		}

		/// <summary>
		/// Raw access by the linear index that GetPixelIndex and GetStartOfRow return.
		/// </summary>
		public int this[int index]
		{
			get
			{
				return PixelArray[index];
			}
			set
			{
				PixelArray[index] = value;
			}
		}

		/// <summary>
		/// ARGBToInt clamps each channel of the record to 0..255 before packing.
		/// </summary>
		public void set_PixelsARGB(int x, int y, ARGBRecord value)
		{
			this[x, y] = GraphicUtilities.ARGBToInt(value);
		}

		public void set_PixelsARGB(int index, ARGBRecord value)
		{
			PixelArray[index] = GraphicUtilities.ARGBToInt(value);
		}

		public ARGBRecord get_PixelsARGB(int index)
		{
			return GraphicUtilities.IntToARGB(PixelArray[index]);
		}

		public void set_PixelsA(int x, int y, int value)
		{
			this.set_PixelsA(this.GetPixelIndex(x, y), value);
		}

		public int get_PixelsA(int x, int y)
		{
			return this.get_PixelsA(this.GetPixelIndex(x, y));
		}

		/// <summary>
		/// Replaces only bits 24-31; the value is clamped first, so 300 stores 255 and -1 stores 0,
		/// while the R, G and B bits are kept.
		/// </summary>
		public void set_PixelsA(int index, int value)
		{
			value = GraphicUtilities.RestrictColorElementRange(value);
			uint PixelRecord;
			// Casting before the shift keeps the mask a positive uint constant, since 255 << 24 as
			// an int is negative.
			uint Mask = (uint)byte.MaxValue << 24;
			PixelRecord = (uint)PixelArray[index];
			PixelRecord = PixelRecord & ~Mask;
			PixelRecord = PixelRecord | ((uint)value << 24);
			PixelArray[index] = (int)PixelRecord;
		}

		/// <summary>
		/// Masks and shifts down the top byte; for the pixel 0x80FF4020 this gives 0x80, that is
		/// 128.
		/// </summary>
		public int get_PixelsA(int index)
		{
			uint PixelRecord;
			uint Mask = (uint)byte.MaxValue << 24;
			PixelRecord = (uint)PixelArray[index];
			PixelRecord = PixelRecord & Mask;
			PixelRecord = PixelRecord >> 24;
			return Convert.ToInt32(PixelRecord);
		}

		public void set_PixelsR(int x, int y, int value)
		{
			this.set_PixelsR(this.GetPixelIndex(x, y), value);
		}

		public int get_PixelsR(int x, int y)
		{
			return this.get_PixelsR(this.GetPixelIndex(x, y));
		}

		/// <summary>
		/// Same pattern as set_PixelsA for bits 16-23; after clamping, value &lt;&lt; 16 is never
		/// negative, so Convert.ToUInt32 cannot throw.
		/// </summary>
		public void set_PixelsR(int index, int value)
		{
			value = GraphicUtilities.RestrictColorElementRange(value);
			uint PixelRecord;
			uint Mask = byte.MaxValue << 16;
			PixelRecord = (uint)PixelArray[index];
			PixelRecord = PixelRecord & ~Mask;
			PixelRecord = PixelRecord | Convert.ToUInt32(value << 16);
			PixelArray[index] = (int)PixelRecord;
		}

		/// <summary>
		/// For 0x80FF4020 the masked value 0x00FF0000 shifted right by 16 gives 255.
		/// </summary>
		public int get_PixelsR(int index)
		{
			uint PixelRecord;
			uint Mask = byte.MaxValue << 16;
			PixelRecord = (uint)PixelArray[index];
			PixelRecord = PixelRecord & Mask;
			PixelRecord = PixelRecord >> 16;
			return Convert.ToInt32(PixelRecord);
		}

		public void set_PixelsG(int x, int y, int value)
		{
			this.set_PixelsG(this.GetPixelIndex(x, y), value);
		}

		public int get_PixelsG(int x, int y)
		{
			return this.get_PixelsG(this.GetPixelIndex(x, y));
		}

		public void set_PixelsG(int index, int value)
		{
			value = GraphicUtilities.RestrictColorElementRange(value);
			uint PixelRecord;
			uint Mask = byte.MaxValue << 8;
			PixelRecord = (uint)PixelArray[index];
			PixelRecord = PixelRecord & ~Mask;
			PixelRecord = PixelRecord | Convert.ToUInt32(value << 8);
			PixelArray[index] = (int)PixelRecord;
		}

		/// <summary>
		/// Bits 8-15; for 0x80FF4020 green reads 0x40, that is 64.
		/// </summary>
		public int get_PixelsG(int index)
		{
			uint PixelRecord;
			uint Mask = byte.MaxValue << 8;
			PixelRecord = (uint)PixelArray[index];
			PixelRecord = PixelRecord & Mask;
			PixelRecord = PixelRecord >> 8;
			return Convert.ToInt32(PixelRecord);
		}

		public void set_PixelsB(int x, int y, int value)
		{
			this.set_PixelsB(this.GetPixelIndex(x, y), value);
		}

		public int get_PixelsB(int x, int y)
		{
			return this.get_PixelsB(this.GetPixelIndex(x, y));
		}

		/// <summary>
		/// Blue sits in the lowest byte, so no shift is needed.
		/// </summary>
		public void set_PixelsB(int index, int value)
		{
			value = GraphicUtilities.RestrictColorElementRange(value);
			uint PixelRecord;
			uint Mask = byte.MaxValue;
			PixelRecord = (uint)PixelArray[index];
			PixelRecord = PixelRecord & ~Mask;
			PixelRecord = PixelRecord | Convert.ToUInt32(value);
			PixelArray[index] = (int)PixelRecord;
		}

		public int get_PixelsB(int index)
		{
			uint PixelRecord;
			uint Mask = byte.MaxValue;
			PixelRecord = (uint)PixelArray[index];
			PixelRecord = PixelRecord & Mask;
			return Convert.ToInt32(PixelRecord);
		}

		/// <summary>
		/// Bytes covered by Width × Height pixels, e.g. 10 × 5 gives 200.
		/// </summary>
		public int SizeOfArrayInBytes
		{
			get
			{
				return Width * Height * PixelFormatSizeInBytes;
			}
		}

		/// <summary>
		/// Reading this locks the Bitmap like any other pixel access.
		/// </summary>
		public object Array
		{
			get
			{
				return PixelArray;
			}
		}
		
		/// <summary>
		/// Reads Width and Height, so the fields must be set before the call.
		/// </summary>
		private void CreateBitmapAndArray()
		{
			PixelFormatSizeInBytes = Image.GetPixelFormatSize(PixelFormat.Format32bppArgb) / 8;
			Debug.Assert(PixelFormatSizeInBytes == 4, "(PixelFormatSizeInBytes = 4)");
			fStride = Width * PixelFormatSizeInBytes;
			fPixelArray = new int[Stride * Height];
			Handle = GCHandle.Alloc(fPixelArray, GCHandleType.Pinned);

			//...create bitmap...	
			IntPtr imgPtr = Marshal.UnsafeAddrOfPinnedArrayElement(fPixelArray, 0);
			// The Bitmap draws straight into the pinned array; its Stride argument is in bytes.
			fBitmap = new Bitmap(Width, Height, Stride, PixelFormat.Format32bppArgb, imgPtr);
		}

		/// <summary>
		/// Copies at the source's own pixel size with no scaling; it draws on fBitmap directly, not
		/// through the Bitmap property, and the array has not been locked yet.
		/// </summary>
		private void CreateBitmapAndArrayFromImage(Image ExistingImageToCopy)
		{
			//...create bitmap...
			fWidth = ExistingImageToCopy.Width;
			fHeight = ExistingImageToCopy.Height;

			CreateBitmapAndArray();

			//...copy image...
			Graphics g = Graphics.FromImage(fBitmap);
			try
			{
				g.DrawImageUnscaledAndClipped(ExistingImageToCopy, new Rectangle(0, 0,
				   ExistingImageToCopy.Width, ExistingImageToCopy.Height));
			}
			finally
			{
				g.Dispose();
			}
		}

		//Public constructors

		//Create as an empty image with specified dimensions.
		public BitmapArray(int _Width, int _Height)
		{
			fWidth = _Width;
			fHeight = _Height;
			CreateBitmapAndArray();
		}

		//Create from an existing image.
		public BitmapArray(Image ExistingImageToCopy)
		{
			CreateBitmapAndArrayFromImage(ExistingImageToCopy);
		}


        /// <summary>
        /// The loaded image is copied into this object's own array and disposed at once, even if
        /// the copy throws, so this object does not keep the file open.
        /// </summary>
        public BitmapArray(string ImageFilename)
        {
            Bitmap NewBitmap = new Bitmap(ImageFilename);
            try
            {
                CreateBitmapAndArrayFromImage(NewBitmap);
            }
            finally
            {
                NewBitmap.Dispose();
            }
        }



        /// <summary>
        /// Same as the file constructor; the stream only has to stay readable until the copy is
        /// done.
        /// </summary>
        public BitmapArray(System.IO.Stream ImageStream)
        {
            Bitmap NewBitmap = new Bitmap(ImageStream);
            try
            {
                CreateBitmapAndArrayFromImage(NewBitmap);
            }
            finally
            {
                NewBitmap.Dispose();
            }
        }
		
		/// <summary>
		/// Fields are cleared before freeing so a repeated call finds Handle null and stops; an
		/// error is rethrown only when disposing is true and swallowed otherwise.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
			    if (Handle != null)
				{
					GCHandle h = Handle.Value;
					// Going through the property unlocks the Bitmap first if pixel access left it
					// locked.
					Bitmap b = Bitmap;
					
					Handle = null;
					fBitmap = null;
					
					h.Free();
					b.Dispose();
				}
			}
			catch
			{
				if (disposing)
					throw;
			}
		}

		/// <summary>
		/// Index of the row's first pixel: with Width 100, row 3 starts at 300.
		/// </summary>
		public int GetStartOfRow(int RowIndex)
		{
			return GetPixelIndex(0, RowIndex);
		}

		public int GetPixelIndex(int x, int y)
		{
			return y * Width + x;
		}

		public int Stride
		{
			get
			{
				return fStride;
			}
		}

		public int Width
		{
			get
			{
				return fWidth;
			}
		}

		public int Height
		{
			get
			{
				return fHeight;
			}
		}

		/// <summary>
		/// Releases any lock taken by PixelArray before handing out the Bitmap, so the caller never
		/// receives it locked; the next pixel access locks it again.
		/// </summary>
		public Bitmap Bitmap
		{
			get
			{
				if (LockedBitmapData != null)
				{
					fBitmap.UnlockBits(LockedBitmapData);
					LockedBitmapData = null;
				}
				return fBitmap;
			}
		}
	}

}
