using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Web;
using System.Security.Cryptography;
using System.Security.Principal;

namespace BRITETIX {
   public class CsvReader {
      /* Prior knowledge. */
      const char CarriageReturn  = '\r';
      const char LineFeed        = '\n';
      const int CharBufferSize   = 2048;

      /// <summary>
      /// Both start at -1, so RowCount and ColumnCount are 0 until the first value is read.
      /// </summary>
      private int highestRowIndexSoFar = -1;
      private int highestColumnIndexSoFar = -1;
      private int currentRowIndex = 0;
      private int currentColumnIndex = 0;
      public int HighestRowIndexSoFar { get { return highestRowIndexSoFar; } }
      public int HighestColumnIndexSoFar { get { return highestColumnIndexSoFar; } }
      public int RowCount { get { return HighestRowIndexSoFar + 1; } }
      public int ColumnCount { get { return HighestColumnIndexSoFar + 1; } }

      StreamReader reader;
      public StreamReader Reader { get { return reader; } }

      /* Buffering. */
      char [] CharBuffer = new char [ CharBufferSize ];
      int BufferPosition = 0;
      int BufferUsed     = 0;

      /* "1300,"FY12 Q3",1.3,2012-04-12,2012-07-12" */
      /* ==(24) */
      /* ==^^^^ ^=== ==^^ ==^^^^^^^^^=== ==^^^^^^^*/
      /*    1    2   3          4              5 */
      /*
       * 1, 3, 4 and 5 are 'unquoted' values - so they will be trimmed of the characters in CharactersToTrim.
       * 2 is a quoted value, so it will _not_ be trimmed of leading and trailing space.
       * "A ""quoted quote""" would be an example of a value _containing_ quotes - the output value would be: A "quoted quote", and wasQuoted.
       * " 1,000.25 " would be an example of a value _that_was_quoted_containing white space - the output value would be " 1,000.25 " and wasQuoted
       * 1,, would read out '1' and then ''; nothing further is returned once the end of the stream has been reached.
       * '"F' would be parsed as a quoted value 'F'. Note that quotesLeftUnterminated would _also_ be true.
      */

      /**** Configurable parameters ****/
      /* Defaults to Excel conventions */
      private char comma = ',';
      public char Comma { get { return comma; } set { comma = value; } }
      private char quote = '"';
      public char Quote { get { return quote; } set { quote = value; } }

      private string charactersToTrim = "";
      /// <summary>
      /// Adds or removes only the tab in CharactersToTrim and leaves any other trim characters as
      /// they are. For example, " " becomes " \t".
      /// </summary>
      public bool TrimUnquotedLeadingTabs { get { return CharactersToTrim.IndexOf ( '\t' ) >= 0; } set { if (TrimUnquotedLeadingTabs != value) { CharactersToTrim = CharactersToTrim.Replace ( "\t", "" ); if (value) CharactersToTrim += '\t'; } } }
      public bool TrimUnquotedLeadingSpaces { get { return CharactersToTrim.IndexOf ( ' ' ) >= 0; } set { if (TrimUnquotedLeadingSpaces != value) { CharactersToTrim = CharactersToTrim.Replace ( " ", "" ); if (value) CharactersToTrim += ' '; } } }
      /// <summary>
      /// The array copy is what actually gets used for trimming, so it has to be refreshed on every
      /// set. Setting this to null throws here.
      /// </summary>
      public string CharactersToTrim { get { return charactersToTrim; } set { charactersToTrim = value; ArrayOfCharactersToTrim = value.ToCharArray (); } }
      private char [] ArrayOfCharactersToTrim = new char [ 0 ];

      private bool adjustToCRLFInMultilineValues = true;
      public bool AdjustToCRLFInMultilineValues { get { return adjustToCRLFInMultilineValues; } set { adjustToCRLFInMultilineValues = value; } }
      private bool ignoreBlankLines = true;
      public bool IgnoreBlankLines { get { return ignoreBlankLines; } set { ignoreBlankLines = value; } }
      /**** END: Configurable parameters ****/

      int CurrentRowIndex { get { return currentRowIndex; } }
      int CurrentColumnIndex { get { return currentColumnIndex; } }

      public CsvReader ( StreamReader StreamReader ) {
         reader = StreamReader;
      }

      int CharsLeftInBuffer { get { return BufferUsed - BufferPosition; } }

      bool EndOfStream { get { return CharsLeftInBuffer <= 0 && Reader.EndOfStream; } }

      bool ReadChar ( out char c ) { if (!PeekChar ( out c )) return false; BufferPosition ++; return true; }
      bool ReadChar () { char c; return ReadChar ( out c ); }
      bool PeekChar ( out char c ) { if (!EnsureBufferIsNotEmpty ()) { c = ' '/*garbage*/; return false; } c = CharBuffer [ BufferPosition ]; return true; }

      bool EnsureBufferIsNotEmpty () {
         if (CharsLeftInBuffer <= 0) {
            // StreamReader.Read returns 0 at end of stream. BufferUsed then equals BufferPosition,
            // and the check below reports that no character is available.
            BufferUsed = Reader.Read ( CharBuffer, 0, CharBufferSize );
            BufferPosition = 0;
         }
         if (CharsLeftInBuffer <= 0) return false;
         return true;
      }

      void UpdateHighestRowAndColumnIndexes ( int ColumnIndex, int RowIndex ) {
         if (ColumnIndex > highestColumnIndexSoFar) highestColumnIndexSoFar = ColumnIndex;
         if (RowIndex    > highestRowIndexSoFar   ) highestRowIndexSoFar    = RowIndex;
      }

