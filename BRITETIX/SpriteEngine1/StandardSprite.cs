/*
 * The public face of FrameBasedSpriteBase. Its properties pass straight through to the base's
 * protected frame, frame-set, transition and ownership members. Its constructors combine a parent,
 * one or two frames, an ownership flag, or an image file loaded into Frame1. Every constructor
 * chains to the parameterless one and only then assigns its arguments. The nested MetaClass is a
 * singleton factory returned by GetMetaClass; its @new overloads mirror these constructors, so a
 * caller holding a meta class can create a sprite without naming its concrete type, and subclasses
 * such as ImageFileSprite override those overloads.
 */
using System;

namespace BRITETIX.SpriteEngine1
{
    public class StandardSprite : FrameBasedSpriteBase
    {
        public StandardSprite()
            : base()
        {
        }

        /// <summary>
        /// Parent is assigned in the body, after the parameterless construction has run.
        /// </summary>
        public StandardSprite(SpriteContainer _Parent)
            : this()
        {
            this.Parent = _Parent;
        }

        /// <summary>
        /// One frame object serves as both Frame1 and Frame2.
        /// </summary>
        public StandardSprite(SpriteFrame _Frame1And2)
            : this()
        {
            this.Frame1 = _Frame1And2;
            this.Frame2 = _Frame1And2;
        }

        public StandardSprite(SpriteFrame _Frame1, SpriteFrame _Frame2)
            : this()
        {
            this.Frame1 = _Frame1;
            this.Frame2 = _Frame2;
        }

        public StandardSprite(SpriteContainer _Parent, SpriteFrame _Frame1And2)
            : this()
        {
            this.Parent = _Parent;
            this.Frame1 = _Frame1And2;
            this.Frame2 = _Frame1And2;
        }

        public StandardSprite(SpriteContainer _Parent, SpriteFrame _Frame1, SpriteFrame _Frame2)
            : this()
        {
            this.Parent = _Parent;
            this.Frame1 = _Frame1;
            this.Frame2 = _Frame2;
        }

        public StandardSprite(bool _OwnsFramesAndFrameSet)
            : this()
        {
            this.OwnsFramesAndFrameSet = _OwnsFramesAndFrameSet;
        }

        /// <summary>
        /// Ownership is set before Parent is assigned.
        /// </summary>
        public StandardSprite(SpriteContainer _Parent, bool _OwnsFramesAndFrameSet)
            : this()
        {
            this.OwnsFramesAndFrameSet = _OwnsFramesAndFrameSet;
            this.Parent = _Parent;
        }

        /// <summary>
        /// The sprite always owns the frame it creates from the file. Only Frame1 is assigned;
        /// Frame2 stays as the parameterless constructor left it. With SetSpriteSizeFromFrame1
        /// true, a 64 by 48 image makes the sprite 64 by 48; with false, Width and Height keep
        /// their defaults.
        /// </summary>
        public StandardSprite(SpriteContainer _Parent, string Frame1Filename, bool PostponeLoadingUntilNeeded = false, bool SetSpriteSizeFromFrame1 = true)
            : this()
        {
            this.Parent = _Parent;
            this.OwnsFramesAndFrameSet = true;
            Frame1 = new SpriteFrame(Frame1Filename, PostponeLoadingUntilNeeded);
            if (SetSpriteSizeFromFrame1)
            {
                // Frame1.Image is read straight after the frame is created, even when
                // PostponeLoadingUntilNeeded is true.
                Width = Frame1.Image.Width;
                Height = Frame1.Image.Height;
            }
        }

        /// <summary>
        /// Same as the overload above but without a parent, so Parent keeps its default.
        /// </summary>
        public StandardSprite(string Frame1Filename, bool PostponeLoadingUntilNeeded = false, bool SetSpriteSizeFromFrame1 = true)
            : this()
        {
            this.OwnsFramesAndFrameSet = true;
            Frame1 = new SpriteFrame(Frame1Filename, PostponeLoadingUntilNeeded);
            if (SetSpriteSizeFromFrame1)
            {
                Width = Frame1.Image.Width;
                Height = Frame1.Image.Height;
            }
        }

        /// <summary>
        /// The flag tells ProtectedSetFrameSet whether to also size the sprite from the frame set.
        /// </summary>
        public void SetFrameSet(FrameSet AFrameSet, bool _SetWidthAndHeightFromFrameSet)
        {
            ProtectedSetFrameSet(AFrameSet, _SetWidthAndHeightFromFrameSet);
        }

