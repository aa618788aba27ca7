using System;
using System.IO;
using System.Windows.Forms;
using System.Text;

namespace BRITETIX
{
    // NOTE:
    // You can use Loc as follows:
    //		string EnglishString = Loc.Id[Loc.Index_EnglishString];
    //		Where Index_EnglishString is the index of the word in languages.csv
    // You can change the language at any time by
    //		Loc.LanguageIndex = 3;
    //		string EnglishString = Loc.Id[Loc.Index_EnglishString];

	// Uses the CSV library for parsing/loading a .csv file.

	public static class Loc
	{
        private static IdCollection id;
        private static LanguageCollection _languages;
        public static LanguageCollection Languages { get { return _languages; } }
        public static IdCollection Id { get { return id; } }
		public static int LanguageIndex { get; set; }
        /// <summary>
        /// Derived from the languages array, so this is 0 until a file has been loaded.
        /// </summary>
        public static int LanguageCount { get { return languages.GetUpperBound(0) + 1; } }
        public static int IdentifierCount { get { return LanguageData.GetUpperBound(1) + 1; } }

		// When a comma-separated list is loaded, a 2-dimensional array 
		// holds all the identifiers and translations.
        // Language data is a 2D array so that the set of identifiers for a given language
        //   are all in a (presumably) consecutive range of memory.
		private static string[,] LanguageData = new string[0,0];

		// A 1-dimensional array of just the language names,
		// fetched from the first row of the csv
		private static string[] languages = new string[0];

		// Constructor
		static Loc()
		{
			LanguageIndex = -1;
			id = new IdCollection();
			_languages = new LanguageCollection();

			LoadLanguageData();

			string language;
			if(FindLanguageInCommandLineArguments(out language, true))
			{
				LanguageIndex = IndexOfLanguage(language);
			}

			// Falls back to the first language when no argument matched. With no file or no
			// language columns, LanguageIndex stays -1 and every lookup returns an empty string.
			if(LanguageIndex < 0 && LanguageCount > 0)
			{
				LanguageIndex = 0;  // Default to first language.
			}
		}

		// Summary
		//		This function gets the text for the current language for a 
		//		specific piece of text.
		public static string GetIdentifier(int IdentifierIndex)
		{
			// Declarations
			string TheString = "";

			// Method
			if(LanguageIndex >= 0 && LanguageIndex < LanguageCount 
				&& IdentifierIndex >= 0 && IdentifierIndex < IdentifierCount)
			{
				TheString = LanguageData[LanguageIndex, IdentifierIndex];

				// Gap identifiers and cells missing from short rows are null here, so callers
				// always get a string.
				if(TheString == null)
				{
					TheString = "";
				}
			}

			return TheString;
		}

		// Summary
		//		This function returns a string array of the available
		//		languages.
		public static string[] GetLanguages()
		{
			// Declarations
			string[] temparray = new string[languages.GetUpperBound(0)+1];

			// Method
			languages.CopyTo(temparray, 0);

			// Returns a copy, so callers cannot change the internal list.
			return temparray;
		}

		public static string GetLanguage(int index)
		{
			// Has no range check, so an index outside 0 to LanguageCount-1 throws
			// IndexOutOfRangeException.
			return languages[index];
		}

		// Summary
		//		This function returns the index of a language given the language name.
		public static int IndexOfLanguage(string LanguageName)
		{
			// Declarations
			LanguageName = LanguageName.Trim().ToUpper();

			// Method
			for(int i = 0; i < LanguageCount; i ++)
			{
				// The comparison ignores case because both sides are upper-cased. Leading or
				// trailing spaces are removed only from the requested name.
				string CurLang = languages[i].ToUpper();
				if(CurLang == LanguageName)
				{
					return i;
				}
			}

			return -1;
		}

		// Summary
		//		This function searches the command line arguments for a language
		//		Usage: app.exe LANGUAGE:spanish
		public static bool FindLanguageInCommandLineArguments(out string Language, bool RestrictOutputToKnownLanguages)
		{
			// Declarations
			string[] CommandLineArgs = System.Environment.GetCommandLineArgs();

			// Method
			for(int i = 0; i <= CommandLineArgs.GetUpperBound(0); i ++)
			{
				string CurCommand = CommandLineArgs[i];
				if(CurCommand.ToUpper().StartsWith("LANGUAGE:"))
				{
					CurCommand = CurCommand.Substring("LANGUAGE:".Length);
					CurCommand = CurCommand.Trim();
					
					if(RestrictOutputToKnownLanguages)
					{
						// Unknown names are passed over and later arguments are still searched.
						// The first known name wins.
						if(IndexOfLanguage(CurCommand)>=0)
						{
							Language = CurCommand;
							return true;
						}
					}
                    else
					{
						Language = CurCommand;
						return true;
					}
				}
			}

			Language = "";
			return false;
		}

