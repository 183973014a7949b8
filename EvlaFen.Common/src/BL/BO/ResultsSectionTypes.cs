/*
 * Names the six result sections that SimulationResults keeps, numbered from 0 to 5.
 */
namespace EvlaFen.Common.BL.BO
{
    public enum ResultsSectionTypes
    {
        Generic = 0,
        Subslab = 1,
        DepthRelated = 2,
        LithologyRelated = 3,
        BiodegradationSoil = 4,
        BiodegradationSubslab = 5,
    }
}
