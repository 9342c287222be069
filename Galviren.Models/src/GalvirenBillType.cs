/*
 * Two bill variants: Default (0) and GermanBilZenrolia (1).
 */
using Galviren.Models;

namespace Galviren
{
    public enum GalvirenBillType
    {
        Default = 0,
        [LocalizedDescription("")]
        GermanBilZenrolia = 1
    }
}
