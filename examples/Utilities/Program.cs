// An example of four of BRITETIX's utilities used the way a caller uses them:
//   Utilities <input.csv> <output.csv> <wallpaper image> [LANGUAGE:<name>]
// reads the CSV file value by value (CsvReader) and writes it back out (CsvWriter), prints text
// by id in the chosen language from languages.csv (Loc), sets and reads back a feature flag
// (FeatureUnlocker) and sets the wallpaper (Wallpaper).
using System;
using System.IO;
using System.Text;
using BRITETIX;

namespace Utilities
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("usage: Utilities <input.csv> <output.csv> <wallpaper image> [LANGUAGE:<name>]");
                return 2;
            }

            using (var input = new StreamReader(args[0], Encoding.UTF8))
            using (var output = new StreamWriter(args[1], false, Encoding.UTF8))
            {
                var reader = new CsvReader(input);
                reader.TrimUnquotedLeadingSpaces = true;
                var writer = new CsvWriter(output, ',', '"');
                writer.UseMinimalQuotes = true;
                int row = 0;
                CsvValue value;
                while ((value = reader.ReadNextValue()) != null)
                {
                    if (value.RowIndex != row)
                    {
                        writer.WriteNewline();
                        row = value.RowIndex;
                    }
                    writer.WriteValue(value.Text);
                    Console.WriteLine("row " + value.RowIndex + ", column " + value.ColumnIndex + (value.WasQuoted ? ", quoted" : "") + ": " + value.Text);
                }
                writer.WriteNewline();
                Console.WriteLine("read " + reader.RowCount + " rows of up to " + reader.ColumnCount + " values; written to " + args[1]);
            }

            Console.WriteLine("languages: " + string.Join(", ", Loc.GetLanguages()) + "; chosen: " + (Loc.LanguageIndex >= 0 ? Loc.GetLanguage(Loc.LanguageIndex) : "none"));
            for (int id = 0; id < Loc.Id.Count; id++)
                Console.WriteLine("text " + id + ": " + Loc.Id[id]);

            var features = new FeatureUnlocker();
            features["Example pack", 1] = true;
            Console.WriteLine("feature 1 of \"Example pack\" is " + (new FeatureUnlocker()["Example pack", 1] ? "on" : "off") + ", feature 2 is " + (features["Example pack", 2] ? "on" : "off") + "; stored in " + features.StorageFolder);

            Console.WriteLine("wallpaper set to " + args[2] + ": " + Wallpaper.SetWallpaper(args[2], WallpaperStyle.Stretch));
            return 0;
        }
    }
}
