/*
 * Decides, item by item, whether a simulation result item is highlighted on export.
 */
using EvlaFen.Common.BL.BO;

namespace EvlaFen.Common.ExportResults
{
    public interface IExportResult
    {
        bool GetIsHighlight(SimulationResults.SimulationResultSectionDataItem item);
    }
}
