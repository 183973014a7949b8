/*
 * Puts age classes (values 0 to 3) and indoor/outdoor time patterns (values 4 to 6) in a single
 * enumeration.
 */
namespace EvlaFen.Common.BL.BO
{
    public enum EnvironmentSubTypes
    {
        Baby = 0,
        Teenager = 1,
        Adult = 2,
        Senior = 3,
        MainlyIndoor = 4,
        IndoorOutdoor = 5,
        MainlyOutdoor = 6,
    }
}
