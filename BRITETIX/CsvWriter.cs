/*
 * Writes rows of delimited text. Each WriteValue call puts a separator before the value unless the
 * writer is at the start of a line, so a row is built by calling WriteValue once per field and
 * then WriteNewline. WriteNewline ends the row with CR LF and sets the start-of-line flag again.
 * The separator and quote characters are fixed when the writer is constructed.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Web;
using System.Security.Cryptography;
using System.Security.Principal;

namespace BRITETIX {
   public class CsvWriter {

      private char comma = ',';
      public char Comma { get { return comma; } }
      private char quote = '"';
      public char Quote { get { return quote; } }
      private bool useMinimalQuotes = false;
      public bool UseMinimalQuotes { get { return useMinimalQuotes; } set { useMinimalQuotes = value; } }

      bool currentlyPositionedAtTheStartOfALine = true;
      public bool CurrentlyPositionedAtTheStartOfALine { get { return currentlyPositionedAtTheStartOfALine; } }

      StreamWriter writer;
      public StreamWriter Writer { get { return writer; } }

      public CsvWriter ( StreamWriter StreamWriter, char _Comma, char _Quote ) {
         Debug.Assert ( StreamWriter != null );
         // Only checked in debug builds. A separator or quote equal to the other, to a space or to
         // a line break would make the written values ambiguous.
         Debug.Assert ( _Comma != _Quote );
         Debug.Assert ( _Comma != ' ' );
         Debug.Assert ( _Quote != ' ' );
         Debug.Assert ( _Comma != '\r' );
         Debug.Assert ( _Comma != '\n' );
         Debug.Assert ( _Quote != '\r' );
         Debug.Assert ( _Quote != '\n' );

         writer = StreamWriter; comma = _Comma; quote = _Quote;
      }

      public void WriteValue ( string value ) {
         Debug.Assert ( value != null );

         bool needsQuotes;
         // Writing the separator before a value, rather than after it, keeps a row from ending in
         // a trailing separator.
         if (!CurrentlyPositionedAtTheStartOfALine) Writer.Write ( Comma );
         bool containsQuote = value.IndexOf ( Quote ) >= 0;
         
         if (UseMinimalQuotes) {
            // Examples: "a,b" and " x" are quoted, while "abc" is written as is.
            needsQuotes = containsQuote || value.IndexOf ( Comma ) >= 0 || value.IndexOf ( '\r' ) >= 0 || value.IndexOf ( '\n' ) >= 0 || value.StartsWith ( " " ) || value.EndsWith ( " " );
         } else
            needsQuotes = true;
         
         if (needsQuotes) {
            // Embedded quotes are doubled, so the value He said "hi" is written as "He said
            // ""hi""".
            if (containsQuote) value = value.Replace ( Quote.ToString (), Quote.ToString () + Quote );
            Writer.Write ( Quote );
            Writer.Write ( value );
            Writer.Write ( Quote );
         } else
            Writer.Write ( value );

            currentlyPositionedAtTheStartOfALine = false;
      }

      public void WriteNewline () {
         Writer.Write ( '\r' ); /* CR */
         Writer.Write ( '\n' ); /* LF */
         
         currentlyPositionedAtTheStartOfALine = true;
      }

   } /* class CsvWriter */

} /* namespace BRITETIX */
