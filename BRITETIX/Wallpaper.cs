using System.Runtime.InteropServices;

namespace BRITETIX {
    /// <summary>
    /// The members are passed to native code only through WallpaperStyleToInt, never by casting, so
    /// adding a member here also needs a case there.
    /// </summary>
    public enum WallpaperStyle
    {
        Centered,
        Tiled,
        Stretch
    }
	
    /// <summary>
    /// Allows you to set the user's desktop wallpaper using an image or BMP.
    /// </summary>
    /// <example>
    /// <code>
    /// bool success = Wallpaper.SetWallpaperImageFile(@"c:\test.bmp");
    /// bool success = Wallpaper.SetActiveDesktopWallpaper(@"c:\test.jpg", WallpaperStyle.Centered);
    /// bool success = Wallpaper.SetWallpaper(@"c:\test.bmp", WallpaperStyle.Tiled);
    /// </code>
    /// </example>
    public static class Wallpaper {
    #region DLL Imports

        /// <summary>
        /// CharSet.Ansi marshals the path as a single-byte ANSI string, so characters outside the
        /// current code page may not survive into the native call.
        /// </summary>
        [DllImport("WallpaperUnmanaged.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SetWallpaperImageFile", CharSet = CharSet.Ansi)]
        static extern bool InternalSetWallpaperImageFile(string BmpFilename);

        /// <summary>
        /// No CharSet is given because only an int crosses the boundary, and the bool return uses
        /// the default Win32 BOOL marshaling as a 4-byte value.
        /// </summary>
        [DllImport("WallpaperUnmanaged.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SetWallpaperStyle")]
        static extern bool InternalSetWallpaperStyle(int WallpaperStyle);

        [DllImport("WallpaperUnmanaged.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SetWallpaper", CharSet = CharSet.Ansi)]
        static extern bool InternalSetWallpaper(string BMPFilename, int WallpaperStyle);

        [DllImport("WallpaperUnmanaged.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SetActiveDesktopWallpaperImageFile", CharSet = CharSet.Ansi)]
        static extern bool InternalSetActiveDesktopWallpaperImageFile(string Filename);

        [DllImport("WallpaperUnmanaged.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SetActiveDesktopWallpaperStyle")]
        static extern bool InternalSetActiveDesktopWallpaperStyle(int WallpaperStyle);

        [DllImport("WallpaperUnmanaged.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SetActiveDesktopWallpaper", CharSet = CharSet.Ansi)]
        static extern bool InternalSetActiveDesktopWallpaper(string Filename, int WallpaperStyle);

        [DllImport("WallpaperUnmanaged.dll", CallingConvention = CallingConvention.StdCall, EntryPoint = "SetWallpaperPosition")]
        static extern bool InternalSetWallpaperPosition(int x, int y);
    
    #endregion

    #region Private Methods

        /// <summary>
        /// The native library takes the style as an int, so this mapping fixes the wire values at
        /// 0, 1 and 2 regardless of the enum's declared order. Reordering the enum is harmless, but
        /// changing these numbers changes what the native side receives.
        /// </summary>
        static int WallpaperStyleToInt(WallpaperStyle ws) {
            switch (ws) {
                case WallpaperStyle.Centered:
                    return 0;
                case WallpaperStyle.Tiled:
                    return 1;
                case WallpaperStyle.Stretch:
                    return 2;
            }	

            // Any value outside the three named members, such as a cast integer, falls through to
            // 0 and is sent as Centered rather than being rejected.
            return 0;
        }
    
    #endregion

    #region Methods

        /// <summary>
        /// Sets the user's desktop wallpaper using a bitmap.
        /// </summary>
        /// <param name="BmpFilename">The BMP filename including the complete path.</param>
        /// <returns>True of the operation was successfull.</returns>
        public static bool SetWallpaperImageFile(string BmpFilename) {
            return InternalSetWallpaperImageFile(BmpFilename);
        }

        /// <summary>
        /// Sets the user's desktop wallpaper style.
        /// </summary>
        /// <param name="WallpaperStyle">The WallpaperStyle value.</param>
        /// <returns>True of the operation was successfull.</returns>
        public static bool SetWallpaperStyle(WallpaperStyle WallpaperStyle) {
            // Only the style is sent here, so the image already set is kept and just its display
            // mode changes.
            return InternalSetWallpaperStyle(WallpaperStyleToInt(WallpaperStyle));
        }

        /// <summary>
        /// Sets the user's desktop wallpaper.
        /// </summary>
        /// <param name="WallpaperStyle">The WallpaperStyle value.</param>
        /// <param name="BMPFilename">The BMP filename including the complete path.</param>
        /// <returns>True of the operation was successfull.</returns>
        public static bool SetWallpaper(string BMPFilename, WallpaperStyle WallpaperStyle) {
            // Image and style go in a single native call, so there is no moment where the new
            // image shows with the old style.
            return InternalSetWallpaper(BMPFilename, WallpaperStyleToInt(WallpaperStyle));
        }

        /// <summary>
        /// Sets the users's active desktop wallpaper using an image or BMP.
        /// </summary>
        /// <param name="Filename">The image or BMP filename including the complete path.</param>
        /// <returns>True of the operation was successfull.</returns>
        public static bool SetActiveDesktopWallpaperImageFile(string Filename) {
            return InternalSetActiveDesktopWallpaperImageFile(Filename);
        }

        /// <summary>
        /// Sets the user's active desktop wallpaper style.
        /// </summary>
        /// <param name="WallpaperStyle">The WallpaperStyle value.</param>
        /// <returns>True of the operation was successfull.</returns>
        public static bool SetActiveDesktopWallpaperStyle(WallpaperStyle WallpaperStyle) {
            return InternalSetActiveDesktopWallpaperStyle(WallpaperStyleToInt(WallpaperStyle));
        }

        /// <summary>
        /// Sets the user's active desktop wallpaper using an image or BMP.
        /// </summary>
        /// <param name="Filename">The image or BMP filename including the complete path.</param>
        /// <param name="WallpaperStyle">The WallpaperStyle value.</param>
        /// <returns>True of the operation was successfull.</returns>
        public static bool SetActiveDesktopWallpaper(string Filename, WallpaperStyle WallpaperStyle) {
            // Both values go through the Active Desktop entry point in one call, kept separate
            // from the plain SetWallpaper path.
            return InternalSetActiveDesktopWallpaper(Filename, WallpaperStyleToInt(WallpaperStyle));
        }

        /// <summary>
        /// Sets the position of the desktop wallpaper.
        /// </summary>
        /// <param name="x">The x position.</param>
        /// <param name="y">The y position.</param>
        /// <returns>True of the operation was successfull.</returns>
        public static bool SetWallpaperPosition(int x, int y) {
            // The coordinates are passed through unchecked, so any range rule, including for
            // negative values, is left to the native side.
            return InternalSetWallpaperPosition(x, y);
        }
        
    #endregion
    }
}
