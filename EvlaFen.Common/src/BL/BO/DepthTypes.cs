/*
 * Enumerates four depth bands, numbered from 0, whose names give the band limits 2.5, 4 and 9.
 */
namespace EvlaFen.Common.BL.BO
{
    public enum DepthTypes
    {
        LessThan2_5 = 0,
        Between2_5And4,
        Between4And9,
        MoreThan9,
    }
}
