/*
 * Orders SpriteEngineEvent objects by UnmutedEndTime ascending, then by Priority ascending, and
 * returns 0 when both are equal. Example: two events ending at 5 with priorities 2 and 1 put
 * priority 1 first.
 */
using System.Collections.Generic;

namespace BRITETIX.SpriteEngine1.TimelineEvents
{
    public class OrderByUnmutedEndTimeComparer : IComparer<SpriteEngineEvent>
    {
        #region IComparer<SpriteEngineEvent> Members
        public int Compare(SpriteEngineEvent x, SpriteEngineEvent y)
        {
            if (x.UnmutedEndTime < y.UnmutedEndTime)
                return -1;
            if (x.UnmutedEndTime > y.UnmutedEndTime)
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
