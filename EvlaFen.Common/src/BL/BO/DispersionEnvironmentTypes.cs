/*
 * Lists the two dispersion environment choices, with Urbano as 0 and Rurale as 1.
 */
namespace EvlaFen.Common.BL.BO
{
    public enum DispersionEnvironmentTypes
    {
        Urbano = 0,
        Rurale = 1,
    }
}
