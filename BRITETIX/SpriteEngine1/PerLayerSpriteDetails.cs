/*
 * Declares a public class that has no fields, methods or constructors.
 */
namespace BRITETIX.SpriteEngine1
  {
  public class PerLayerSpriteDetails
    {
    }
  }
