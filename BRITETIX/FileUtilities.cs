using System;
using System.IO;

namespace BRITETIX {

    public static class FileUtilities {
        /// <summary>
        /// Extensions are tried in the order given, so the first one in the list that exists wins.
        /// Pass them without a leading dot, because a dot is already appended to the base name.
        /// </summary>
        public static string FindFileWithOneOfTheseExtensions(string Folder,
            string FilenameWithoutExtension,
            bool RaiseExceptionIfNoFileFound,
            params string[] Extensions) {
            // Get all files in folder
            string[] filenames = Directory.GetFiles(Folder);

            // Convert them to upper-case
            string[] filenames_UC = new string[filenames.GetUpperBound(0) + 1];
            // filenames_UC keeps the same index as filenames, so a match at j returns the original
            // full path with its original casing.
            for (int i = 0; i <= filenames.GetUpperBound(0); i++)
                filenames_UC[i] = Path.GetFileName(filenames[i]).ToUpper();

            // Convert the filename to UC and add a . to the end
            FilenameWithoutExtension = (FilenameWithoutExtension + ".").ToUpper();

            // Go thru the extensions
            for (int i = 0; i <= Extensions.GetUpperBound(0); i++) {
                // Concatenate the filename and extension
                string filenameToFind_UC = FilenameWithoutExtension + Extensions[i].ToUpper();
                // Look for the filename. If found, return it
                for (int j = 0; j <= filenames_UC.GetUpperBound(0); j++)
                    if (filenames_UC[j] == filenameToFind_UC)
                        return filenames[j];
            }
            // File not found. Raise the ex if asked to
            string ret = "";
            // This is also reached when Extensions is empty.
            if (RaiseExceptionIfNoFileFound)
                throw new FileNotFoundException("No file found with name \"" + FilenameWithoutExtension + ".*\" and appropriate extension in folder \"" + Folder + "\"");
            return ret;
        }

        public static string FindFileWithOneOfTheseExtensions(string Folder,
            string FilenameWithoutExtension,
            params string[] Extensions) {
            // Here a missing file gives an empty string rather than an exception.
            return FindFileWithOneOfTheseExtensions(Folder, FilenameWithoutExtension, false, Extensions);
        }
    }
}
