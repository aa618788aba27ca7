/*
 * A sprite whose one frame is filled from an image file. The constructors create a single
 * SpriteFrame, use it as both Frame1 and Frame2, and mark the sprite as owning it. The Filename
 * setter then loads the file, sizes the sprite to the image and invalidates it. The constructor
 * signatures inherited from StandardSprite that supply frames, an ownership flag or load options
 * throw SpriteEngineException once the base constructor has finished. The nested MetaClass is a
 * singleton factory returned by GetMetaClass, so code holding only a base type can create more of
 * these sprites through its @new overloads.
 */
using System;
using System.Drawing;

namespace BRITETIX.SpriteEngine1
{
    public class ImageFileSprite : StandardSprite
    {
        string fFilename;
        /// <summary>
        /// Assigning the current name again does nothing, so the file is not reread. While Frame1
        /// is null the whole setter is skipped and the name is not stored.
        /// </summary>
        public string Filename
        {
            set
            {
                if ((fFilename != value) && (Frame1 != null))
                {
                    // An empty name clears the frame but leaves Width and Height at their last
                    // values and calls no Invalidate.
                    if (value == "")
                    {
                        Frame1.Clear();
                    }
                    else
                    {
                        // The load comes before the resize, so a load that throws leaves Width,
                        // Height and the stored name unchanged. A 64 by 48 image sets Width to 64
                        // and Height to 48.
                        Frame1.LoadFromFile(value);
                        Width = Frame1.Image.Width;
                        Height = Frame1.Image.Height;
                        Invalidate(true);
                    }
                    // Recorded only once loaded, so a name whose load threw can be assigned again.
                    fFilename = value;
                }
            }
            get
            {
                return fFilename;
            }
        }

        /// <summary>
        /// Frame2 refers to the same SpriteFrame object as Frame1, so a file loaded into Frame1 is
        /// what both frames show.
        /// </summary>
        void InitialiseFrames()
        {
            Frame1 = new SpriteFrame();
            Frame2 = Frame1;
            OwnsFramesAndFrameSet = true;
        }

        public ImageFileSprite()
        {
            InitialiseFrames();
            OwnsFramesAndFrameSet = true;
        }

        public ImageFileSprite(SpriteContainer _Parent)
            : base(_Parent)
        {
            InitialiseFrames();
        }

        /// <summary>
        /// InitialiseFrames must run before Filename is assigned, because the setter ignores any
        /// name while Frame1 is null.
        /// </summary>
        public ImageFileSprite(SpriteContainer _Parent, string Frame1And2Filename)
            : base(_Parent)
        {
            InitialiseFrames();
            Filename = Frame1And2Filename;
        }

        public ImageFileSprite(string Frame1And2Filename)
        {
            InitialiseFrames();
            Filename = Frame1And2Filename;
        }
        
        // the following constructor signatures are not supported

        public ImageFileSprite(SpriteFrame _Frame1And2) : base(_Frame1And2)
        {
            // The base constructor has already run when this throws, so StandardSprite has already
            // set the parent, frames or flag. The two filename overloads below have also already
            // created a frame from Frame1Filename and read its image.
            throw new SpriteEngineException("This constructor signature is not supported in ImageFileSprite");
        }
        public ImageFileSprite(SpriteFrame _Frame1, SpriteFrame _Frame2) : base(_Frame1, _Frame2)
        {
            throw new SpriteEngineException("This constructor signature is not supported in ImageFileSprite");
        }
        public ImageFileSprite(SpriteContainer _Parent, SpriteFrame _Frame1And2) : base(_Parent, _Frame1And2)
        {
            throw new SpriteEngineException("This constructor signature is not supported in ImageFileSprite");
        }
        public ImageFileSprite(SpriteContainer _Parent, SpriteFrame _Frame1, SpriteFrame _Frame2) : base(_Parent, _Frame1, _Frame2)
        {
            throw new SpriteEngineException("This constructor signature is not supported in ImageFileSprite");
        }
        public ImageFileSprite(bool _OwnsFramesAndFrameSet) : base(_OwnsFramesAndFrameSet)
        {
            throw new SpriteEngineException("This constructor signature is not supported in ImageFileSprite");
        }
        public ImageFileSprite(SpriteContainer _Parent, bool _OwnsFramesAndFrameSet) : base(_Parent, _OwnsFramesAndFrameSet)
        {
            throw new SpriteEngineException("This constructor signature is not supported in ImageFileSprite");
        }
        public ImageFileSprite(SpriteContainer _Parent, string Frame1Filename, bool PostponeLoadingUntilNeeded = false, bool SetSpriteSizeFromFrame1 = true) : base(_Parent, Frame1Filename, PostponeLoadingUntilNeeded, SetSpriteSizeFromFrame1)
        {
            throw new SpriteEngineException("This constructor signature is not supported in ImageFileSprite");
        }
        public ImageFileSprite(string Frame1Filename, bool PostponeLoadingUntilNeeded = false, bool SetSpriteSizeFromFrame1 = true) : base(Frame1Filename, PostponeLoadingUntilNeeded, SetSpriteSizeFromFrame1)
        {
            throw new SpriteEngineException("This constructor signature is not supported in ImageFileSprite");
        }

