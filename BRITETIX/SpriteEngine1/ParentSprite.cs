/*
 * Defines a sprite that enables containment support whenever it is constructed, and pairs it with
 * a nested singleton metaclass for run-time type identification. Drawing is left entirely to the
 * base Sprite. The metaclass reports ParentSprite as its actual type, and its two factory methods
 * build new instances with or without a parent container.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using BRITETIX.GenericTypes;

namespace BRITETIX.SpriteEngine1
  {
  public class ParentSprite : Sprite
    {
    public ParentSprite()
      : base()
      {
      EnableContainmentSupport();
      }

    public ParentSprite (SpriteContainer _Parent)
      : this()
      {
      // Chaining to this() first means containment is already enabled before the parent is
      // assigned.
      Parent = _Parent;
      }

    public override void Draw(Graphics Graphics, Layer Layer)
      {
      // Inheritance: Nothing to do at the Sprite level!

      base.Draw (Graphics, Layer);
      }

    #region Run-time class identification

    public override ColorControlSpriteContainer.MetaClass GetMetaClass()
      {
      return ParentSprite.MetaClass.Instance;
      }

    public new class MetaClass : BRITETIX.SpriteEngine1.Sprite.MetaClass
      {
      protected internal MetaClass()
        {
        }

      // class properites for RunTime Type identification....
      public static new MetaClass Instance 
        {
        get {return instance;} 
        }
      internal static readonly MetaClass instance = new MetaClass(); // singleton

      public override Type ActualType          // RunTimeType
        { 	
        get {return typeof (ParentSprite);} 
        }

      public override object @new (SpriteContainer _Parent)
        {
        return new ParentSprite (_Parent);
        }

      public override object @new()
        {
        return new ParentSprite();
        }
      }
    #endregion
    }
  }
