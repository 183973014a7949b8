using EvlaFen.Common.BL.BO;

namespace EvlaFen.PellaTix.BL
{
	/// <summary>
	/// Results export entry point; the body is empty, so calling it writes no file.
	/// </summary>
	public class ExcelResults
	{
		public static void WriteResultsDataToExcel(string fileName, LocationTypes? location, ResultsTypes? resultType, Simulation simulation, ISimulationCalculator simulationCalculator)
		{
		}
	}
}