        // Called in the constructor.
		public static void LoadLanguageData()
		{
			// Declarations
			string executabledir = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
			string languagesfile = Path.Combine(executabledir, "languages.csv");

			// Method
			LanguageData = new string[0,0];
			// Clears both tables first, so a missing file leaves them empty instead of keeping
			// data from an earlier load.
			languages = new string[0];

			if(System.IO.File.Exists(languagesfile))
			{
				// Load/Parse the CSV file.

				// First, goes through the file once to count the rows and columns.
				// Then, goes through a second time to actually fetch the values.
				string[,] CSV_Data;
				CsvReader Reader;
				using(StreamReader StreamR = new StreamReader(languagesfile, Encoding.UTF8))
				{
					Reader = new CsvReader(StreamR);
					while(Reader.ReadNextValue() != null);
					// Sizes the table from the counts gathered by the first full pass. The second
					// pass then fills it, and Reader keeps those counts for the loops below.
					CSV_Data = new string[Reader.ColumnCount, Reader.RowCount];
				}
				using(StreamReader StreamR = new StreamReader(languagesfile, Encoding.UTF8))
				{
					Reader = new CsvReader(StreamR);
					CsvValue value;
					while((value = Reader.ReadNextValue())!=null)
					{
						CSV_Data[value.ColumnIndex, value.RowIndex] = value.Text;
					}
				}

				// Assigns values to LanguageData.
				int columnCount = Reader.ColumnCount;
				// An empty file leaves both tables empty.
				if(columnCount <= 0)
					return;

				// temporarily saves the first row (names of every language).
				languages = new string[columnCount-1];
				for(int column=1; column<Reader.ColumnCount; column++)
				{
					// Column 0 holds the identifiers, so language i comes from column i+1. Names
					// are trimmed so they can match trimmed arguments in IndexOfLanguage; a header
					// cell missing from a short first row gives an empty name.
					languages[column-1] = (CSV_Data[column,0] ?? "").Trim();
				}

				// Find the highest identifier
				int maxIdentifier = -1;
				for(int row=1; row<Reader.RowCount; row++)
				{
					string stringVal = CSV_Data[0, row];
					if(stringVal==null) continue;
					else stringVal = stringVal.Trim();
					
					int rowIndex;
					if(int.TryParse(stringVal, out rowIndex) && rowIndex > maxIdentifier)
						maxIdentifier = rowIndex;
				}

				// Setup the language list as a 2D array data[lang, id].
				int identifierCount = maxIdentifier+1;
				// Rows are sized by the highest numeric identifier, not the number of rows. Ids 0,
				// 2 and 5 give 6 slots, and slots 1, 3 and 4 stay null.
				LanguageData = new string[LanguageCount, identifierCount];

				// Copy the data for each identifier and language,
				//      skipping over invalid identifiers.
				for(int row=1; row<Reader.RowCount; row++)
				{
					string stringVal = CSV_Data[0, row];
					if(stringVal==null) continue;
					else stringVal = stringVal.Trim();

					int identifier;
					// Rows whose first cell is not an integer, or is negative, are skipped. If an
					// identifier appears twice, the later row overwrites the earlier one.
					if(int.TryParse(stringVal, out identifier) && identifier >= 0)
					{
						for(int column=1; column<Reader.ColumnCount; column++)
						{
							int lang = column - 1;
							LanguageData[lang, identifier] = CSV_Data[column, row];
						}
					}
				}
			}
		}

		/// <summary>
		/// Lets callers index texts as Loc.Id[n], which always goes through GetIdentifier's bounds
		/// checks.
		/// </summary>
		public class IdCollection
		{
			public string this[int index]
			{
				get
				{
					return GetIdentifier(index);
				}
			}
            public int Count
            {
                get
                {
                    return IdentifierCount;
                }
            }
		}

		public class LanguageCollection
		{
			public string this[int index]
			{
				get
				{
					return GetLanguage(index);
				}
			}
            public int Count
            {
                get
                {
                    return LanguageCount;
                }
            }
		}

	}
}
