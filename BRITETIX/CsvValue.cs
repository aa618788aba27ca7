using System;
using System.Diagnostics;
using System.Web;
using System.Security.Cryptography;
using System.Security.Principal;

namespace BRITETIX {
   public class CsvValue {
      
      private string text;
      public string Text { get { return text; } }
      
      private int rowIndex;
      public int RowIndex { get { return rowIndex; } }

      private int columnIndex;
      public int ColumnIndex { get { return columnIndex; } }

      private bool wasQuoted;
      /// <summary>
      /// WasQuoted is set whenever an opening quote was seen. This is true even if the value was
      /// never closed.
      /// </summary>
      public bool WasQuoted { get { return wasQuoted; } } /* If this is true, the leading and trailing whitespace was _not_ removed */

      private bool quotesLeftUnterminated;
      /// <summary>
      /// True only when the stream ended while a quoted value was still open.
      /// </summary>
      public bool QuotesLeftUnterminated { get { return quotesLeftUnterminated; } }

      private string FixedTrim ( string SourceString, params char [] trimChars ) {
         Debug.Assert ( trimChars != null ); /* The docs aren't entirely clear on how it will behave in this situation, so just to be on the safe side, we won't test it */
         // An empty trim set must return the string unchanged. string.Trim with no characters
         // would strip whitespace instead.
         if (trimChars == null || trimChars.Length == 0) return SourceString;
         return SourceString.Trim ( trimChars );
      }

      /// <summary>
      /// Quoted text is kept exactly as read, including surrounding whitespace. Unquoted text is
      /// trimmed of CharactersToTrim.
      /// </summary>
      public CsvValue ( string _Text, char[] CharactersToTrim, int _ColumnIndex, int _RowIndex, bool _WasQuoted, bool _QuotesLeftUnterminated ) {
         if (_WasQuoted) text = _Text;
         else            text = FixedTrim ( _Text, CharactersToTrim );

         columnIndex           = _ColumnIndex;
         rowIndex              = _RowIndex;
         wasQuoted             = _WasQuoted;
         quotesLeftUnterminated= _QuotesLeftUnterminated;
      }

   } /* class CsvValue */

} /* namespace BRITETIX */
