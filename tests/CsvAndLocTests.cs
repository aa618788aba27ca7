/*
 * Checks CsvReader by reading strings through a UTF-8 memory stream and flattening each value into
 * a row, column, flags and text string, so one list comparison covers a whole input. Writer output
 * is read back to check the round trip. The Loc checks change the static language index and move
 * languages.csv aside for a while, then restore and reload it in finally so later code sees the
 * original data.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using BRITETIX;
using Xunit;

// The CSV reader and writer in BRITETIX/, and its Loc over the languages.csv beside the program.
public class CsvAndLocTests
{
    static CsvReader Reader(string text)
    {
        return new CsvReader(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text))));
    }

    // Each value as "row,column" with q where it was quoted and u where its quote was left open.
    static List<string> Values(CsvReader reader)
    {
        var values = new List<string>();
        CsvValue value;
        while ((value = reader.ReadNextValue()) != null)
            values.Add(value.RowIndex + "," + value.ColumnIndex + (value.WasQuoted ? "q" : "") + (value.QuotesLeftUnterminated ? "u" : "") + ":" + value.Text);
        return values;
    }

    [Fact]
    public void CsvValuesAreReadByRowAndColumnWithQuotesTrimmingAndLineEnds()
    {
        // Blank lines are skipped, so d is row 1 even though two line ends come before it. A lone
        // \r also ends a row, making e row 2. Text after a closing quote (the x) is not part of
        // the value.
        CsvReader reader = Reader(" a ,\"b, \"\"c\"\"\" x,\r\n\r\n\n d\re\r\n");
        reader.TrimUnquotedLeadingSpaces = true;
        Assert.Equal(new[] { "0,0:a", "0,1q:b, \"c\"", "0,2:", "1,0:d", "2,0:e" }, Values(reader));
        // ColumnCount is the widest row: row 0 has three values, the last one empty.
        Assert.Equal(3, reader.RowCount);
        Assert.Equal(3, reader.ColumnCount);

        // With ' as the quote character, the quoted line break comes back as \r\n. Double quotes
        // are ordinary text, the kept blank line becomes row 1 with one empty value, and a quote
        // still open at the end of input gives flags q and u.
        reader = Reader("1;'x\ny';z\n\n2;\"3\"\n'open");
        reader.Comma = ';';
        reader.Quote = '\'';
        reader.IgnoreBlankLines = false;
        Assert.Equal(new[] { "0,0:1", "0,1q:x\r\ny", "0,2:z", "1,0:", "2,0:2", "2,1:\"3\"", "3,0qu:open" }, Values(reader));
    }

    [Fact]
    public void CsvValuesAreWrittenQuotedAlwaysOrOnlyWhenNeeded()
    {
        var output = new MemoryStream();
        using (var stream = new StreamWriter(output))
        {
            // By default every value is quoted and inner quotes are doubled. With
            // UseMinimalQuotes, only values holding a comma, a leading space, a line break or a
            // quote are quoted, and the empty value is written bare.
            var writer = new CsvWriter(stream, ',', '"');
            writer.WriteValue("a");
            writer.WriteValue("b\"c");
            writer.WriteNewline();
            writer.UseMinimalQuotes = true;
            foreach (string value in new[] { "plain", "with,comma", " spaced", "two\nlines", "say \"hi\"", "" })
                writer.WriteValue(value);
            writer.WriteNewline();
        }
        string written = Encoding.UTF8.GetString(output.ToArray());
        Assert.Equal("\"a\",\"b\"\"c\"\r\nplain,\"with,comma\",\" spaced\",\"two\nlines\",\"say \"\"hi\"\"\",\r\n", written);

        CsvReader reader = Reader(written);
        // Keeps the \n inside the written value unchanged instead of turning it into \r\n, so the
        // round trip matches.
        reader.AdjustToCRLFInMultilineValues = false;
        Assert.Equal(new[] { "0,0q:a", "0,1q:b\"c", "1,0:plain", "1,1q:with,comma", "1,2q: spaced", "1,3q:two\nlines", "1,4q:say \"hi\"", "1,5:" }, Values(reader));
    }

    [Fact]
    public void LocGivesTextsByIdInTheChosenLanguage()
    {
        Assert.Equal(new[] { "English", "French" }, Loc.GetLanguages());
        // Matching ignores case and surrounding spaces, and an unknown name gives -1.
        Assert.Equal(1, Loc.IndexOfLanguage(" french "));
        Assert.Equal(-1, Loc.IndexOfLanguage("German"));
        string language;
        Assert.False(Loc.FindLanguageInCommandLineArguments(out language, true));
        Loc.LanguageIndex = 0;
        Assert.Equal("Pieces, puzzles", Loc.Id[1]);
        Loc.LanguageIndex = Loc.IndexOfLanguage("FRENCH");
        Assert.Equal("Bonjour", Loc.Id[0]);
        Assert.Equal("Dites « bravo »", Loc.Id[2]);
        // A missing text and an id of -1 both give an empty string.
        Assert.Equal("", Loc.Id[3]);
        Assert.Equal("", Loc.Id[-1]);

        string file = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "languages.csv");
        File.Move(file, file + ".away");
        try
        {
            // Without the file, no languages load and every id gives empty text.
            Loc.LoadLanguageData();
            Assert.Equal(0, Loc.LanguageCount);
            Assert.Equal("", Loc.Id[0]);

            // A header row shorter than a later row.
            File.WriteAllText(file, "Id,English\n0,Hi,Salut\n");
            Loc.LoadLanguageData();
            // A row wider than the header adds an unnamed language. Because the language index is
            // still 1 from before, id 0 gives the third column, Salut.
            Assert.Equal(new[] { "English", "" }, Loc.GetLanguages());
            Assert.Equal("Salut", Loc.Id[0]);
        }
        finally
        {
            File.Delete(file);
            File.Move(file + ".away", file);
            // Reloaded once the real file is back, so the original texts return.
            Loc.LoadLanguageData();
        }
        Assert.Equal("Bonjour", Loc.Id[0]);
    }
}
