/*
 * Value type pairing a file name string with an integer millisecond count.
 */
namespace BRITETIX.SpriteEngine1
  {
  public struct PageFilenameAndDisplayTime
    {
    public string Filename;
    public int Milliseconds;
    }
  }
