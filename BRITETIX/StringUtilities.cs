using System.Collections.Generic;

namespace BRITETIX
{
  public static class StringUtilities
  {
    /// <summary>
    /// Splits s at each Separator; TrimParts trims each part, and RemoveEmptyParts then drops
    /// the parts that are empty.
    /// </summary>
    public static List<string> SplitString(string s, char Separator, bool TrimParts, bool RemoveEmptyParts)
    {
      List<string> res = new List<string>();
      foreach (string part in s.Split(Separator))
      {
        string p = TrimParts ? part.Trim() : part;
        if (!RemoveEmptyParts || p != "") res.Add(p);
      }
      return res;
    }
  }
}
