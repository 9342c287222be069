/*
 * Paper handling after a bill: roll, cut, both, or nothing; Undefined is 0.
 */
namespace Galviren
{
    public enum BillCutMode
    {
        Undefined = 0,
        Rolled = 1,
        Cut = 2,
        CutAndRolled = 3,
        NoAction = 4,
    }
}
