namespace EvlaFen.Common.BL.BO
{
    /// <summary>
    /// Numbering starts at 1. Members without a value continue from 3 to 7.
    /// </summary>
    public enum ExposureParameterTypes
    {
        FrequenzaGiornalieraEsposizioneIndoor = 1,
        FrequenzaGiornalieraEsposizioneOutdoor = 2,
        FrequenzaEsposizione,
        DurataEsposizione,
        TempoMediazioneNonCancerogene,
        TempoMediazioneCancerogene,
        AdafSostanzeCancerogeneMutagene,
        EPCi = FrequenzaGiornalieraEsposizioneIndoor,
        Efg = FrequenzaGiornalieraEsposizioneIndoor,
        EPCo = FrequenzaGiornalieraEsposizioneOutdoor,
        Efg_outdoor = FrequenzaGiornalieraEsposizioneOutdoor,
        Ef = FrequenzaEsposizione,
        Ed = DurataEsposizione,
        Adaf = AdafSostanzeCancerogeneMutagene,
        AdafFactor = AdafSostanzeCancerogeneMutagene,
        Atc = TempoMediazioneCancerogene,
        AverageTimeCarcinogenicity = TempoMediazioneCancerogene,
        Atnc = TempoMediazioneNonCancerogene,
        AverageTimeNonCarcinogenicity = TempoMediazioneNonCancerogene,
    }
}
