/*
 * Separates soil gas concentration (implicit 0) from flux (1), which decides how units are built,
 * described and converted.
 */
namespace EvlaFen.Common.BL.BO
{
    public enum MeasurementTypes
    {
        SoilGasConcentration,
        Flux
    }
}
