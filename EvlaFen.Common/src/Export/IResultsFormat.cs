/*
 * Supplies the export Format to use for a given environment and result kind.
 */
namespace EvlaFen.Common.Export
{
    public interface IResultsFormat
    {
        Format GetFormat(EvlaFen.Common.BL.BO.EnvironmentTypes environment, EvlaFen.Common.BL.BO.ResultsTypes resultType);
    }
}
