/*
 * Abstract base for sprites that expose a settable Color. Its singleton MetaClass names the type
 * but refuses to create instances.
 */
using System;
using System.Drawing;

namespace BRITETIX.SpriteEngine1
{
    public abstract class SpriteWithColorProperty :Sprite
    {
        public abstract Color Color { get; set; }
        /// <summary>
        /// Concrete subclasses override this to return the instance of their own MetaClass.
        /// </summary>
        public override  ColorControlSpriteContainer.MetaClass GetMetaClass()
        {
            return MetaClass.instance;
        }
        public SpriteWithColorProperty()
        {

        }
        public SpriteWithColorProperty(SpriteContainer _Parent) : base(_Parent)
        {

        }

        public new class MetaClass :Sprite.MetaClass
        {
            protected internal MetaClass()
            {
            }
            internal static readonly MetaClass instance = new MetaClass();
            public static MetaClass Instance
            {
                get
                {
                    return instance;
                }
            }
            public override Type ActualType
            {
                get
                {
                    return typeof(SpriteWithColorProperty);
                }
            }
            /// <summary>
            /// Both factory methods throw because the class is abstract; SolidColorSprite's
            /// MetaClass overrides them to build real objects.
            /// </summary>
            public override Object @new(SpriteContainer _Parent)
            {
                throw new Exception("Abstract Class");
            }
            public override object @new()
            {
                throw new Exception("Abstract Class");
            }
        }
    }
}
