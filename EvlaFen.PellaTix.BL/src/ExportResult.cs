/*
 * Highlights a results item exactly when it is not over its threshold.
 */
using EvlaFen.Common.ExportResults;
using static EvlaFen.Common.BL.BO.SimulationResults;

namespace EvlaFen.PellaTix.BL
{
	public class ExportResult : IExportResult
	{
		public bool GetIsHighlight(SimulationResultSectionDataItem item)
		{
			return !item.IsOverThreshold;
		}
	}
}
