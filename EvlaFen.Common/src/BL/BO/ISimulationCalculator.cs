/*
 * Defines a calculator whose simulation context is set through ResetCalculatorContext and whose
 * Run produces a SimulationResults object.
 */
namespace EvlaFen.Common.BL.BO
{
    public interface ISimulationCalculator
    {
        SimulationResults Run();
        void ResetCalculatorContext(Simulation simulation, LocationTypes selectedLocation, ResultsTypes selectedResult, bool isOffsite);
    }
}
