/*
 * Its Ext-prefixed names don't clash with ICash's OpenCashDrawer and IsDrawerOpened on a class
 * implementing both.
 */
using System.Runtime.InteropServices;

namespace Galviren.Classes
{
    [ComVisible(false)]
    public interface ICashDrawer
    {
        bool ExtOpenCashDrawer();

        bool ExtIsDrawerOpened();
    }
}
