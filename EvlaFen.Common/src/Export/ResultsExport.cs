/*
 * Walks every combination of location, onsite or offsite environment, result type, result section
 * and subslab flag for a simulation. It runs the calculator once per location, site and result
 * type, then passes each non-empty, filtered set of result items to a callback. The nested loops
 * fix the order in which groups reach the callback, which is the order the PDF export lays out its
 * pages. Null location or result type arguments mean no restriction.
 */
using EvlaFen.Common.BL.BO;
using static EvlaFen.Common.BL.BO.SimulationResults;
using System.Linq;

namespace EvlaFen.Common.Export
{
    public class ResultsExport
    {
        /// <summary>
        /// Receives one group of items with the location, environment, site, result type, section
        /// and subslab flag that produced it, plus the format used to lay them out.
        /// </summary>
        public delegate void ExportCallback(SimulationResultSectionDataItem[] items, LocationTypes location, EnvironmentTypes environment, bool isOffsite, ResultsTypes resultType, ResultsSectionTypes resultsSectionType, bool isSubslab, IResultsFormat resultsFormat);

        /// <summary>
        /// simulation.Location must have a value, because its Value is read. IndoorOutdoor admits
        /// both locations.
        /// </summary>
        public static void Export(Simulation simulation, ISimulationCalculator simulationCalculator, LocationTypes? location, ResultsTypes? resultType, ExportCallback callback, IResultsFormat resultsFormat, FilterData filters)
        {
            // True only for outdoor when an offsite environment exists; recomputed for each
            // location.
            bool loopOffsite = false;
            foreach (LocationTypes loopLocation in new LocationTypes[] { LocationTypes.Indoor, LocationTypes.Outdoor })
            {
                if ((location == null || location.Value == loopLocation) &&
                    (simulation.Location.Value == LocationTypes.IndoorOutdoor || simulation.Location.Value == loopLocation))
                {
                    loopOffsite = loopLocation == LocationTypes.Outdoor ? simulation.EnvironmentOutdoorOffsite != null : false;

                    // The offsite pass comes first and is skipped when there is no offsite
                    // environment, so indoor always runs onsite only.
                    foreach (bool offSite in new bool[] { true, false })
                    {
                        if (offSite && !loopOffsite)
                        {
                            continue;
                        }

                        foreach (ResultsTypes loopResultType in new ResultsTypes[] { ResultsTypes.Risk, ResultsTypes.AcceptableC })
                        {
                            if ((resultType == null || resultType.Value == loopResultType))
                            {
                                // The calculator is reset to this location, result type and site
                                // before every Run, so each run works on this combination alone. A
                                // null result skips it.
                                simulationCalculator.ResetCalculatorContext(simulation, loopLocation, loopResultType, offSite);

                                SimulationResults simulationResult = simulationCalculator.Run();

                                if (simulationResult != null)
                                {
                                    // Picks the environment that matches the location and site;
                                    // the chosen environment must have a value.
                                    var environment = loopLocation == LocationTypes.Indoor
                                        ? simulation.EnvironmentIndoor.Value
                                        : (offSite ? simulation.EnvironmentOutdoorOffsite.Value : simulation.EnvironmentOutdoor.Value);

                                    foreach (ResultsSectionTypes resultsSectionType in new ResultsSectionTypes[] { ResultsSectionTypes.Subslab, ResultsSectionTypes.DepthRelated, ResultsSectionTypes.LithologyRelated, ResultsSectionTypes.BiodegradationSoil,
                                     ResultsSectionTypes.BiodegradationSubslab, ResultsSectionTypes.Generic
                                })
                                    {
                                        // For each section, subslab items are sent before the
                                        // others.
                                        foreach (bool loopSubslab in new bool[] { true, false })
                                        {
											var partialResultSection = simulationResult.GetResultsSection(resultsSectionType);
                                            var results = partialResultSection.ResultsItems
                                                .Where(i => i.IsSubslab == loopSubslab)
                                                .ToArray();

                                            // Sample place and date filters match only on exact
                                            // equality, and a blank filter is ignored.
                                            if (filters != null)
                                            {
                                                if (!string.IsNullOrWhiteSpace(filters.SamplePlace))
                                                {
                                                    results = results.Where(i => i.SamplePoint == filters.SamplePlace).ToArray();
                                                }

                                                if (!string.IsNullOrWhiteSpace(filters.SampleDate))
                                                {
                                                    results = results.Where(i => i.SampleTime == filters.SampleDate).ToArray();
                                                }
                                            }

                                            // Empty groups never reach the callback.
                                            if (results.Length > 0)
                                            {
                                                callback(results, loopLocation, environment, offSite, loopResultType, resultsSectionType, loopSubslab, resultsFormat);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
