/*
 * Selects the kind of result wanted: NA (0), Risk (1) or AcceptableC (2).
 */
namespace EvlaFen.Common.BL.BO
{
    public enum ResultsTypes
    {
        NA = 0,
        Risk = 1,
        AcceptableC = 2,
    }
}
