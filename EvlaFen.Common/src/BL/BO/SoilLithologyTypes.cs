/*
 * Lists three lithology kinds: Coarse (0), VeryCoarse (1) and Fine (2).
 */
namespace EvlaFen.Common.BL.BO
{
    public enum SoilLithologyTypes
    {
        Coarse = 0,
        VeryCoarse = 1,
        Fine = 2
    }
}
