/*
 * Carries the details of one mouse event: time, button, three points, the sprite, the layer and a
 * click-to-follow flag. Nullable fields tell an unset value apart from a real one, so readers
 * should check HasValue before using them. The properties do plain gets and sets with no checks.
 * Cloning gives a shallow copy, which lets a handler adjust one field without changing the
 * original arguments.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace BRITETIX.SpriteEngine1
{
    public class SpriteEngineMouseEventArgs : ICloneable
    {
        private long fTime = 0L;
        /// <summary>
        /// Each nullable field stays null until it is set, so a missing button, point or flag is
        /// never mistaken for a default value.
        /// </summary>
        private MouseButtons? fButton = null;
        private Point? fSpriteEnginePoint = null;
        private PointF? fSpritePoint = null;
        private PointF? fSurfacePoint = null;
        private Sprite fSprite = null;
        private Layer fLayer = null;
        private bool? fClickToFollow = null;
        /// <summary>
        /// MemberwiseClone copies the value and nullable fields, but the clone still points at the
        /// same Sprite and Layer objects.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        /// <summary>
        /// Typed wrapper over Clone, so callers do not have to cast the object result.
        /// </summary>
        public SpriteEngineMouseEventArgs Clone_()
        {
            return (SpriteEngineMouseEventArgs)Clone();
        }
        public long Time
        {
            get
            {
                return fTime;
            }
            set
            {
                fTime = value;
            }
        }
        public MouseButtons? Button
        {
            get
            {
                return fButton;
            }
            set
            {
                fButton = value;
            }
        }
        public Point? SpriteEnginePoint
        {
            get
            {
                return fSpriteEnginePoint;
            }
            set
            {
                fSpriteEnginePoint = value;
            }
        }
        public PointF? SpritePoint
        {
            get
            {
                return fSpritePoint;
            }
            set
            {
                fSpritePoint = value;
            }
        }
        public PointF? SurfacePoint
        {
            get
            {
                return fSurfacePoint;
            }
            set
            {
                fSurfacePoint = value;
            }
        }
        public Sprite Sprite
        {
            get
            {
                return fSprite;
            }
            set
            {
                fSprite = value;
            }
        }
        public Layer Layer
        {
            get
            {
                return fLayer;
            }
            set
            {
                fLayer = value;
            }
        }
        public bool? ClickToFollow
        {
            get
            {
                return fClickToFollow;
            }
            set
            {
                fClickToFollow = value;
            }
        }
        public SpriteEngineMouseEventArgs()
        {

        }


    }
}
