using System;

namespace BRITETIX.SpriteEngine1
{
    /// <summary>
    /// Carries the time value at which a sprite engine event occurred.
    /// </summary>
    public class SpriteTimeEventArgs : EventArgs
    {
        private long fTime;
        /// <summary>
        /// Sets Time.
        /// </summary>
        public SpriteTimeEventArgs(long _Time)
        {
            fTime = _Time;
        }
        /// <summary>
        /// Time at which event occurred.
        /// </summary>
        public long Time
        {
            get
            {
                return fTime;
            }
        }
    }
}
