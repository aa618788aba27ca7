/*
 * Keeps an ordered list of child sprites and a parent link, forming a tree whose children can be
 * added, removed, swapped or moved to another index. The list exists only after
 * EnableContainmentSupport. Until then the indexer, Clear, RemoveAt and Exchange throw a
 * SpriteEngineException, while SpriteCount, IndexOf, Remove and ChangeSpriteIndex return 0, -1 or
 * false. The Parent setter is the only place that adds to a list. Removal instead detaches a child
 * by clearing its fParent directly, and it invalidates the removed or moved sprite.
 */
namespace BRITETIX.SpriteEngine1;

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public abstract class SpriteContainer : DisposableObject
{
  private List<Sprite> SpriteList;
  internal SpriteContainer fParent;

  public bool SupportsContainment => SpriteList != null;

  public SpriteContainer Parent
  {
    // Only a Sprite can be re-parented; on any other container this setter does nothing. The
    // target is checked for containment before anything changes. The sprite is then invalidated
    // where it was, taken from its old parent without being disposed, appended to the new list and
    // invalidated again. Setting null detaches it.
    set
    {
      if (this is Sprite)
      {
        Sprite sprite = (Sprite) this;
        value?.CheckContainmentIsSupported();
        if (value != fParent)
        {
          sprite.Invalidate(true);
          if (fParent != null)
            fParent.Remove(sprite, false);
          value?.SpriteList.Add(sprite);
          fParent = value;
          sprite.Invalidate(true);
        }
      }
    }
    get { return fParent; }
  }

  public int ParentCount
  {
    get
    {
      int result = 0;
      SpriteContainer spriteContainer = Parent;
      while (spriteContainer != null)
      {
        result++;
        spriteContainer = spriteContainer.Parent;
      }

      return result;
    }
  }

  protected override void Dispose(bool disposing)
  {
    // Clear disposes each child as it removes it.
    if (disposing && SupportsContainment)
      Clear();
  }

  protected void EnableContainmentSupport()
  {
    if (SpriteList == null)
      SpriteList = new List<Sprite>();
  }

  public int SpriteCount
  {
    get
    {
      int result = 0;
      if (SpriteList != null)
        result = SpriteList.Count;
      return result;
    }
  }

  public SpriteContainer Sprites => this;

  public Sprite this[int index]
  {
    get
    {
      CheckContainmentIsSupported();
      return SpriteList[index];
    }
  }

  public void CheckContainmentIsSupported()
  {
    if (!SupportsContainment)
      throw new SpriteEngineException("This sprite does not support containment");
  }

  public void Clear()
  {
    CheckContainmentIsSupported();
    // Always taking index 0 empties the list even as it shrinks.
    while (SpriteCount > 0)
      RemoveAt(0);
  }

  public bool Remove(Sprite ASprite, [DefaultParameterValue(true)] bool DisposeOfRemovedSprite)
  {
    bool result = false;
    if (SupportsContainment && ASprite.Parent == this)
    {
      // Invalidated while still attached, as in RemoveAt, so the area it covered gets repainted.
      ASprite.Invalidate(true);
      result = SpriteList.Remove(ASprite);
      ASprite.fParent = null;
      if (DisposeOfRemovedSprite)
        ASprite.Dispose();
    }

    return result;
  }

  public bool Remove(Sprite ASprite)
  {
    return Remove(ASprite, true);
  }

  public void RemoveAt(int index, [DefaultParameterValue(true)] bool DisposeOfRemovedSprite)
  {
    CheckContainmentIsSupported();
    Sprite sprite = SpriteList[index];
    sprite.Invalidate(true);
    SpriteList.RemoveAt(index);
    sprite.fParent = null;
    if (DisposeOfRemovedSprite)
      sprite.Dispose();
  }

  public void RemoveAt(int index)
  {
    RemoveAt(index, true);
  }

  /// <summary>
  /// Returns the count before attaching, which is the index an appended sprite receives. A sprite
  /// that already has this parent is left where it is.
  /// </summary>
  public int Add(Sprite ASprite)
  {
    int result = SpriteList.Count;
    ASprite.Parent = this;
    return result;
  }

  public void Exchange(int index1, int index2)
  {
    CheckContainmentIsSupported();
    Sprite sprite1 = SpriteList[index1];
    Sprite sprite2 = SpriteList[index2];
    SpriteList[index1] = sprite2;
    SpriteList[index2] = sprite1;
    sprite1.Invalidate(true);
    sprite2.Invalidate(true);
  }

  public bool ThisIsOneOfMyParents(SpriteContainer PossiblyAParent)
  {
    bool result = false;
    // Starts from this container but compares only its ancestors, so it never reports itself, and
    // a null argument yields false.
    SpriteContainer Parent = this;
    while (Parent.Parent != null)
    {
      if (ReferenceEquals(Parent.Parent, PossiblyAParent))
      {
        return true;
      }

      Parent = Parent.Parent;
    }

    return result;
  }

  public int IndexOf(Sprite ASprite)
  {
    int result;
    if (SupportsContainment)
      result = SpriteList.IndexOf(ASprite);
    else
      result = -1;
    return result;
  }

  public bool BringToFront(int SpriteIndex)
  {
    return ChangeSpriteIndex(SpriteIndex, SpriteCount - 1);
  }

  public bool SendToBack(int SpriteIndex)
  {
    return ChangeSpriteIndex(SpriteIndex, 0);
  }

  public void InvalidateChildSprites(bool OnlyIfVisibleAndParentsVisible)
  {
    int HighSpriteIndex = SpriteCount - 1;
    int index = 0;
    if (index <= HighSpriteIndex)
    {
      HighSpriteIndex++;
      do
      {
        this[index].Invalidate(OnlyIfVisibleAndParentsVisible);
        index++;
      } while (index != HighSpriteIndex);
    }
  }

  public bool ChangeSpriteIndex(int OriginalSpriteIndex, int NewSpriteIndex)
  {
    bool result = false;
    if (!SupportsContainment)
      return result;
    result = true;
    if (OriginalSpriteIndex == NewSpriteIndex)
      return result;
    // Rebuilds the list rather than shifting items in place. The moved sprite goes in when the new
    // list reaches NewSpriteIndex, and its old slot is skipped, so moving index 0 to 2 in A, B, C,
    // D gives B, C, A, D. The result is true whenever containment is supported, even when the
    // index does not change.
    var newSpriteList = new List<Sprite>(SpriteList.Count);
    Sprite ASprite = SpriteList[OriginalSpriteIndex];
    int spriteIndex = 0;
    int newSpriteCount = SpriteList.Count;
    while (newSpriteList.Count < newSpriteCount)
    {
      int newSprite = newSpriteList.Count;
      if (newSprite == NewSpriteIndex)
        newSpriteList.Add(ASprite);
      else
      {
        if (spriteIndex != OriginalSpriteIndex)
        {
          Sprite sprite = SpriteList[spriteIndex];
          newSpriteList.Add(sprite);
        }

        spriteIndex++;
      }
    }

    SpriteList = newSpriteList;
    ASprite.Invalidate(true);
    return result;
  }
}
