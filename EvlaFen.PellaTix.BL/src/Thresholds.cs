/*
 * Recomputes a chemical's indoor and outdoor threshold values and over-threshold flags from the
 * simulation's threshold table. A location's results stay null unless the chemical is flagged for
 * that location and the simulation has an environment set for it; otherwise the matching entry's
 * value is compared with the soil-gas concentration.
 */
using EvlaFen.Common.BL.BO;
using System;
using System.Linq;

namespace EvlaFen.PellaTix.BL
{
    #region Threshold Handling

    public class Thresholds
    {
        public static void RefreshThresholds(ChemicalConfiguration chemical, Simulation simulation)
        {
            // Clearing first keeps results from an earlier call from surviving when a location is
            // skipped.
            chemical.ThresholdValueIndoor = null;
            chemical.IsOverThresholdIndoor = null;
            chemical.ThresholdValueOutdoor = null;
            chemical.IsOverThresholdOutdoor = null;

            var thresholds = simulation.GetThresholdValues();
            if (chemical.IsIndoor)
                if (simulation.EnvironmentIndoor != null)
                {
                    // First throws if no entry matches this chemical, location and environment.
                    ThresholdValue threshold =
                        thresholds.First(
                            t => t.Chemical.Equals(chemical.Chemical) && t.Location == LocationTypes.Indoor &&
                                 t.Environment == simulation.EnvironmentIndoor.Value);
                    chemical.ThresholdValueIndoor = threshold.Value;
                    // The comparison is inclusive, so a concentration of 5 against a threshold of
                    // 5 counts as over.
                    chemical.IsOverThresholdIndoor = chemical.SoilGasConcentration >= chemical.ThresholdValueIndoor;
                }

            if (chemical.IsOutdoor)
                if (simulation.EnvironmentOutdoor != null)
                {
                    ThresholdValue threshold =
                        thresholds.First(
                            t => t.Chemical.Equals(chemical.Chemical) && t.Location == LocationTypes.Outdoor &&
                                 t.Environment == simulation.EnvironmentOutdoor.Value);
                    chemical.ThresholdValueOutdoor = threshold.Value;
                    chemical.IsOverThresholdOutdoor = chemical.SoilGasConcentration >= chemical.ThresholdValueOutdoor;
                }
        }
    }

    #endregion
}
