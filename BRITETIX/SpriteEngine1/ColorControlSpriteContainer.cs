/*
 * Keeps a container's own alpha, red, green and blue multipliers, which start at 1.0, plus a
 * cached absolute copy of each that folds in the parent's absolute values. Each setter stores a
 * value only when it differs from the current one, then recomputes the absolute values, recursing
 * down through every child. Only after that does it raise ColorControlSettingsChanged, which
 * notifies the children that follow their parent's colour controls. Recomputation runs top-down,
 * so each child multiplies by values its parent has just refreshed.
 */
namespace BRITETIX.SpriteEngine1;

using System;

public class ColorControlSpriteContainer : SpriteContainer
{
  private bool fInfluencedByParentColorControls;
  private float fAbsoluteBlue;
  private float fAbsoluteGreen;
  private float fAbsoluteRed;
  private float fAbsoluteAlpha;
  private float fAlpha;
  private float fBlue;
  private float fGreen;
  private float fRed;

  /// <summary>
  /// Only direct children whose InfluencedByParentColorControls is true are notified, and each
  /// child's own ColorControlSettingsChanged decides whether to go deeper. The do-while covers
  /// indices 0 to SpriteCount - 1 and is skipped when there are no children.
  /// </summary>
  protected virtual void ColorControlSettingsChanged()
  {
    int index = 0;
    int highSpriteIndex = SpriteCount - 1;
    if (index <= highSpriteIndex)
    {
      highSpriteIndex++;
      do
      {
        Sprite child = this[index];
        if ((child.InfluencedByParentColorControls))
          child.ColorControlSettingsChanged();
        index++;
      } while (index != highSpriteIndex);
    }
  }

  public ColorControlSpriteContainer()
  {
    fInfluencedByParentColorControls = true;
    fAlpha = 1.0f;
    fBlue = 1.0f;
    fGreen = 1.0f;
    fRed = 1.0f;
    // Parent is still null here, so the absolute values start out equal to the own values.
    UpdateAbsoluteColorValuesUsingParentsAbsoluteColorValues();
  }

  public ColorControlSpriteContainer(SpriteContainer _Parent) : this()
  {
    Parent = _Parent;
  }

  public void UpdateAbsoluteColorValuesUsingParentsAbsoluteColorValues()
  {
    // Multiplying composes tints down the tree: a parent AbsoluteAlpha of 0.5 and an own Alpha of
    // 0.8 give an AbsoluteAlpha of 0.4. With no parent, a parent of another type, or the flag off,
    // the own values are used as the absolute ones.
    if (InfluencedByParentColorControls && (Parent != null) && Parent is ColorControlSpriteContainer)
    {
      ColorControlSpriteContainer colorControlParent =
        (ColorControlSpriteContainer) Parent;
      fAbsoluteAlpha = fAlpha * colorControlParent.AbsoluteAlpha;
      fAbsoluteRed = fRed * colorControlParent.AbsoluteRed;
      fAbsoluteGreen = fGreen * colorControlParent.AbsoluteGreen;
      fAbsoluteBlue = fBlue * colorControlParent.AbsoluteBlue;
    }
    else
    {
      fAbsoluteAlpha = fAlpha;
      fAbsoluteRed = fRed;
      fAbsoluteGreen = fGreen;
      fAbsoluteBlue = fBlue;
    }

    // Children are recomputed only after this container's absolute values are set, because each
    // child multiplies by them.
    int index = 0;
    int highSpriteIndex = SpriteCount - 1;
    if (index <= highSpriteIndex)
    {
      highSpriteIndex++;
      do
      {
        Sprite child = this[index];
        child.UpdateAbsoluteColorValuesUsingParentsAbsoluteColorValues();
        index++;
      } while (index != highSpriteIndex);
    }
  }

  public void SetARGB(float a, float r, float g, float b)
  {
    // Changing all four channels here costs one recomputation and one notification, not one per
    // channel.
    if ((fAlpha != a) || (fRed != r) || (fGreen != g) || (fBlue != b))
    {
      fAlpha = a;
      fRed = r;
      fGreen = g;
      fBlue = b;
      UpdateAbsoluteColorValuesUsingParentsAbsoluteColorValues();
      ColorControlSettingsChanged();
    }
  }

  public virtual MetaClass GetMetaClass()
  {
    return MetaClass.instance;
  }

  public class MetaClass
  {
    public static MetaClass Instance => instance;

    protected internal MetaClass()
    {
    }

    internal static readonly MetaClass instance = new MetaClass();

    public virtual System.Type ActualType => typeof(ColorControlSpriteContainer);

    public virtual object @new()
    {
      return new ColorControlSpriteContainer();
    }
  };

  public float Alpha
  {
    get
    {
      return fAlpha;
    }
    set
    {
      if (value != Alpha)
      {
        fAlpha = value;
        UpdateAbsoluteColorValuesUsingParentsAbsoluteColorValues();
        ColorControlSettingsChanged();
      }
    }
  }

  public float Red
  {
    get
    {
      return fRed;
    }
    set
    {
      if (value != Red)
      {
        fRed = value;
        UpdateAbsoluteColorValuesUsingParentsAbsoluteColorValues();
        ColorControlSettingsChanged();
      }
    }
  }

  public float Green
  {
    get
    {
      return fGreen;
    }
    set
    {
      if (value != Green)
      {
        fGreen = value;
        UpdateAbsoluteColorValuesUsingParentsAbsoluteColorValues();
        ColorControlSettingsChanged();
      }
    }
  }

  public float Blue
  {
    get
    {
      return fBlue;
    }
    set
    {
      if (value != Blue)
      {
        fBlue = value;
        UpdateAbsoluteColorValuesUsingParentsAbsoluteColorValues();
        ColorControlSettingsChanged();
      }
    }
  }

  public float AbsoluteAlpha => fAbsoluteAlpha;
  public float AbsoluteRed => fAbsoluteRed;
  public float AbsoluteGreen => fAbsoluteGreen;
  public float AbsoluteBlue => fAbsoluteBlue;

  public bool InfluencedByParentColorControls
  {
    get
    {
      return fInfluencedByParentColorControls;
    }
    set
    {
      if (fInfluencedByParentColorControls != value)
      {
        fInfluencedByParentColorControls = value;
        UpdateAbsoluteColorValuesUsingParentsAbsoluteColorValues();
        ColorControlSettingsChanged();
      }
    }
  }
}