        public void SetWidthAndHeightFromFrameSet()
        {
            ProtectedSetWidthAndHeightFromFrameSet();
        }

        /// <summary>
        /// Returns the shared instance rather than a new one.
        /// </summary>
        public override ColorControlSpriteContainer.MetaClass GetMetaClass()
        {
            return StandardSprite.MetaClass.instance;
        }

        /// <summary>
        /// This and the properties below are thin wrappers, so any checks or invalidation happen in
        /// the base class's protected members.
        /// </summary>
        public SpriteFrame Frame1
        {
            get { return ProtectedFrame1; }
            set { ProtectedFrame1 = value; }
        }

        public SpriteFrame Frame2
        {
            get { return ProtectedFrame2; }
            set { ProtectedFrame2 = value; }
        }

        public FrameTransition.MetaClass Transition
        {
            get { return ProtectedTransition; }
            set { ProtectedTransition = value; }
        }

        public float TransitionState
        {
            get { return ProtectedTransitionState; }
            set { ProtectedTransitionState = value; }
        }

        public int FrameIndex1
        {
            get { return ProtectedFrameIndex1; }
            set { ProtectedFrameIndex1 = value; }
        }

        public int FrameIndex2
        {
            get { return ProtectedFrameIndex2; }
            set { ProtectedFrameIndex2 = value; }
        }

        public FrameSet FrameSet
        {
            get { return ProtectedFrameSet; }
            set { ProtectedFrameSet = value; }
        }

        public bool OwnsFramesAndFrameSet
        {
            get { return ProtectedOwnsFramesAndFrameSet; }
            set { ProtectedOwnsFramesAndFrameSet = value; }
        }

        /// <summary>
        /// Hides FrameBasedSpriteBase.MetaClass under the same name. The overloads taking filenames
        /// or frames are first declared here as virtual; the others override the base meta class.
        /// </summary>
        new public class MetaClass : FrameBasedSpriteBase.MetaClass
        {
            protected internal MetaClass()
            {
            }

            /// <summary>
            /// A single shared instance, made when the class is first used; Instance and
            /// GetMetaClass both return it.
            /// </summary>
            static internal readonly MetaClass instance = new MetaClass();
            static public MetaClass Instance
            {
                get { return instance; }
            }

            //// These signatures go on the meta class.
            public override Type ActualType
            {
                // Reports the concrete type this meta class builds; ImageFileSprite.MetaClass
                // overrides it to report its own type.
                get { return typeof(StandardSprite); }
            }

            public virtual object @new(string Frame1Filename, bool PostponeLoadingUntilNeeded = false, bool SetSpriteSizeFromFrame1 = true)
            {
                return new StandardSprite(Frame1Filename, PostponeLoadingUntilNeeded, SetSpriteSizeFromFrame1);
            }

            public virtual object @new(SpriteContainer _Parent, string Frame1Filename, bool PostponeLoadingUntilNeeded = false, bool SetSpriteSizeFromFrame1 = true)
            {
                return new StandardSprite(_Parent, Frame1Filename, PostponeLoadingUntilNeeded, SetSpriteSizeFromFrame1);
            }

            public override object @new(SpriteContainer _Parent, bool _OwnsFramesAndFrameSet)
            {
                return new StandardSprite(_Parent, _OwnsFramesAndFrameSet);
            }

            public override object @new(bool _OwnsFramesAndFrameSet)
            {
                return new StandardSprite(_OwnsFramesAndFrameSet);
            }

            public virtual object @new(SpriteContainer _Parent, SpriteFrame _Frame1, SpriteFrame _Frame2)
            {
                return new StandardSprite(_Parent, _Frame1, _Frame2);
            }

            public virtual object @new(SpriteContainer _Parent, SpriteFrame _Frame1And2)
            {
                return new StandardSprite(_Parent, _Frame1And2);
            }

            public virtual object @new(SpriteFrame _Frame1, SpriteFrame _Frame2)
            {
                return new StandardSprite(_Frame1, _Frame2);
            }

            public virtual object @new(SpriteFrame _Frame1And2)
            {
                return new StandardSprite(_Frame1And2);
            }

            public override object @new(SpriteContainer _Parent)
            {
                return new StandardSprite(_Parent);
            }

            public override object @new()
            {
                // Builds a sprite with no parent, frames or file.
                return new StandardSprite();
            }

        } // type: class MetaClass
    }
}
