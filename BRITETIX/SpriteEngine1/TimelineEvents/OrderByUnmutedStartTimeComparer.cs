/*
 * Orders SpriteEngineEvent objects by UnmutedStartTime ascending, then by Priority ascending, and
 * returns 0 when both are equal. Example: two events starting at 3 with priorities 4 and 2 put
 * priority 2 first.
 */
using System.Collections.Generic;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
    public class OrderByUnmutedStartTimeComparer : IComparer<SpriteEngineEvent>
    {
        #region IComparer<SpriteEngineEvent> Members
        public int Compare(SpriteEngineEvent x, SpriteEngineEvent y)
        {
            if (x.UnmutedStartTime < y.UnmutedStartTime)
                return -1;
            if (x.UnmutedStartTime > y.UnmutedStartTime)
                return 1;
            if (x.Priority < y.Priority)
                return -1;
            if (x.Priority > y.Priority)
                return 1;
            else
                return 0;
        }
        #endregion
    }
}