      /* Returns null at end of stream */
      public CsvValue ReadNextValue () {
         // Returns null only when nothing is left to read. A trailing comma therefore yields one
         // final empty value, and nothing is returned after that.
         if (EndOfStream) return null;
         bool quoted = false;
         StringBuilder currentValue = new StringBuilder ( 40 /*start value*/ );

         // Each pass consumes one character. Inside quotes a doubled quote becomes one literal
         // quote, and a lone quote ends the value. Outside quotes a comma, CR or LF ends the
         // value. If the stream runs out first, the value built so far is returned.
         while (ReadChar ( out char c )) {
            if (quoted) {
               if (c == Quote) {
                  if (PeekChar ( out char nextChar )) {
                     if (nextChar == Quote/*a quoted quote*/) {
                        currentValue.Append(Quote);
                        bool read_ok = ReadChar ();
                        Debug.Assert ( read_ok );
                        continue;
                     }
                  }

                  // The value ends at its closing quote. Anything between the quote and the next
                  // separator is read and discarded by the loop below.
                  quoted = false/*so we don't go into the look for another quote if there is one state*/;

                  UpdateHighestRowAndColumnIndexes ( CurrentColumnIndex, CurrentRowIndex );
                  CsvValue result = new CsvValue ( currentValue.ToString (), ArrayOfCharactersToTrim, CurrentColumnIndex, CurrentRowIndex, true/*WasQuoted*/, false/*quotesLeftUnterminated*/ );
                  /* Skip to the end of this value: the next comma, line end or end of stream */
                  while (ReadChar ( out c )) {
                     // Consuming the comma here keeps the column count right. Without it, 1,"2",3
                     // would see no comma before 3 and put it in the wrong column.
                     if (c == Comma/*when we read 1,"2",3 we want to not forget the last comma before the 3*/) {
                        currentColumnIndex++;
                        break;
                     } else if (c == CarriageReturn/*CR (i.e. a Mac). Note that \r\n combinations are interpreted only as a line feed, i.e. as though the \r weren't there.*/) {
                        // CR LF counts as a single line end, so the LF must not start another
                        // empty row.
                        IfTheNextCharacterInTheStreamIsALineFeedThenSkipIt ();
                        currentColumnIndex = 0;
                        currentRowIndex ++;
                        IgnoreBlankLinesIfAppropriate ();
                        break;
                     } else if (c == LineFeed/*LF (i.e. a Unix)*/) {
                        currentColumnIndex = 0;
                        currentRowIndex ++;
                        IgnoreBlankLinesIfAppropriate ();
                        break;
                     } /* Anything else between the closing quote and the separator is skipped. */
                  }

                  return result;
               }

               // Line breaks inside a quoted value are normalised to CR LF. A lone CR, a lone LF
               // and a CR LF pair all become "\r\n".
               if (AdjustToCRLFInMultilineValues) {
                  if (c == '\r') {
                     currentValue.Append ( '\r' ); 
                     currentValue.Append ( '\n' );
                     IfTheNextCharacterInTheStreamIsALineFeedThenSkipIt ();
                  } else if (c == '\n') {
                     currentValue.Append ( '\r' ); 
                     currentValue.Append ( '\n' );
                  } else
                     currentValue.Append ( c );
               } else currentValue.Append ( c );
            } else {

               bool Lf_Or_Cr = c == '\r' || c == '\n';
               if (Lf_Or_Cr || c == Comma) {
                  Debug.Assert ( !quoted );
                  UpdateHighestRowAndColumnIndexes ( CurrentColumnIndex, CurrentRowIndex );
                  CsvValue result = new CsvValue ( currentValue.ToString (), ArrayOfCharactersToTrim, CurrentColumnIndex, CurrentRowIndex, quoted, false/*quotesLeftUnterminated*/ );
                  // A comma moves to the next column on the same row. A line end resets the column
                  // to 0 and moves to the next row.
                  if (c == Comma) currentColumnIndex ++;
                  if (Lf_Or_Cr) {
                     currentColumnIndex = 0;
                     currentRowIndex ++; 
                     if (c == '\r') IfTheNextCharacterInTheStreamIsALineFeedThenSkipIt ();
                     IgnoreBlankLinesIfAppropriate ();
                  }
                  return result;
               }
               if (c == Quote) {
                  quoted = true;
                  // An opening quote throws away any unquoted text already collected. For example,
                  // ab"cd" reads as cd.
                  currentValue.Length = 0;
               } else
                  currentValue.Append ( c );
            }
         } /* loop: end */

         UpdateHighestRowAndColumnIndexes ( CurrentColumnIndex, CurrentRowIndex );
         // Reached only when the stream ends before a separator. If a quote was still open, the
         // value is reported as both quoted and unterminated, so '"F' yields F.
         return new CsvValue ( currentValue.ToString (), ArrayOfCharactersToTrim, CurrentColumnIndex, CurrentRowIndex, quoted, quoted );
      }

      void IfTheNextCharacterInTheStreamIsALineFeedThenSkipIt () {
         if (PeekChar ( out char cc )) {
            if (cc == '\n'/*LF*/) {
               bool read_ok = ReadChar ();
               Debug.Assert ( read_ok );
            }
         }
      }

      void IgnoreBlankLinesIfAppropriate () {
         if (IgnoreBlankLines) {
            while (true) {
               // Skips every further CR or LF, so blank lines produce no empty values and do not
               // advance the row index.
               if (!PeekChar ( out char ch )) break;
               if (ch != '\r' && ch != '\n') break;
               bool read_ok = ReadChar ();
               Debug.Assert ( read_ok );
            }
         }
      }

   } /* class CsvReader */

} /* namespace BRITETIX */
