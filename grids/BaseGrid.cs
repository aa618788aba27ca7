/*
 * Declares a Windows Forms control base class with one protected method.
 */
using System.Windows.Forms;

namespace grids
{
    public class BaseGrid : Control
    {
        /// <summary>
        /// Its body is empty, so calling it has no effect.
        /// </summary>
        protected void ArrangeClientArea()
        {
        }
    }
}
