/*
 * Numbers locations from 1, so IndoorOutdoor is 3, and no member has the value 0.
 */
namespace EvlaFen.Common.BL.BO
{
    public enum LocationTypes
    {
        Indoor = 1,
        Outdoor = 2,
        IndoorOutdoor = 3,
    }
}
