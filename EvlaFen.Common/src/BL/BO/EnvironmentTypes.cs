/*
 * Enumerates three environments, which take the implicit values 0, 1 and 2 in declaration order.
 */
namespace EvlaFen.Common.BL.BO
{
    public enum EnvironmentTypes
    {
        Residential = 0,
        Recreational,
        IndustrialCommercial,
    }
}
