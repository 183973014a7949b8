using EvlaFen.Common.BL.BO;
using EvlaFen.Common.Export;

namespace EvlaFen.PellaTix.BL
{
	/// <summary>
	/// Results export entry point: writes the results workbook, one sheet per location, result type
	/// and section, with no sample filter.
	/// </summary>
	public class ExcelResults
	{
		public static void WriteResultsDataToExcel(string fileName, LocationTypes? location, ResultsTypes? resultType, Simulation simulation, ISimulationCalculator simulationCalculator)
		{
			new Excel(location, resultType, simulation, new ExportResult())
				.CreateResultsExcel(fileName, simulationCalculator, new ResultsFormat(simulation), "", "", "", new FilterData());
		}
	}
}
