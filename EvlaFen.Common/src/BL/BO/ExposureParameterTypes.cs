/*
 * Enumerates exposure parameter kinds starting at 1, so the members without explicit values
 * continue from 3 to 7 and no member has the value 0.
 */
namespace EvlaFen.Common.BL.BO
{
    public enum ExposureParameterTypes
    {
        FrequenzaGiornalieraEsposizioneIndoor = 1,
        FrequenzaGiornalieraEsposizioneOutdoor = 2,
        FrequenzaEsposizione,
        DurataEsposizione,
        TempoMediazioneNonCancerogene,
        TempoMediazioneCancerogene,
        AdafSostanzeCancerogeneMutagene,
    }
}
