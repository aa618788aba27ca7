/*
 * Sprite that fills its FinalWidth by FinalHeight area with a single color. The Color setter
 * invalidates the sprite only when the color really changes. The nested MetaClass is a singleton
 * factory that reports SolidColorSprite as its type and builds instances with or without a parent.
 */
using System;
using System.Drawing;

namespace BRITETIX.SpriteEngine1
{
    public class SolidColorSprite : SpriteWithColorProperty
    {
        private Color fColor;
        /// <summary>
        /// Fills from the origin, so placement comes from whatever transform the Graphics already
        /// carries. A new brush is created and disposed on each call.
        /// </summary>
        public override void Draw(Graphics Graphics, Layer Layer)
        {
            using (SolidBrush Brush = new SolidBrush(Color))
            {
                Graphics.FillRectangle(Brush, 0, 0, (float)FinalWidth, (float)FinalHeight);
            }
        }
        public override ColorControlSpriteContainer.MetaClass GetMetaClass()
        {
            return SolidColorSprite.MetaClass.instance;
        }
        public override Color Color
        {
            get
            {
                return fColor;
            }
            set
            {
                // Skips Invalidate when the color is unchanged, which avoids needless redraws.
                if (fColor != value)
                {
                    fColor = value;
                    Invalidate(true);
                }
            }
        }
        public SolidColorSprite()
        {

        }
        public SolidColorSprite(SpriteContainer _Parent) : base(_Parent)
        {

        }

        public new class MetaClass :SpriteWithColorProperty.MetaClass
        {
            protected internal MetaClass()
            {
            }
            /// <summary>
            /// Single shared instance; the protected internal constructor limits who can create
            /// others.
            /// </summary>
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
                    return typeof(SolidColorSprite);
                }
            }
            public override Object @new(SpriteContainer _Parent)
            {
                return new SolidColorSprite(_Parent);
            }
            public override object @new()
            {
                return new SolidColorSprite();
            }
        }
    }
}
