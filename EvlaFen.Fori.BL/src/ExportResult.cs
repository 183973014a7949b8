/*
 * Export settings for result data in which no result item is ever highlighted.
 */
using EvlaFen.Common.ExportResults;
using EvlaFen.Common.BL.BO; 
using static EvlaFen.Common.BL.BO.SimulationResults;

namespace EvlaFen.Fori.BL
{
    public class ExportResult : IExportResult
    {
        public bool GetIsHighlight(SimulationResultSectionDataItem item)
        {
            return false;
        }
    }
}
