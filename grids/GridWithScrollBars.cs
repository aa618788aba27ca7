/*
 * Declares a BaseGrid subclass that adds no members.
 */
namespace grids
{
    /// <summary>
    /// It inherits ArrangeClientArea and all Control behaviour unchanged.
    /// </summary>
    public class GridWithScrollBars : BaseGrid
    {
    }
}