        /// <summary>
        /// Returns the shared instance, so every ImageFileSprite reports the same MetaClass object.
        /// </summary>
        public override ColorControlSpriteContainer.MetaClass GetMetaClass()
        {
            return ImageFileSprite.MetaClass.instance;
        }

        /// <summary>
        /// The new modifier hides StandardSprite.MetaClass under the same name; the base meta class
        /// stays reachable as StandardSprite.MetaClass.
        /// </summary>
        new public class MetaClass : StandardSprite.MetaClass
        {
            protected internal MetaClass()
            {
            }

            /// <summary>
            /// Created once, when the class is first used. The protected internal constructor
            /// leaves only this assembly and subclasses able to make other instances.
            /// </summary>
            static internal readonly new MetaClass instance = new MetaClass();
            static public new MetaClass Instance
            {
                get { return instance; }
            }

            //// These signatures go on the meta class.
            public override Type ActualType
            {
                get { return typeof(ImageFileSprite); }
            }

            /// <summary>
            /// Passing the filename together with both flags selects the constructor that throws,
            /// so this overload always ends in SpriteEngineException. So does each override below
            /// that forwards frames or an ownership flag.
            /// </summary>
            public override object @new(string Frame1Filename, bool PostponeLoadingUntilNeeded = false, bool SetSpriteSizeFromFrame1 = true)
            {
                return new ImageFileSprite(Frame1Filename, PostponeLoadingUntilNeeded, SetSpriteSizeFromFrame1);
            }

            public override object @new(SpriteContainer _Parent, string Frame1Filename, bool PostponeLoadingUntilNeeded = false, bool SetSpriteSizeFromFrame1 = true)
            {
                return new ImageFileSprite(_Parent, Frame1Filename, PostponeLoadingUntilNeeded, SetSpriteSizeFromFrame1);
            }

            public override object @new(SpriteContainer _Parent, bool _OwnsFramesAndFrameSet)
            {
                return new ImageFileSprite(_Parent, _OwnsFramesAndFrameSet);
            }

            public override object @new(bool _OwnsFramesAndFrameSet)
            {
                return new ImageFileSprite(_OwnsFramesAndFrameSet);
            }

            public override object @new(SpriteContainer _Parent, SpriteFrame _Frame1, SpriteFrame _Frame2)
            {
                return new ImageFileSprite(_Parent, _Frame1, _Frame2);
            }

            public override object @new(SpriteContainer _Parent, SpriteFrame _Frame1And2)
            {
                return new ImageFileSprite(_Parent, _Frame1And2);
            }

            public override object @new(SpriteFrame _Frame1, SpriteFrame _Frame2)
            {
                return new ImageFileSprite(_Frame1, _Frame2);
            }

            public override object @new(SpriteFrame _Frame1And2)
            {
                return new ImageFileSprite(_Frame1And2);
            }

            public virtual object @new(string Frame1And2Filename)
            {
                return new ImageFileSprite(Frame1And2Filename);
            }

            /// <summary>
            /// Binds the same way as the single-string overload. The parent is set by the base
            /// constructor before the file is loaded.
            /// </summary>
            public virtual object @new(SpriteContainer _Parent, string Frame1And2Filename)
            {
                return new ImageFileSprite(_Parent, Frame1And2Filename);
            }

            public override object @new(SpriteContainer _Parent)
            {
                return new ImageFileSprite(_Parent);
            }

            /// <summary>
            /// Gives a sprite with an empty frame and no name; assign Filename afterwards to load
            /// an image.
            /// </summary>
            public override object @new()
            {
                return new ImageFileSprite();
            }

        } // type: class MetaClass

    }
}
