/*
 * Computes air concentrations and inhalation risk indices for each chemical in a simulation and
 * collects them into a SimulationResults object. A caller sets the context through the
 * four-argument constructor or ResetCalculatorContext: the simulation, the location, the result
 * type and the offsite flag. It then calls Run, which picks the residential/recreational or the
 * industrial routine from the environment chosen for that location. Each routine keeps the
 * selected chemicals flagged for the location and turns their soil gas value and the site
 * characteristics into an annual air concentration, scaled by a dispersion factor when offsite.
 * From that concentration and the exposure parameters it derives hazard indices and cancer risks,
 * checked against fixed thresholds. Failures are rethrown as LogException with the chemical and
 * context attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaFen.Common;
using EvlaFen.Common.BL.BO;

namespace EvlaFen.Fori.BL
{
    /// <summary>
    /// Class that performs calculations for the simulation <see cref="EvlaFen.Common.BL.BO.Simulation" /> object.
    /// </summary>
    public class SimulationCalculator : ISimulationCalculator
    {
        #region Variables

        #region Private variables
        /// <summary>
        /// Set only by ResetCalculatorContext, and every lookup below reads from it; with the
        /// parameterless constructor it stays null until a reset.
        /// </summary>
        private Simulation _Simulation;
        private LocationTypes _SelectedLocation;
        private ResultsTypes _SelectedResult;
        /// <summary>
        /// Derived once at reset from the location and offsite flag; both calculate routines pass
        /// it to every exposure and indoor site-characteristic lookup.
        /// </summary>
        private EnvironmentTypes _EnvironmentType;
        /// <summary>
        /// Chooses the offsite outdoor environment at reset and, in both routines, turns on the
        /// dispersion factor from CalculateAdf.
        /// </summary>
        private bool _IsOffsite;
        /// <summary>
        /// Hazard indices are acceptable when their rounded value is at most 1; CalculateAdf also
        /// uses this value as the cap for the dispersion factor.
        /// </summary>
        private const decimal AcceptableHi = 1M;
        /// <summary>
        /// Cancer risks are acceptable when their rounded value is at most 1e-6, and critical in
        /// the industrial routine when above it.
        /// </summary>
        private const decimal AcceptableCancerogeneRisk = 0.000001M;
        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// Replaced by a new object at the start of each Run, so a SimulationResults returned
        /// earlier is not appended to by later runs.
        /// </summary>
        private SimulationResults Results { get; set; }
        #endregion

        /// <summary>
        /// Leaves every field unset; ResetCalculatorContext must be called before Run, which
        /// otherwise reads a null simulation.
        /// </summary>
        public SimulationCalculator()
        {
        }

        /// <summary>
        /// Same as building with the parameterless constructor and then calling
        /// ResetCalculatorContext with these arguments.
        /// </summary>
        public SimulationCalculator(Simulation simulation, LocationTypes selectedLocation, ResultsTypes selectedResult, bool isOffsite)
        {
            ResetCalculatorContext(simulation, selectedLocation, selectedResult, isOffsite);            
        }

        /// <summary>
        /// Method to reset calculator context.
        /// </summary>
        /// <param name="simulation"></param>
        /// <param name="selectedLocation"></param>
        /// <param name="selectedResult"></param>
        /// <param name="isOffsite"></param>
        public void ResetCalculatorContext(Simulation simulation, LocationTypes selectedLocation, ResultsTypes selectedResult, bool isOffsite)
        {
            _Simulation = simulation;
            _SelectedLocation = selectedLocation;
            _SelectedResult = selectedResult;
            // Indoor always uses EnvironmentIndoor; for outdoor the offsite flag picks
            // EnvironmentOutdoorOffsite or EnvironmentOutdoor, e.g. Outdoor with isOffsite true
            // reads EnvironmentOutdoorOffsite. Only the selected branch is evaluated, so the other
            // two properties are not read.
            _EnvironmentType = _SelectedLocation == LocationTypes.Indoor ? simulation.EnvironmentIndoor.Value : isOffsite ? simulation.EnvironmentOutdoorOffsite.Value : simulation.EnvironmentOutdoor.Value;
            _IsOffsite = isOffsite;
        }

        #region Public methods
        /// <summary>
        /// Performs calculations for the simulation resuls for residential/recreational and/or industrial scenario.
        /// </summary>
        /// <returns></returns>
        public SimulationResults Run()
        {            
            // The calculate routines reach this object through the property and add their items to
            // its sections.
            Results = new SimulationResults();

            // Determine the result types to calculate. Use this loop for aggregating calculation results.
            EnvironmentTypes environmentType = _SelectedLocation == LocationTypes.Indoor ? _Simulation.EnvironmentIndoor.Value
                : _IsOffsite ? _Simulation.EnvironmentOutdoorOffsite.Value 
                : _Simulation.EnvironmentOutdoor.Value;
            // The array holds a single default value, so the body runs exactly once, for the
            // default results section. The environment used in the switch is the local computed
            // just above, from the simulation's current values; the routines read the field stored
            // at reset.
            foreach(ResultsSectionTypes resultSectionType in new ResultsSectionTypes[] { default(ResultsSectionTypes) })
            {
                try
                {
                    // Only the Risk result type reaches a calculation; the environment then
                    // selects the routine, with residential and recreational sharing one.
                    switch (_SelectedResult)
                    {
                        case ResultsTypes.Risk:
                            switch (environmentType)
                            {
                                case EnvironmentTypes.Residential:
                                case EnvironmentTypes.Recreational:
                                    CalculateResidentialRecreationalRisk(resultSectionType);
                                    break;
                                case EnvironmentTypes.IndustrialCommercial:
                                    CalculateIndustrialRisk(resultSectionType);
                                    break;
                                default:
                                    // This returns null instead of a results object. Callers must
                                    // check for null when the environment is neither residential,
                                    // recreational nor industrial.
                                    return null; // Unknown environment type
                            }
                            break;
                        default:
                            // Only the risk result type is calculated; any other type returns
                            // null.
                            return null; // Unknown result type
                    }
                }
                catch (Exception exc)
                {
                    // Adds location, environment and section to the message; the inner exception
                    // is often the per-chemical LogException thrown by a routine, so a failure
                    // carries two levels of context.
                    throw new LogException(string.Format("Location: {0}. Environment: {1}. Results section: {2}.", _SelectedLocation, environmentType, resultSectionType), exc);
                }
            }
            // Returned after the single loop pass; it may hold an empty section when no selected
            // chemical matches the location.
            return Results;
        }
        #endregion

        /// <summary>
        /// Returns a new list holding the same configuration objects in the same order; the section
        /// type does not change the result.
        /// </summary>
        private List<ChemicalConfiguration> FilterChemicals(List<ChemicalConfiguration> chemicals, ResultsSectionTypes resultsSectionType)
        {
            chemicals = chemicals.ToArray().ToList();
            return chemicals;
        }

        /// <summary>
        /// Method to calculate Adf symptomatic coefficient for offsite conditions.
        /// </summary>
        /// <returns></returns>
        private decimal CalculateAdf()
        {
            // Get adf calculation input parameters.
            double L_1_wind = (double)_Simulation.GetSiteCharacteristics().First(c => c.Location == LocationTypes.Outdoor && c.IsOffsite == true && c.SiteCharacteristicType == SiteCharacteristicTypes.SourceSizeOnWindNormalDirection).Value;
            // First throws InvalidOperationException when no offsite outdoor row of this type
            // exists. An outdoor row whose IsOffsite is null counts as onsite.
            double dair = (double)_Simulation.GetSiteCharacteristics().First(c => c.Location == LocationTypes.Outdoor && c.IsOffsite == true && c.SiteCharacteristicType == SiteCharacteristicTypes.MixingAreaHeight).Value;
            // Distance to the receptor; GetAdf scales both plume spreads by it.
            double x = (double)_Simulation.GetSiteCharacteristics().First(c => c.Location == LocationTypes.Outdoor && c.IsOffsite == true && c.SiteCharacteristicType == SiteCharacteristicTypes.OffsiteReceptorDistance).Value;
            // Matched case-sensitively in GetAdf against "A" to "F"; any other text leaves both
            // spreads at 1.
            string athmosfericStabilityClass = _Simulation.GetSiteCharacteristics().First(c => c.Location == LocationTypes.Outdoor && c.IsOffsite == true && c.SiteCharacteristicType == SiteCharacteristicTypes.AthmosfericStabilityClass).ValueText;
            string dispersionEnvironmentDescription = _Simulation.GetSiteCharacteristics().First(c => c.Location == LocationTypes.Outdoor && c.IsOffsite == true && c.SiteCharacteristicType == SiteCharacteristicTypes.DispersionEnvironment).ValueText;
            // DispersionEnvironment.Get resolves the free-text description stored in ValueText.
            // Its Type decides whether the urban table or the rural one is used.
            DispersionEnvironment dispersionEnvironment = DispersionEnvironment.Get(dispersionEnvironmentDescription);            
            // Get adf.
            decimal adf = GetAdf(x, L_1_wind, dair, athmosfericStabilityClass, dispersionEnvironment);
            // Return calculated or 1.
            if (adf >= AcceptableHi) return decimal.One;
            // A factor below 1 is kept only when it drops as the receptor moves one metre further
            // away. For example 0.4 at x and 0.38 at x + 1 returns 0.4, while 0.4 and 0.41 returns
            // 1.
            if (adf > GetAdf(x + 1.0, L_1_wind, dair, athmosfericStabilityClass, dispersionEnvironment)) return adf;
            return decimal.One;
        }

        /// <summary>
        /// Evaluates the factor for one distance: the stability class and environment type pick the
        /// formulas for the two plume spreads, calpha and palpha, and the final line combines them
        /// with the source size and mixing height. CalculateAdf calls it twice, at x and at x + 1.
        /// </summary>
        private decimal GetAdf(double x, double L_1_wind, double dair, string athmosfericStabilityClass, DispersionEnvironment dispersionEnvironment)
        {
            double calpha = 1;     // lenght of the plume until reaching the injury at the completely presumed breadth of the source and until x consentrations, m
            double palpha = 1;     // standard deviation of the vertical turbulent term of the fume, m
            // Any environment type other than Urbano falls through to the rural table in the else
            // branch.
            if (dispersionEnvironment.Type == DispersionEnvironmentTypes.Urbano)
            {
                switch (athmosfericStabilityClass)
                {
                    // In the urban table classes A and B share one pair of formulas, and so do E
                    // and F; the rural table below has six separate cases.
                    case "A":
                    case "B":
                        // For example, an urban class D source with x = 100 gives calpha = 100 *
                        // 0.16 / sqrt(1.04) ≈ 15.69 and palpha = 100 * 0.14 / sqrt(1.03) ≈ 13.79.
                        calpha = x * 0.32 * Math.Pow(1 + x * 0.0004, -0.5);
                        palpha = x * 0.24 * Math.Pow(1 + x * 0.001, -0.5);
                        break;
                    case "C":
                        calpha = x * 0.22 * Math.Pow(1 + x * 0.0004, -0.5);
                        // For class C the vertical spread grows linearly with distance, with no
                        // correction term.
                        palpha = x * 0.20;
                        break;
                    case "D":
                        calpha = x * 0.16 * Math.Pow(1 + x * 0.0004, -0.5);
                        palpha = x * 0.14 * Math.Pow(1 + x * 0.0003, -0.5);
                        break;
                    case "E":
                    case "F":
                        calpha = x * 0.11 * Math.Pow(1 + x * 0.0004, -0.5);
                        palpha = x * 0.08 * Math.Pow(1 + x * 0.00015, -0.5);
                        break;
                }
            }
            else
            {
                switch (athmosfericStabilityClass)
                {
                    case "A":
                        calpha = x * 0.22 * Math.Pow(1 + x * 0.0001, -0.5);
                        // Rural classes A and B also use a linear vertical spread.
                        palpha = x * 0.20;
                        break;
                    case "B":
                        calpha = x * 0.16 * Math.Pow(1 + x * 0.0001, -0.5);
                        palpha = x * 0.12;
                        break;
                    case "C":
                        calpha = x * 0.11 * Math.Pow(1 + x * 0.0001, -0.5);
                        palpha = x * 0.07 * Math.Pow(1 + x * 0.0002, -0.5);
                        break;
                    case "D":
                        calpha = x * 0.08 * Math.Pow(1 + x * 0.0001, -0.5);
                        palpha = x * 0.06 * Math.Pow(1 + x * 0.0015, -0.5);
                        break;
                    case "E":
                        calpha = x * 0.06 * Math.Pow(1 + x * 0.0001, -0.5);
                        // Rural E and F divide palpha by (1 + 0.0003x) to the first power rather
                        // than its square root, so palpha grows more slowly with distance.
                        palpha = x * 0.03 * Math.Pow(1 + x * 0.0003, -1.0);
                        break;
                    case "F":
                        calpha = x * 0.04 * Math.Pow(1 + x * 0.0001, -0.5);
                        palpha = x * 0.016 * Math.Pow(1 + x * 0.0003, -1.0);
                        break;
                }
            }
            // adf = L·dair·2·exp(−dair²/(2·palpha²)) / (2π·calpha·palpha). For example, rural D
            // with x = 100, L = 10 and dair = 2 gives calpha ≈ 7.960, palpha ≈ 5.595 and adf ≈
            // 37.52 / 279.8 ≈ 0.134. The cast to decimal throws OverflowException on NaN or
            // infinity; x = 0 makes both spreads 0 and the quotient 0/0.
            decimal adf = (decimal)(L_1_wind * dair * 2 * Math.Exp(-(dair * dair) / (2 * palpha * palpha)) / (2 * Math.PI * calpha * palpha));
            return adf;
        }

        #region Private methods

        /// <summary>
        /// Performs calculation for residential recreational scenario.
        /// </summary>
        /// <param name="resultsSectionType"></param>
        private void CalculateResidentialRecreationalRisk(ResultsSectionTypes resultsSectionType)
        {
            // The section matching the requested type; items for every processed chemical are
            // appended to it.
            SimulationResults.SimulationResultSectionData resultsSection = Results.GetResultsSection(resultsSectionType);
            // Works on a copy of the simulation's selected chemicals, so the location filter below
            // leaves the original list untouched.
            List<ChemicalConfiguration> chemicals = FilterChemicals(_Simulation.GetSelectedChemicals(), resultsSectionType);

            // Indoor runs keep chemicals flagged IsIndoor and outdoor runs keep those flagged
            // IsOutdoor; a chemical flagged for both is calculated in each kind of run.
            foreach (ChemicalConfiguration chemicalToCalculate in chemicals.Where(c => _SelectedLocation == LocationTypes.Indoor ? c.IsIndoor : c.IsOutdoor))
            {
                try
                {
                    // Everything below runs inside the try, so a failure for one chemical stops
                    // the whole loop and reaches Run's caller as a LogException; no items are
                    // returned.
                    Chemical chemical = chemicalToCalculate.Chemical;

                    // (R5) Flux Soil Gas parameter Q [μg/(m2*s)]. Depends on the source of these values - voc values measured during soil sampling, or calculated based on historical records and risk assessment.
                    decimal flux = GetFlux(chemicalToCalculate);

                    // (P8) (RfC) Reference concentration for air toxicity, mg / m3
                    decimal? rfc = GetRfc(chemical);
                    // (P9)  (IUR) Unit risk factor, (μg/m3)–1
                    decimal? iur = GetIur(chemical);

                    // Taken for the adult subtype only and used as the averaging time for all four
                    // age groups in the residential cancer risk below.
                    decimal atc = GetAtc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Adult);
                    // Caria Annual average concentration in the air, mg/cub.m
                    decimal aria = _SelectedLocation == LocationTypes.Outdoor
                        ? flux * GetSourceSizeOnWindDirection(_SelectedLocation, _EnvironmentType) / (GetWindSpeed(_SelectedLocation, _EnvironmentType) * GetMixingAreaHeight(_SelectedLocation, _EnvironmentType))
                        : flux * GetIndoorFluxArea(_SelectedLocation, _EnvironmentType) / (GetMoistureVolume(_SelectedLocation, _EnvironmentType) * GetAirChange(_SelectedLocation, _EnvironmentType));
                    // Adjust for direct effect of source air when population used for direct adf calculation is closer to the source
                    if (_IsOffsite)
                    {
                        // The factor depends only on offsite site characteristics, so each
                        // chemical gets the same value. The onsite values used for aria are
                        // multiplied by it, and capped at 1 by CalculateAdf.
                        decimal adf = CalculateAdf();
                        aria = aria * adf;
                    }

                    // Populate results section
                    SimulationResults.SimulationResultSectionDataItem resultsSectionItem = new SimulationResults.SimulationResultSectionDataItem()
                    {
                        ChemicalId = chemicalToCalculate.ChemicalId,
                        ChemicalName = chemical.DisplayName,
                        Location = _SelectedLocation,
                        IsOffsite = _IsOffsite,
                        IsSubslab = chemicalToCalculate.IsSubslab,
                        SoilGasConcentration = flux,
                        SamplePoint = chemicalToCalculate.SampleLocation,
                        SampleTime = chemicalToCalculate.SampleDatetime,
                    };
                    // Stored after the offsite scaling, so it is the concentration every index
                    // below is built from.
                    resultsSectionItem.ResidentialRecreationalRisk.CAria = aria; // Caria Annual average concentration in the air, mg/cub.m
                    // A chemical may be toxic, carcinogenic, both or neither; with neither, the
                    // item still goes into the results with only CAria filled in.
                    if (chemical.IsToxic)
                    {
                        // (HIT) Total coefficient of toxic risk                                                //            EPC * ED * EF
                        resultsSectionItem.ResidentialRecreationalRisk.HiBaby = aria * GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Baby) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Baby) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Baby) / (GetAtnc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Baby) * 365 * 24) / GetRfc(chemical).Value; //  RfD
                        resultsSectionItem.ResidentialRecreationalRisk.HiTeenager = aria * GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Teenager) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Teenager) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Teenager) / (GetAtnc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Teenager) * 365 * 24) / GetRfc(chemical).Value;
                        resultsSectionItem.ResidentialRecreationalRisk.HiAdult = aria * GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Adult) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Adult) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Adult) / (GetAtnc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Adult) * 365 * 24) / GetRfc(chemical).Value;
                        resultsSectionItem.ResidentialRecreationalRisk.HiSenior = aria * GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Senior) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Senior) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Senior) / (GetAtnc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Senior) * 365 * 24) / GetRfc(chemical).Value;
                        // Each of the four values was set just above, so Value cannot fail here;
                        // the worst age group decides the final index.
                        resultsSectionItem.ResidentialRecreationalRisk.HiFinal = new[] { resultsSectionItem.ResidentialRecreationalRisk.HiBaby.Value, resultsSectionItem.ResidentialRecreationalRisk.HiTeenager.Value, resultsSectionItem.ResidentialRecreationalRisk.HiAdult.Value, resultsSectionItem.ResidentialRecreationalRisk.HiSenior.Value }.Max();
                        // Acceptable means the rounded maximum is at most 1, e.g. 0.0192 passes.
                        resultsSectionItem.ResidentialRecreationalRisk.IsHiAcceptable = resultsSectionItem.ResidentialRecreationalRisk.HiFinal.Value.RoundValue() <= AcceptableHi;
                    }
                    if (chemical.IsCancerogene)
                    {
                        // Mutagenic chemicals weight each age group's exposure by its own ADAF
                        // before the groups are summed.
                        if (chemical.IsMutagene)
                        {
                            //recalculated for adfs
                            resultsSectionItem.ResidentialRecreationalRisk.R = aria * ((GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Baby) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Baby) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Baby) * GetAdaf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Baby))
                                + (GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Teenager) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Teenager) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Teenager) * GetAdaf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Teenager))
                                + (GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Adult) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Adult) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Adult) * GetAdaf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Adult))
                                + (GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Senior) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Senior) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Senior) * GetAdaf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Senior)))
                                / (atc * 365 * 24) * GetIur(chemical).Value * 1000;                   
                        }
                        else
                        {
                            // R = aria·Σ(EFg·ED·EF) / (ATc·8760)·IUR·1000, summed over baby,
                            // teenager, adult and senior. For example aria 0.002, sum 252000, ATc
                            // 70 and IUR 2e-6 give 504 / 613200 × 0.002 ≈ 1.64e-6. The factor 1000
                            // matches the mg/m3 concentration to the per μg/m3 unit risk named in
                            // the comments above.
                            resultsSectionItem.ResidentialRecreationalRisk.R = aria * ((GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Baby) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Baby) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Baby))
                                + (GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Teenager) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Teenager) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Teenager))
                                + (GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Adult) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Adult) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Adult))
                                + (GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Senior) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Senior) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.Senior)))
                                / (atc * 365 * 24) * GetIur(chemical).Value * 1000;  
                        }
                        // With the example above, 1.64e-6 is above 1e-6, so the risk is marked not
                        // acceptable.
                        resultsSectionItem.ResidentialRecreationalRisk.IsRAcceptable = resultsSectionItem.ResidentialRecreationalRisk.R.Value.RoundValue() <= AcceptableCancerogeneRisk;
                    }

                    // Reached only when every step for the chemical succeeded, so each added item
                    // is complete.
                    resultsSection.ResultsItems.Add(resultsSectionItem);
                }
                catch (Exception exc)
                {
                    // Uses Chemical.Name, not the DisplayName stored in the item, to identify the
                    // failing chemical.
                    throw new LogException(string.Format("Chemical: {0}", chemicalToCalculate.Chemical.Name), exc);
                }
            }
        }

        /// <summary>
        /// Performs calculation for industrial scenario.
        /// </summary>
        /// <param name="resultsSectionType"></param>
        private void CalculateIndustrialRisk(ResultsSectionTypes resultsSectionType)
        {
            SimulationResults.SimulationResultSectionData resultsSection = Results.GetResultsSection(resultsSectionType);
            List<ChemicalConfiguration> chemicals = FilterChemicals(_Simulation.GetSelectedChemicals(), resultsSectionType);

            // Same location filter as the residential routine.
            foreach (ChemicalConfiguration chemicalToCalculate in chemicals.Where(c => _SelectedLocation == LocationTypes.Indoor ? c.IsIndoor : c.IsOutdoor))
            {
                try
                {
                    Chemical chemical = chemicalToCalculate.Chemical;

                    // (R5) Flux Soil Gas parameter Q [μg/(m2*s)]. Depends on the source of these values - voc values measured during soil sampling, or calculated based on historical records and risk assessment.
                    decimal flux = GetFlux(chemicalToCalculate);

                    // (P8) (RfC) Reference concentration for air toxicity, mg / m3
                    decimal? rfc = GetRfc(chemical);
                    // (P9)  (IUR) Unit risk factor, (μg/m3)–1
                    decimal? iur = GetIur(chemical);

                    // Caria Annual average concentration in the air, mg/cub.m
                    decimal aria = _SelectedLocation == LocationTypes.Outdoor
                        ? flux * GetSourceSizeOnWindDirection(_SelectedLocation, _EnvironmentType) / (GetWindSpeed(_SelectedLocation, _EnvironmentType) * GetMixingAreaHeight(_SelectedLocation, _EnvironmentType))
                        : flux * GetIndoorFluxArea(_SelectedLocation, _EnvironmentType) / (GetMoistureVolume(_SelectedLocation, _EnvironmentType) * GetAirChange(_SelectedLocation, _EnvironmentType));
                    // Adjust for direct effect of source air when population used for direct adf calculation is closer to the source
                    if (_IsOffsite)
                    {
                        // Same site-only factor as in the residential routine, applied to every
                        // chemical of an offsite run.
                        decimal adf = CalculateAdf();
                        aria = aria * adf;
                    }

                    // Populate results section
                    SimulationResults.SimulationResultSectionDataItem resultsSectionItem = new SimulationResults.SimulationResultSectionDataItem()
                    {
                        ChemicalId = chemicalToCalculate.ChemicalId,
                        ChemicalName = chemical.DisplayName,
                        Location = _SelectedLocation,
                        IsOffsite = _IsOffsite,
                        IsSubslab = chemicalToCalculate.IsSubslab,
                        SoilGasConcentration = flux,
                        SamplePoint = chemicalToCalculate.SampleLocation,
                        SampleTime = chemicalToCalculate.SampleDatetime,
                    };
                    resultsSectionItem.IndustrialRisk.CAria = aria; // Caria Annual average concentration in the air, mg/cub.m
                    if (chemical.IsToxic)
                    {
                        // (HIT) Total coefficient of toxic risk                                                //            EPC * ED * EF
                        resultsSectionItem.IndustrialRisk.HiSedentary = aria * GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) / (GetAtnc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) * 365 * 24) / GetRfc(chemical).Value; //  RfD
                        resultsSectionItem.IndustrialRisk.HiAverage = aria * GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) / (GetAtnc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) * 365 * 24) / GetRfc(chemical).Value;
                        resultsSectionItem.IndustrialRisk.HiIntense = aria * GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) / (GetAtnc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) * 365 * 24) / GetRfc(chemical).Value;
                        // A subtype is critical when its rounded index exceeds 1, the mirror of
                        // the residential at-most-1 test.
                        resultsSectionItem.IndustrialRisk.IsHiSedentaryCritical = resultsSectionItem.IndustrialRisk.HiSedentary.Value.RoundValue() > AcceptableHi;
                        resultsSectionItem.IndustrialRisk.IsHiAverageCritical = resultsSectionItem.IndustrialRisk.HiAverage.Value.RoundValue() > AcceptableHi;
                        resultsSectionItem.IndustrialRisk.IsHiIntenseCritical = resultsSectionItem.IndustrialRisk.HiIntense.Value.RoundValue() > AcceptableHi;
                        // Acceptable only when no subtype is critical.
                        resultsSectionItem.IndustrialRisk.IsHiAcceptable = !resultsSectionItem.IndustrialRisk.IsHiSedentaryCritical.Value && !resultsSectionItem.IndustrialRisk.IsHiAverageCritical.Value && !resultsSectionItem.IndustrialRisk.IsHiIntenseCritical.Value;
                        // Keys hold the full subtype text and values hold the short text. Both
                        // lists keep the order mainly indoor, indoor-outdoor, mainly outdoor.
                        Dictionary<string, string> hiCriticalsPairs = new Dictionary<string, string>();
                        // Dictionary.Add throws ArgumentException if two subtypes produce the same
                        // full text.
                        if (resultsSectionItem.IndustrialRisk.IsHiSedentaryCritical.Value) hiCriticalsPairs.Add(EnumString.GetEnumText(EnvironmentSubTypes.MainlyIndoor), EnumString.GetEnumText(EnvironmentSubTypes.MainlyIndoor, true));
                        if (resultsSectionItem.IndustrialRisk.IsHiAverageCritical.Value) hiCriticalsPairs.Add(EnumString.GetEnumText(EnvironmentSubTypes.IndoorOutdoor), EnumString.GetEnumText(EnvironmentSubTypes.IndoorOutdoor, true));
                        if (resultsSectionItem.IndustrialRisk.IsHiIntenseCritical.Value) hiCriticalsPairs.Add(EnumString.GetEnumText(EnvironmentSubTypes.MainlyOutdoor), EnumString.GetEnumText(EnvironmentSubTypes.MainlyOutdoor, true));
                        // Joins the texts of the critical subtypes with ", ", e.g. MainlyIndoor
                        // and MainlyOutdoor critical give their two texts separated by a comma;
                        // with none critical both strings are empty.
                        resultsSectionItem.IndustrialRisk.HiCriticals = string.Join(", ", hiCriticalsPairs.Keys.ToArray());
                        resultsSectionItem.IndustrialRisk.HiCriticalsShort = string.Join(", ", hiCriticalsPairs.Values.ToArray());
                    }
                    if (chemical.IsCancerogene)
                    {
                        if (chemical.IsMutagene)
                        {
                            // Each subtype uses its own ADAF and its own ATc, unlike the
                            // residential sum, which uses the adult ATc for every group. iur.Value
                            // throws when the chemical has no IUR.
                            resultsSectionItem.IndustrialRisk.RSedentary = aria * GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) * GetAdaf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) / (GetAtc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) * 365 * 24) * iur.Value * 1000;
                            resultsSectionItem.IndustrialRisk.RAverage = aria * GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) * GetAdaf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) / (GetAtc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) * 365 * 24) * iur.Value * 1000;
                            resultsSectionItem.IndustrialRisk.RIntense = aria * GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) * GetAdaf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) / (GetAtc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) * 365 * 24) * iur.Value * 1000;
                        }
                        else
                        {
                            // Same per-subtype formula without ADAF: aria·EFg·EF·ED /
                            // (ATc·8760)·IUR·1000.
                            resultsSectionItem.IndustrialRisk.RSedentary = aria * GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) / (GetAtc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) * 365 * 24) * iur.Value * 1000;
                            resultsSectionItem.IndustrialRisk.RAverage = aria * GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) / (GetAtc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) * 365 * 24) * iur.Value * 1000;
                            resultsSectionItem.IndustrialRisk.RIntense = aria * GetEfg(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) * GetEf(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) * GetEd(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) / (GetAtc(chemicalToCalculate, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) * 365 * 24) * iur.Value * 1000;
                        }
                        // Critical means the rounded risk is above 1e-6.
                        resultsSectionItem.IndustrialRisk.IsRSedentaryCritical = resultsSectionItem.IndustrialRisk.RSedentary.Value.RoundValue() > AcceptableCancerogeneRisk;
                        resultsSectionItem.IndustrialRisk.IsRAverageCritical = resultsSectionItem.IndustrialRisk.RAverage.Value.RoundValue() > AcceptableCancerogeneRisk;
                        resultsSectionItem.IndustrialRisk.IsRIntenseCritical = resultsSectionItem.IndustrialRisk.RIntense.Value.RoundValue() > AcceptableCancerogeneRisk;
                        // Acceptable only when all three subtypes are within the limit.
                        resultsSectionItem.IndustrialRisk.IsRAcceptable = !resultsSectionItem.IndustrialRisk.IsRSedentaryCritical.Value && !resultsSectionItem.IndustrialRisk.IsRAverageCritical.Value && !resultsSectionItem.IndustrialRisk.IsRIntenseCritical.Value;
                        Dictionary<string, string> rCriticalsPairs = new Dictionary<string, string>();
                        if (resultsSectionItem.IndustrialRisk.IsRSedentaryCritical.Value) rCriticalsPairs.Add(EnumString.GetEnumText(EnvironmentSubTypes.MainlyIndoor), EnumString.GetEnumText(EnvironmentSubTypes.MainlyIndoor, true));
                        if (resultsSectionItem.IndustrialRisk.IsRAverageCritical.Value) rCriticalsPairs.Add(EnumString.GetEnumText(EnvironmentSubTypes.IndoorOutdoor), EnumString.GetEnumText(EnvironmentSubTypes.IndoorOutdoor, true));
                        if (resultsSectionItem.IndustrialRisk.IsRIntenseCritical.Value) rCriticalsPairs.Add(EnumString.GetEnumText(EnvironmentSubTypes.MainlyOutdoor), EnumString.GetEnumText(EnvironmentSubTypes.MainlyOutdoor, true));
                        // Built the same way as the hazard texts: full texts from the keys, short
                        // texts from the values, empty when nothing is critical.
                        resultsSectionItem.IndustrialRisk.RCriticals = string.Join(", ", rCriticalsPairs.Keys.ToArray());
                        resultsSectionItem.IndustrialRisk.RCriticalsShort = string.Join(", ", rCriticalsPairs.Values.ToArray());
                    }

                    // As in the residential routine, a failing chemical adds nothing and ends the
                    // run through the catch below.
                    resultsSection.ResultsItems.Add(resultsSectionItem);
                }
                catch (Exception exc)
                {
                    throw new LogException(string.Format("Chemical: {0}", chemicalToCalculate.Chemical.Name), exc);
                }
            }
        }

        private decimal GetFlux(ChemicalConfiguration chemicalConfig)
        {
            // The configured soil gas concentration is used directly as the flux Q in both
            // concentration formulas and is also stored in each item.
            return chemicalConfig.SoilGasConcentration;
        }

        private decimal GetAlfa(ResultsSectionTypes sectionType, ChemicalConfiguration chemicalConfig)
        {
            return 0M;
        }

        private decimal GetEfg(ChemicalConfiguration chemical, EnvironmentTypes environmentType, EnvironmentSubTypes environmentSubType)
        {
            // The indoor daily frequency is used indoors and the outdoor one outdoors. For any
            // other location this returns 0, which makes every dependent index and risk 0.
            switch (_SelectedLocation)
            {
                case LocationTypes.Indoor:
                    // First throws InvalidOperationException when the simulation has no indoor
                    // daily-frequency parameter for this environment and subtype; when several
                    // match, the first wins.
                    return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.FrequenzaGiornalieraEsposizioneIndoor && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
                case LocationTypes.Outdoor:
                    return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.FrequenzaGiornalieraEsposizioneOutdoor && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
            }
            return 0M;
        }

        /// <summary>
        /// Like the next two getters, this one matches onsite rows (IsOffsite null or false) by
        /// type and location only, so the first such row is used whatever its environment.
        /// </summary>
        private decimal GetSourceSizeOnWindDirection(LocationTypes location, EnvironmentTypes environmentType)
        {
            // First throws InvalidOperationException when no onsite row of this type exists for
            // the location.
            return _Simulation.GetSiteCharacteristics().First(c => (!c.IsOffsite.HasValue || c.IsOffsite == false) && c.SiteCharacteristicType == SiteCharacteristicTypes.SourceSizeOnWindDirection && c.Location == location).Value;
        }

        private decimal GetWindSpeed(LocationTypes location, EnvironmentTypes environmentType)
        {
            // A zero wind speed makes the outdoor concentration divide by zero, which throws
            // DivideByZeroException and is wrapped with the chemical name.
            return _Simulation.GetSiteCharacteristics().First(c => (!c.IsOffsite.HasValue || c.IsOffsite == false) && c.SiteCharacteristicType == SiteCharacteristicTypes.WindSpeed && c.Location == location).Value;
        }

        private decimal GetMixingAreaHeight(LocationTypes location, EnvironmentTypes environmentType)
        {
            return _Simulation.GetSiteCharacteristics().First(c => (!c.IsOffsite.HasValue || c.IsOffsite == false) && c.SiteCharacteristicType == SiteCharacteristicTypes.MixingAreaHeight && c.Location == location).Value;
        }

        /// <summary>
        /// The three indoor getters also match on environment, so each indoor environment needs its
        /// own onsite rows.
        /// </summary>
        private decimal GetIndoorFluxArea(LocationTypes location, EnvironmentTypes environmentType)
        {
            return _Simulation.GetSiteCharacteristics().First(c => (!c.IsOffsite.HasValue || c.IsOffsite == false) && c.SiteCharacteristicType == SiteCharacteristicTypes.IndoorFluxArea && c.Location == location && c.Environment == environmentType).Value;
        }
        private decimal GetMoistureVolume(LocationTypes location, EnvironmentTypes environmentType)
        {
            // Zero volume or zero air change gives a zero indoor denominator, which throws
            // DivideByZeroException.
            return _Simulation.GetSiteCharacteristics().First(c => (!c.IsOffsite.HasValue || c.IsOffsite == false) && c.SiteCharacteristicType == SiteCharacteristicTypes.MoistureVolume && c.Location == location && c.Environment == environmentType).Value;
        }
        private decimal GetAirChange(LocationTypes location, EnvironmentTypes environmentType)
        {
            return _Simulation.GetSiteCharacteristics().First(c => (!c.IsOffsite.HasValue || c.IsOffsite == false) && c.SiteCharacteristicType == SiteCharacteristicTypes.AirChange && c.Location == location && c.Environment == environmentType).Value;
        }

        private decimal GetEf(ChemicalConfiguration chemical, EnvironmentTypes environmentType, EnvironmentSubTypes environmentSubType)
        {
            // Like the other exposure getters, this one matches type, environment and subtype; it
            // throws InvalidOperationException if no parameter matches, and the first of several
            // matches wins.
            return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.FrequenzaEsposizione && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
        }

        private decimal GetEd(ChemicalConfiguration chemical, EnvironmentTypes environmentType, EnvironmentSubTypes environmentSubType)
        {
            return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.DurataEsposizione && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
        }

        private decimal GetAdaf(ChemicalConfiguration chemical, EnvironmentTypes environmentType, EnvironmentSubTypes environmentSubType)
        {
            // Read only for mutagenic carcinogens, so other chemicals need no ADAF rows.
            return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.AdafSostanzeCancerogeneMutagene && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
        }

        private decimal GetAtc(ChemicalConfiguration chemical, EnvironmentTypes environmentType, EnvironmentSubTypes environmentSubType)
        {
            // The averaging time for cancer risk; the routines multiply it by 8760 in the
            // denominator.
            return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.TempoMediazioneCancerogene && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
        }

        private decimal GetAtnc(ChemicalConfiguration chemical, EnvironmentTypes environmentType, EnvironmentSubTypes environmentSubType)
        {
            // The averaging time for hazard indices; a zero value makes the HI formulas divide by
            // zero.
            return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.TempoMediazioneNonCancerogene && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
        }

        /// <summary>
        /// May be null; the cancer-risk formulas call Value on it, so carcinogenic chemicals need
        /// an IUR.
        /// </summary>
        private decimal? GetIur(Chemical chemical)
        {
            return chemical.Iur;
        }

        /// <summary>
        /// May be null; the hazard formulas call Value on it, so toxic chemicals need an RfC.
        /// </summary>
        private decimal? GetRfc(Chemical chemical)
        { 
            return chemical.Rfc;
        }
        #endregion
    }
}
