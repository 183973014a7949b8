/*
 * Numbers site parameters from 1. Members 1 to 9 sit under the Soil heading and
 * DispersionEnvironment (10) under Subslab, so the two groups can be told apart by value.
 */
namespace EvlaFen.Common.BL.BO
{
    public enum SiteCharacteristicTypes
    {
        // Soil
        IndoorFluxArea = 1,
        MoistureVolume = 2,
        AirChange = 3,
        SourceSizeOnWindDirection = 4,
        WindSpeed = 5,
        MixingAreaHeight = 6,
        SourceSizeOnWindNormalDirection = 7,
        OffsiteReceptorDistance = 8,
        AthmosfericStabilityClass = 9,

        // Subslab
        DispersionEnvironment = 10
    }
}
