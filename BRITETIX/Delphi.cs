/*
 * Parses text to int or double, returning the supplied default whenever parsing fails, null input
 * included.
 */
namespace BRITETIX
{
  public static class Delphi
  {
    public static int StrToIntDef(string s, int DefaultValue)
    {
      int res;
      if (!int.TryParse(s, out res)) res = DefaultValue;
      return res;
    }

    public static double StrToFloatDef(string s, double DefaultValue)
    {
      double res;
      // Uses the current culture's decimal separator.
      if (!double.TryParse(s, out res)) res = DefaultValue;
      return res;
    }
  }
}
