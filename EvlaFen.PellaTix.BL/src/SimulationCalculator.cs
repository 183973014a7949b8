/*
 * Computes, for each selected chemical of a simulation, either hazard indices and carcinogenic
 * risks or the acceptable soil-gas concentrations derived from them. ResetCalculatorContext stores
 * the simulation, location, result kind and off-site flag, and resolves the environment type. Run
 * then walks five results sections, filters the chemicals for each, and dispatches to one of four
 * calculators chosen by result kind and environment. Each calculator scales the soil-gas
 * concentration by an alpha factor, and by a dispersion factor when off-site, then combines
 * exposure parameters looked up per receptor subtype. The context lives in fields, so it must be
 * set before Run.
 */
namespace EvlaFen.PellaTix.BL
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using EvlaFen.Common;
	using EvlaFen.Common.BL.BO;
	using Extensions = EvlaFen.Common.Extensions;

	/// <summary>
	/// One instance holds one calculation context at a time. Run assigns a new Results object on
	/// every call, so an object returned by an earlier Run is not changed by later runs or by a
	/// later ResetCalculatorContext.
	/// </summary>
	public class SimulationCalculator : ISimulationCalculator
	{
		/// <summary>
		/// Source of the selected chemicals, alpha values, exposure parameters and site
		/// characteristics. It stays null until a context is set.
		/// </summary>
		private Simulation _Simulation;
		/// <summary>
		/// Indoor or Outdoor. It decides which chemicals are included (IsIndoor or IsOutdoor),
		/// which over-threshold flag is copied into each result, and which daily exposure frequency
		/// GetEfg reads.
		/// </summary>
		private LocationTypes _SelectedLocation;
		private ResultsTypes _SelectedResult;
		/// <summary>
		/// Resolved once per context. It is the environment key for every exposure parameter lookup
		/// made by the four calculators.
		/// </summary>
		private EnvironmentTypes _EnvironmentType;
		/// <summary>
		/// When true, every chemical's mixed concentration is multiplied by the factor from
		/// CalculateAdf before any index is derived.
		/// </summary>
		private bool _IsOffsite;

		/// <summary>
		/// Hazard index limit. A rounded HI at or below it counts as acceptable, and it is the
		/// numerator when an acceptable concentration is derived from an HI.
		/// </summary>
		private static readonly decimal AcceptableHi = 1;
		/// <summary>
		/// Carcinogenic risk limit, used the same way as AcceptableHi. A rounded risk at or below
		/// 1e-6 is acceptable, and it scales the concentration limit derived from a risk.
		/// </summary>
		private static readonly decimal AcceptableCancerogeneRisk = 0.000001m;

		/// <summary>
		/// The calculators add their items to this object's sections through GetResultsSection, so
		/// it must be assigned, as Run does first, before any calculator runs.
		/// </summary>
		SimulationResults Results { get; set; }

		/// <summary>
		/// Leaves every field unset. Calling Run before ResetCalculatorContext throws
		/// NullReferenceException when it reads the simulation's environment, outside Run's try
		/// block.
		/// </summary>
		public SimulationCalculator()
		{
		}

		public SimulationCalculator(
			Simulation simulation,
			LocationTypes selectedLocation,
			ResultsTypes selectedResult,
			bool isOffsite
		)
		{
			// Delegates so that both ways of building a calculator resolve the environment type
			// with the same rule.
			this.ResetCalculatorContext(simulation, selectedLocation, selectedResult, isOffsite);
		}

		/// <summary>
		/// Can be called again on the same instance to switch context before the next Run. Only the
		/// nullable environment that is chosen is read, and its Value throws
		/// InvalidOperationException if it is empty.
		/// </summary>
		public void ResetCalculatorContext(
			Simulation simulation,
			LocationTypes selectedLocation,
			ResultsTypes selectedResult,
			bool isOffsite)
		{
			_Simulation = simulation;
			_SelectedLocation = selectedLocation;
			_SelectedResult = selectedResult;
			// Indoor always takes EnvironmentIndoor, even when isOffsite is true. Outdoor takes
			// EnvironmentOutdoorOffsite when off-site and EnvironmentOutdoor otherwise.
			_EnvironmentType = _SelectedLocation == LocationTypes.Indoor
				? simulation.EnvironmentIndoor.Value
				: isOffsite
					? simulation.EnvironmentOutdoorOffsite.Value
					: simulation.EnvironmentOutdoor.Value;
			_IsOffsite = isOffsite;
		}

		public SimulationResults Run()
		{
			this.Results = new SimulationResults();

			// Repeats the same selection as _EnvironmentType. This local drives the dispatch and
			// the error message, while the calculators read the field.
			var environmentType = _SelectedLocation == LocationTypes.Indoor ? _Simulation.EnvironmentIndoor.Value : _IsOffsite ? _Simulation.EnvironmentOutdoorOffsite.Value : _Simulation.EnvironmentOutdoor.Value;

			// Each section is filled on its own, so one chemical can appear in several sections.
			// For example, a biodegradable chemical that is not sub-slab lands in DepthRelated,
			// LithologyRelated and BiodegradationSoil.
			var resultsSectionsTypes = new[]
			{
				ResultsSectionTypes.Subslab, ResultsSectionTypes.DepthRelated, ResultsSectionTypes.LithologyRelated,
				ResultsSectionTypes.BiodegradationSoil, ResultsSectionTypes.BiodegradationSubslab
			};

			foreach (var resultsSectionType in resultsSectionsTypes)
			{
				// Any failure is wrapped with the location, environment and section. The
				// calculators have already wrapped it with the chemical name, so the inner
				// exception chain carries both contexts.
				try
				{
					switch (this._SelectedResult)
					{
						case ResultsTypes.Risk:
							switch (environmentType)
							{
								case EnvironmentTypes.Residential:
								case EnvironmentTypes.Recreational:
									CalculateResidentialRecreationalRisk(resultsSectionType);
									break;
								case EnvironmentTypes.IndustrialCommercial:
									CalculateIndustrialRisk(resultsSectionType);
									break;
								default:
									// Result kind and environment do not change between
									// iterations, so an unsupported combination is met on the
									// first section, before anything has been calculated, and null
									// is returned in place of partial results.
									return null;
							}
							break;
						case ResultsTypes.AcceptableC:
							switch (environmentType)
							{
								case EnvironmentTypes.Residential:
								case EnvironmentTypes.Recreational:
									CalculateResidentialRecreationalAcceptableC(resultsSectionType);
									break;
								case EnvironmentTypes.IndustrialCommercial:
									CalculateIndustrialAcceptableC(resultsSectionType);
									break;
								default:
									return null;
							}
							break;
						default:
							return null;
					}

				}
				catch (Exception ex)
				{
					throw new LogException(
						   string.Format("Location: {0}. Environment: {1}. Results section: {2}.", this._SelectedLocation, environmentType,
							   resultsSectionType), ex);
				}
			}

			// All five sections have been visited. A section is left without items when no
			// chemical passes its filter and the location filter.
			return Results;
		}

		#region Filter

		/// <summary>
		/// Returns a new list in every case, so the simulation's own list is never reordered or
		/// shortened by the filtering here.
		/// </summary>
		private List<ChemicalConfiguration> FilterChemicals(List<ChemicalConfiguration> chemicals,
			ResultsSectionTypes resultsSectionType)
		{
			// Copying first means that a section type not listed below still gets a separate list
			// holding every chemical, not the caller's instance.
			chemicals = chemicals.ToArray().ToList();

			// Remove sub-slab chemicals if selected results is depth or lithology related.
			switch (resultsSectionType)
			{
				case ResultsSectionTypes.DepthRelated:
				case ResultsSectionTypes.LithologyRelated:
					// Depth and lithology sections keep only non-sub-slab chemicals, while the
					// subslab section keeps only sub-slab ones.
					chemicals = chemicals.Where(c => !c.IsSubslab).ToList();
					break;
				case ResultsSectionTypes.Subslab:
					chemicals = chemicals.Where(c => c.IsSubslab).ToList();
					break;
				case ResultsSectionTypes.BiodegradationSoil:
					chemicals = chemicals.Where(c => c.IsBiodegradazione && !c.IsSubslab).ToList();
					break;
				case ResultsSectionTypes.BiodegradationSubslab:
					chemicals = chemicals.Where(c => c.IsBiodegradazione && c.IsSubslab).ToList();
					break;
			}

			return chemicals;
		}

		#endregion

		#region ADF

		/// <summary>
		/// Reads five site characteristics and returns a dilution factor in the range (0, 1]. It
		/// depends only on the simulation and not on the chemical, so each chemical in a run gets
		/// the same factor.
		/// </summary>
		private decimal CalculateAdf()
		{
			// All five inputs come from the off-site outdoor site characteristics. First throws if
			// any of them is missing. An item whose IsOffsite flag is null counts as on-site.
			var L_1_wind = (double)_Simulation.GetSiteCharacteristics().First(c => c.Location == LocationTypes.Outdoor && c.IsOffsite == true && c.SiteCharacteristicType == SiteCharacteristicTypes.SourceSizeOnWindNormalDirection).Value;
			var dair = (double)_Simulation.GetSiteCharacteristics().First(c => c.Location == LocationTypes.Outdoor && c.IsOffsite == true && c.SiteCharacteristicType == SiteCharacteristicTypes.MixingAreaHeight).Value;
			var x = (double)_Simulation.GetSiteCharacteristics().First(c => c.Location == LocationTypes.Outdoor && c.IsOffsite == true && c.SiteCharacteristicType == SiteCharacteristicTypes.OffsiteReceptorDistance).Value;
			var athmosfericStabilityClass = _Simulation.GetSiteCharacteristics().First(c => c.Location == LocationTypes.Outdoor && c.IsOffsite == true && c.SiteCharacteristicType == SiteCharacteristicTypes.AthmosfericStabilityClass).ValueText;
			var dispersionEnvironmentDescription = _Simulation.GetSiteCharacteristics().First(c => c.Location == LocationTypes.Outdoor && c.IsOffsite == true && c.SiteCharacteristicType == SiteCharacteristicTypes.DispersionEnvironment).ValueText;

			// The description text is turned into an object whose Type GetAdf tests to choose
			// between the urban and rural dispersion coefficients.
			var dispersionEnvironment = DispersionEnvironment.Get(dispersionEnvironmentDescription);
			var adf = GetAdf(x, L_1_wind, dair, athmosfericStabilityClass, dispersionEnvironment);
			// Values at or above 1 are capped so that the factor can only reduce the
			// concentration.
			if (adf >= 1)
			{
				return 1;
			}
			else if (adf > GetAdf(x+1, L_1_wind, dair, athmosfericStabilityClass, dispersionEnvironment))
			{
				return adf;
			}
			// Reached when the factor is below 1 but not decreasing with distance. No dilution is
			// then applied.
			return 1;
		}

		/// <summary>
		/// Regione di validità x tra 10 e 1000 m. MULINEC modello elaborato da ARPA Emilia Romagna.
		/// </summary>
		private decimal GetAdf(double x, double L_1_wind, double dair, string athmosfericStabilityClass, DispersionEnvironment dispersionEnvironment)
		{
			// These defaults stay in place when the stability class matches none of the cases, so
			// the formula below then runs with both sigmas equal to 1.
			var sigma_y = 1d;
			var sigma_z = 1d;

			// Urban coefficients. Classes A and B share one formula, as do E and F. Each sigma
			// grows almost linearly with x, damped by the (1 + k·x)^-0.5 term.
			if (dispersionEnvironment.Type == DispersionEnvironmentTypes.Urbano)
			{
				// The class is matched as an exact, case-sensitive string. A lowercase or padded
				// value falls through and keeps the default sigmas.
				switch (athmosfericStabilityClass)
				{
					case "A":
					case "B":
						sigma_y = ((x) * 0.32) * (Math.Pow(1 + ((x) * 0.0004), -0.5));
						sigma_z = ((x) * 0.24) * (Math.Pow(1 + ((x) * 0.001), -0.5));
						break;
					case "C":
						sigma_y = ((x) * 0.22) * (Math.Pow(1 + ((x) * 0.0004), -0.5));
						sigma_z = ((x) * 0.20);
						break;
					case "D":
						sigma_y = ((x) * 0.16) * (Math.Pow(1 + ((x) * 0.0004), -0.5));
						sigma_z = ((x) * 0.14) * (Math.Pow(1 + ((x) * 0.0003), -0.5));
						break;
					case "E":
					case "F":
						sigma_y = ((x) * 0.11) * (Math.Pow(1 + ((x) * 0.0004), -0.5));
						sigma_z = ((x) * 0.08) * (Math.Pow(1 + ((x) * 0.00015), -0.5));
						break;
				}
			}
			else
			{
				// Rural coefficients: any environment that is not urban takes this branch. Every
				// class A to F has its own coefficients here, and E and F use an exponent of -1
				// instead of -0.5 for sigma_z.
				switch (athmosfericStabilityClass)
				{
					case "A":
						sigma_y = ((x) * 0.22) * (Math.Pow(1 + ((x) * 0.0001), -0.5));
						sigma_z = ((x) * 0.20);
						break;
					case "B":
						sigma_y = ((x) * 0.16) * (Math.Pow(1 + ((x) * 0.0001), -0.5));
						sigma_z = ((x) * 0.12);
						break;
					case "C":
						sigma_y = ((x) * 0.11) * (Math.Pow(1 + ((x) * 0.0001), -0.5));
						sigma_z = ((x) * 0.07) * (Math.Pow(1 + ((x) * 0.0002), -0.5));
						break;
					case "D":
						sigma_y = ((x) * 0.08) * (Math.Pow(1 + ((x) * 0.0001), -0.5));
						sigma_z = ((x) * 0.06) * (Math.Pow(1 + ((x) * 0.0015), -0.5));
						break;
					case "E":
						sigma_y = ((x) * 0.06) * (Math.Pow(1 + ((x) * 0.0001), -0.5));
						sigma_z = ((x) * 0.03) * (Math.Pow(1 + ((x) * 0.0003), -1));
						break;
					case "F":
						sigma_y = ((x) * 0.04) * (Math.Pow(1 + ((x) * 0.0001), -0.5));
						sigma_z = ((x) * 0.016) * (Math.Pow(1 + ((x) * 0.0003), -1));
						break;
				}
			}

			// adf = 2·L_1_wind·dair·exp(−dair²/(2σz²)) / (2π·σy·σz). For example, rural class D at
			// x 100 gives σy ≈ 7.96 and σz ≈ 5.60. With L_1_wind 10 and dair 2, that is 40·0.938 /
			// 279.9 ≈ 0.134. If x is 0, both sigmas are 0, the double is NaN and the decimal cast
			// throws OverflowException.
			var adf = (decimal)((L_1_wind * dair) * 2 * (Math.Exp((-(dair * dair)) / (2 * sigma_z * sigma_z))) /
				((2 * Math.PI) * sigma_y * sigma_z));

			return adf;
		}

		#endregion

		#region Calculate Risk

		/// <summary>
		/// Fills one section with hazard indices for four age subtypes and a lifetime carcinogenic
		/// risk summed over them. Missing exposure parameters, alpha values or required toxicity
		/// values make the chemical's step throw, and the whole run stops.
		/// </summary>
		private void CalculateResidentialRecreationalRisk(ResultsSectionTypes resultsSectionType)
		{
			var resultsSection = Results.GetResultsSection(resultsSectionType);
			var chemicals = FilterChemicals(_Simulation.GetSelectedChemicals(), resultsSectionType);
			// The section filter has already run. Here only chemicals flagged for the selected
			// location remain, so an indoor run skips chemicals that are only outdoor.
			foreach (var chemicalConfig in chemicals.Where(c => (_SelectedLocation == LocationTypes.Indoor ? c.IsIndoor : c.IsOutdoor)))
			{
				// Any failure for one chemical is rethrown with its name. Nothing is added for
				// that chemical, and later chemicals are not processed.
				try
				{
					var chemical = chemicalConfig.Chemical;

					#region Step 3, 11, 21, 26

					var csg = GetCsg(chemicalConfig);

					#endregion

					#region Step 4, 12, 22, 27

					var alfa = GetAlfa(resultsSectionType, chemicalConfig);

					#endregion

					#region Step 18

					// Rfc and Iur are nullable and read for every chemical. Their Value is taken
					// only inside the toxic and carcinogenic branches, so a missing Rfc matters
					// only for toxic chemicals and a missing Iur only for carcinogenic ones.
					var rfc = GetRfc(chemical);

					#endregion

					#region Step 23

					var iur = GetIur(chemical);

					#endregion

					// The carcinogenic averaging time always comes from the Adult subtype,
					// and all four age groups below share it.
					var atc = GetAtc(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.Adult);

					// The mixed concentration is the soil-gas value times alpha. For example, csg
					// 200 and alpha 0.001 give 0.2, and an off-site factor of 0.134 then gives
					// 0.0268.
					var cmix = csg * alfa;

					if (_IsOffsite) // Indoor concentration off-site
					{
						var adf = CalculateAdf();
						cmix *= adf;
					}

					var result = new SimulationResults.SimulationResultSectionDataItem();

					result.ChemicalId = chemicalConfig.ChemicalId;
					result.ChemicalName = chemical.DisplayName;
					result.Location = _SelectedLocation;
					result.IsOffsite = _IsOffsite;
					result.IsSubslab = chemicalConfig.IsSubslab;
					result.SoilGasConcentration = csg;
					// The flag for the selected location must be non-null, or Value throws and the
					// chemical's error is rethrown.
					result.IsOverThreshold = _SelectedLocation == LocationTypes.Indoor ? chemicalConfig.IsOverThresholdIndoor.Value : chemicalConfig.IsOverThresholdOutdoor.Value;
					result.SamplePoint = chemicalConfig.SampleLocation;
					result.SampleTime = chemicalConfig.SampleDatetime;

					result.ResidentialRecreationalRisk.Alpha = alfa;

					#region Step 1

					if (chemical.IsToxic)
					{
						// HI for a subtype is cmix·EFg·EF·ED / (ATnc·365·24) / Rfc, where 365·24
						// is the number of hours in a year. For example, cmix 10, EFg 24, EF 350,
						// ED 6, ATnc 6 and Rfc 0.5 give 504000 / 52560 / 0.5 ≈ 19.18.
						result.ResidentialRecreationalRisk.HiBaby =
							( // Step 5
								(cmix *

								// Step 7
								GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
								GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *

								// Step 9
								GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby)

								/

								// Step 10
								(GetAtnc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
								365 *
								24)

								) /

								// Denomitator of step 1
								rfc.Value
							);

						result.ResidentialRecreationalRisk.HiTeenager =
							( // Step 13
								(cmix *

								// Step 14
								GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
								GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *

								// Step 15
								GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager)

								/

								// Step 16
								(GetAtnc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
								365 *
								24)

								) /

								// Denomitator of step 1
								rfc.Value
							);

						result.ResidentialRecreationalRisk.HiAdult =
							( // Step 17
								(cmix *

								// Step 19
								GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
								GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *

								// Step 20
								GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult)

								/

								// Step 20
								(GetAtnc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
								365 *
								24)

								) /

								// Denomitator of step 1
								rfc.Value
							);

						// Same formula as the other three subtypes, written without step markers.
						result.ResidentialRecreationalRisk.HiSenior =
						(cmix * GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *
										GetEf(chemicalConfig, this._EnvironmentType,
											EnvironmentSubTypes.Senior) *
										GetEd(chemicalConfig, this._EnvironmentType,
											EnvironmentSubTypes.Senior))
						/
						(GetAtnc(chemicalConfig, this._EnvironmentType,
							EnvironmentSubTypes.Senior) * 365 *
							24)
						/ rfc.Value;

						// The worst subtype decides. For example, subtype indices of 0.4, 1.2, 0.7
						// and 0.3 give a final HI of 1.2, which is not acceptable.
						result.ResidentialRecreationalRisk.HiFinal = new[]
						{
							result.ResidentialRecreationalRisk.HiBaby.Value,
							result.ResidentialRecreationalRisk.HiTeenager.Value,
							result.ResidentialRecreationalRisk.HiAdult.Value,
							result.ResidentialRecreationalRisk.HiSenior.Value
						}.Max();

						// The rounded value is compared, so a raw HI just above 1 can still count
						// as acceptable if rounding brings it to 1.
						result.ResidentialRecreationalRisk.IsHiAcceptable = Extensions.RoundValue(result.ResidentialRecreationalRisk.HiFinal.Value) <= AcceptableHi;
					}

					#endregion

					#region Step 24

					if (chemical.IsCancerogene)
					{
						if (chemical.IsMutagene)
						{
							// Risk = cmix·Σ(EFg·ED·EF·ADAF) / (ATc·365·24)·IUR·1000, with the sum
							// taken over the four subtypes. Each subtype's exposure is weighted by
							// its ADAF before the common adult averaging time divides the total.
							result.ResidentialRecreationalRisk.R =
								(cmix * ((
									(GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
									GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
									GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
									GetAdaf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby)) +
									(GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
									GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
									GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
									GetAdaf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager)) +
									(GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
									GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
									GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
									GetAdaf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult)) +
									(GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *
									GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *
									GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *
									GetAdaf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior))

									)

								/

								// Denomitator of step 24 starts here
								(atc * 365 * 24))

								) * iur.Value * 1000; // Denominator of step 24
						}
						else // Non Mutagene
						{
							// Same as the mutagenic sum but without ADAF, so each subtype
							// contributes EFg·ED·EF unweighted.
							result.ResidentialRecreationalRisk.R =
								(
									cmix *

									((
									(
										GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
										GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
										GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby)
									) +
									(
										GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
										GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
										GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager)

									) +

									(
										GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
										GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
										GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult)
									) +

									(
										GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *
										GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *
										GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior)

									)
									)

								/

								// Denomitator of step 24 starts here
								(atc * 365 * 24))

								) * iur.Value * 1000; // Denominator of step 24
						}

						// A rounded risk of exactly 1e-6 is still acceptable, and anything
						// rounding above it is not.
						result.ResidentialRecreationalRisk.IsRAcceptable =
							Extensions.RoundValue(result.ResidentialRecreationalRisk.R.Value) <= AcceptableCancerogeneRisk;
					}

					#endregion

					// A chemical that is neither toxic nor carcinogenic is still added, with
					// metadata and alpha set but no HI or risk.
					resultsSection.ResultsItems.Add(result);
				}
				catch (Exception ex)
				{
					throw new LogException(string.Format("Chemical: {0}", chemicalConfig.Chemical.Name), ex);
				}
			}
		}

		/// <summary>
		/// Same inputs as the residential calculator, but it keeps three exposure subtypes separate
		/// instead of combining them. Each subtype gets its own HI and risk, its own critical flag,
		/// and its own entry in the criticals text.
		/// </summary>
		private void CalculateIndustrialRisk(ResultsSectionTypes resultsSectionType)
		{
			var resultsSection = Results.GetResultsSection(resultsSectionType);
			var chemicals = FilterChemicals(_Simulation.GetSelectedChemicals(), resultsSectionType);
			foreach (var chemicalConfig in chemicals.Where(c => (_SelectedLocation == LocationTypes.Indoor ? c.IsIndoor : c.IsOutdoor)))
			{
				try
				{
					var chemical = chemicalConfig.Chemical;

					#region Step 3, 11, 21, 26

					var csg = GetCsg(chemicalConfig);

					#endregion

					#region Step 4, 12, 22, 27

					var alfa = GetAlfa(resultsSectionType, chemicalConfig);

					#endregion

					#region Step 18

					var rfc = GetRfc(chemical);

					#endregion

					#region Step 23

					var iur = GetIur(chemical);

					#endregion

					var cmix = csg * alfa;

					if (_IsOffsite) // Indoor concentration off-site
					{
						var adf = CalculateAdf();
						cmix *= adf;
					}

					var result = new SimulationResults.SimulationResultSectionDataItem();

					result.ChemicalId = chemicalConfig.ChemicalId;
					result.ChemicalName = chemical.DisplayName;
					result.Location = _SelectedLocation;
					result.IsOffsite = _IsOffsite;
					result.IsSubslab = chemicalConfig.IsSubslab;
					result.SoilGasConcentration = csg;
					result.IsOverThreshold = _SelectedLocation == LocationTypes.Indoor ? chemicalConfig.IsOverThresholdIndoor.Value : chemicalConfig.IsOverThresholdOutdoor.Value;
					result.SamplePoint = chemicalConfig.SampleLocation;
					result.SampleTime = chemicalConfig.SampleDatetime;

					#region Step 1

					if (chemical.IsToxic)
					{
						// Sedentary, Average and Intense map to the MainlyIndoor, IndoorOutdoor
						// and MainlyOutdoor subtypes. Each uses the same formula as a residential
						// subtype, cmix·EFg·EF·ED / (ATnc·8760) / Rfc.
						result.IndustrialRisk.HiSedentary =
							(cmix *
								// Step 7
								GetEfg(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								GetEf(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								// Step 9
								GetEd(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor)
							/

							(
								// Step 10
								GetAtnc(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								365 *
								24
							)
							/
								// Denominator of step 1
								rfc.Value
							);

						result.IndustrialRisk.HiAverage =
							(cmix *
								// Step 14
								GetEfg(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								GetEf(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								// Step 15
								GetEd(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor)
							/

							(
								// Step 16
								GetAtnc(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								365 *
								24
							)
							/
								// Denomitator of step 1
								rfc.Value
							);

						result.IndustrialRisk.HiIntense =
							(cmix *
								// Step 19
								GetEfg(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
								GetEf(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
								// Step 20
								GetEd(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor)
							/

							(
								// Step 10
								GetAtnc(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
								365 *
								24
							)
							/
								// Denomitator of step 1
								rfc.Value
							);

						// Critical means the rounded HI is strictly above 1. So a value rounding
						// to exactly 1 is not critical, which matches the residential
						// acceptability test.
						result.IndustrialRisk.IsHiSedentaryCritical =
							Extensions.RoundValue(result.IndustrialRisk.HiSedentary.Value) > AcceptableHi;

						result.IndustrialRisk.IsHiAverageCritical =
							Extensions.RoundValue(result.IndustrialRisk.HiAverage.Value) > AcceptableHi;

						result.IndustrialRisk.IsHiIntenseCritical =
							Extensions.RoundValue(result.IndustrialRisk.HiIntense.Value) > AcceptableHi;

						// Acceptable only when none of the three subtypes is critical. One
						// critical subtype makes the whole chemical unacceptable.
						result.IndustrialRisk.IsHiAcceptable =
							(!result.IndustrialRisk.IsHiSedentaryCritical.Value &&
							!result.IndustrialRisk.IsHiAverageCritical.Value &&
							!result.IndustrialRisk.IsHiIntenseCritical.Value);

						// Keys hold each subtype's text and values its short text, both from
						// GetEnumText. The joined strings keep the insertion order Sedentary,
						// Average, Intense and are empty when nothing is critical.
						var hicriticals = new Dictionary<string, string>();
						if (result.IndustrialRisk.IsHiSedentaryCritical.Value)
							hicriticals.Add(EnumString.GetEnumText(EnvironmentSubTypes.MainlyIndoor), EnumString.GetEnumText(EnvironmentSubTypes.MainlyIndoor, true));
						if (result.IndustrialRisk.IsHiAverageCritical.Value)
							hicriticals.Add(EnumString.GetEnumText(EnvironmentSubTypes.IndoorOutdoor), EnumString.GetEnumText(EnvironmentSubTypes.IndoorOutdoor, true));
						if (result.IndustrialRisk.IsHiIntenseCritical.Value)
							hicriticals.Add(EnumString.GetEnumText(EnvironmentSubTypes.MainlyOutdoor), EnumString.GetEnumText(EnvironmentSubTypes.MainlyOutdoor, true));
						result.IndustrialRisk.HiCriticals = string.Join(", ", hicriticals.Keys.ToArray());
						result.IndustrialRisk.HiCriticalsShort = string.Join(", ", hicriticals.Values.ToArray());
					}

					#endregion

					#region Step 24

					if (chemical.IsCancerogene)
					{
						if (chemical.IsMutagene)
						{
							// Unlike the residential risk, each subtype uses its own ATc and ADAF,
							// and nothing is summed across subtypes. The operators run left to
							// right, so the value is cmix·EFg·EF·ED·ADAF / (ATc·8760)·IUR·1000.
							result.IndustrialRisk.RSedentary =
								(cmix *
								GetEfg(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								GetEf(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								GetEd(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								GetAdaf(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor)

								/

								(
									GetAtc(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
									365 *
									24
								)

								*
								iur.Value * 1000
								);

							result.IndustrialRisk.RAverage =
								(cmix *
								GetEfg(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								GetEf(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								GetEd(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								GetAdaf(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor)

								/

								(
									GetAtc(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
									365 *
									24
								)

								*
								iur.Value * 1000
								);

							result.IndustrialRisk.RIntense =
								(cmix *
								GetEfg(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
								GetEf(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
								GetEd(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
								GetAdaf(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor)

								/

								(
									GetAtc(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
									365 *
									24
								)

								*
								iur.Value * 1000
								);
						}
						else
						{
							// Same as the mutagenic case without the ADAF factor.
							result.IndustrialRisk.RSedentary =
								(cmix *
								GetEfg(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								GetEf(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								GetEd(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor)

								/

								(
									GetAtc(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
									365 *
									24
								)

								*
								iur.Value * 1000
								);

							result.IndustrialRisk.RAverage =
								(cmix *
								GetEfg(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								GetEf(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								GetEd(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor)

								/

								(
									GetAtc(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
									365 *
									24
								)

								*
								iur.Value * 1000
								);

							result.IndustrialRisk.RIntense =
								(cmix *
								GetEfg(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
								GetEf(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
								GetEd(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor)

								/

								(
									GetAtc(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
									365 *
									24
								)

								*
								iur.Value * 1000
								);
						}

						// Each risk is critical when it rounds above 1e-6. IsRAcceptable below
						// then requires all three to be non-critical.
						result.IndustrialRisk.IsRSedentaryCritical =
							Extensions.RoundValue(result.IndustrialRisk.RSedentary.Value) > AcceptableCancerogeneRisk;

						result.IndustrialRisk.IsRAverageCritical =
							Extensions.RoundValue(result.IndustrialRisk.RAverage.Value) > AcceptableCancerogeneRisk;

						result.IndustrialRisk.IsRIntenseCritical =
							Extensions.RoundValue(result.IndustrialRisk.RIntense.Value) > AcceptableCancerogeneRisk;

						result.IndustrialRisk.IsRAcceptable =
							(!result.IndustrialRisk.IsRSedentaryCritical.Value &&
							!result.IndustrialRisk.IsRAverageCritical.Value &&
							!result.IndustrialRisk.IsRIntenseCritical.Value);

						// Built the same way as the HI criticals, giving the long and short
						// comma-separated lists of critical subtypes for carcinogenic risk.
						var rcriticals = new Dictionary<string, string>();
						if (result.IndustrialRisk.IsRSedentaryCritical.Value)
							rcriticals.Add(EnumString.GetEnumText(EnvironmentSubTypes.MainlyIndoor), EnumString.GetEnumText(EnvironmentSubTypes.MainlyIndoor, true));
						if (result.IndustrialRisk.IsRAverageCritical.Value)
							rcriticals.Add(EnumString.GetEnumText(EnvironmentSubTypes.IndoorOutdoor), EnumString.GetEnumText(EnvironmentSubTypes.IndoorOutdoor, true));
						if (result.IndustrialRisk.IsRIntenseCritical.Value)
							rcriticals.Add(EnumString.GetEnumText(EnvironmentSubTypes.MainlyOutdoor), EnumString.GetEnumText(EnvironmentSubTypes.MainlyOutdoor, true));
						result.IndustrialRisk.RCriticals = string.Join(", ", rcriticals.Keys.ToArray());
						result.IndustrialRisk.RCriticalsShort = string.Join(", ", rcriticals.Values.ToArray());
					}

					#endregion

					resultsSection.ResultsItems.Add(result);

				}
				catch (Exception ex)
				{
					throw new LogException(string.Format("Chemical: {0}", chemicalConfig.Chemical.Name), ex);
				}
			}
		}

		#endregion

		#region Calculate Acceptable C

		/// <summary>
		/// Derives the soil-gas concentration at which the worst HI would equal 1 and the summed
		/// risk would equal 1e-6, and reports the smaller one. It then flags whether the measured
		/// concentration exceeds that limit.
		/// </summary>
		private void CalculateResidentialRecreationalAcceptableC(ResultsSectionTypes resultsSectionType)
		{
			var resultsSection = Results.GetResultsSection(resultsSectionType);
			var chemicals = FilterChemicals(_Simulation.GetSelectedChemicals(), resultsSectionType);
			foreach (var chemicalConfig in chemicals.Where(c => (_SelectedLocation == LocationTypes.Indoor ? c.IsIndoor : c.IsOutdoor)))
			{
				try
				{
					var chemical = chemicalConfig.Chemical;

					#region Step 3, 11, 21, 26

					var csg = GetCsg(chemicalConfig);
					// The limits scale with the concentration, so a zero one is taken as 1 to derive them.
					var csgForLimits = csg != 0 ? csg : 1;

					#endregion

					#region Step 4, 12, 22, 27

					var alfa = GetAlfa(resultsSectionType, chemicalConfig);

					#endregion

					#region Step 18

					var rfc = GetRfc(chemical);

					#endregion

					#region Step 23

					var iur = GetIur(chemical);

					#endregion

					var atc = GetAtc(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.Adult);

					// Every index below is linear in cmix, so the ratio csgForLimits / index does
					// not depend on which concentration is used. Using csgForLimits lets a zero
					// measurement still yield a finite limit.
					var cmix = csgForLimits * alfa;

					if (_IsOffsite) // Indoor concentration off-site
					{
						var adf = CalculateAdf();
						cmix *= adf;
					}

					var result = new SimulationResults.SimulationResultSectionDataItem();
					result.ChemicalId = chemicalConfig.ChemicalId;
					result.ChemicalName = chemical.DisplayName;
					result.Location = _SelectedLocation;
					result.IsOffsite = _IsOffsite;
					result.IsSubslab = chemicalConfig.IsSubslab;
					result.SoilGasConcentration = csg;
					result.IsOverThreshold = _SelectedLocation == LocationTypes.Indoor ? chemicalConfig.IsOverThresholdIndoor.Value : chemicalConfig.IsOverThresholdOutdoor.Value;
					result.SamplePoint = chemicalConfig.SampleLocation;
					result.SampleTime = chemicalConfig.SampleDatetime;

					// These stay null for a chemical that is not toxic, and that null is how the
					// limit step knows to skip the hazard-based limit.
					decimal? resultChpBaby = null, resultChpTeenager = null, resultChpAdult = null, resultChpSenior = null;
					decimal? resultChp = null;

					#region  Step 9

					if (chemical.IsToxic)
					{
						resultChpBaby =
							(
								(cmix *

								// Step 7
								GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
								GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *

								// Step 9
								GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby)

								/

								(

								// Step 10
								(GetAtnc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
								365 *
								24)

								) /

								// Denomitator of step 1
								rfc.Value
							)
						);

						resultChpTeenager =
							(
								(cmix *

								// Step 14
								GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
								GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *

								// Step 15
								GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager)

								/

								// Step 16
								(GetAtnc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
								365 *
								24)

								) /

								// Denomitator of step 1
								rfc.Value
							);

						resultChpAdult =
							(
								(cmix *

								// Step 19
								GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
								GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *

								// Step 20
								GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult)

								/

								// Step 20
								(GetAtnc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
								365 *
								24)

								) /

								// Denomitator of step 1
								rfc.Value
							);

						resultChpSenior =
							(
								(cmix *

								// Step 19
								GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *
								GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *

								// Step 20
								GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior)

								/

								// Step 20
								(GetAtnc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *
								365 *
								24)

								) /

								// Denomitator of step 1
								rfc.Value
							);

						// Taking the largest subtype HI makes the derived limit the most
						// restrictive one. For example, a maximum HI of 2 at csg 50 gives a limit
						// of 25.
						resultChp = new[]
						{
							resultChpBaby.Value,
							resultChpTeenager.Value,
							resultChpAdult.Value,
							resultChpSenior.Value
						}.Max();
					}

					#endregion

					#region  Step 29

					// Stays null for a chemical that is not carcinogenic, so the risk-based limit
					// is skipped.
					decimal? resultCR = null;

					if (chemical.IsCancerogene)
					{
						if (chemical.IsMutagene)
						{
							// Same summed, ADAF-weighted risk as the residential risk calculation,
							// evaluated at csgForLimits.
							resultCR =
								(cmix *

								((
									(
										// Step 2
										GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
										GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
										GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
										GetAdaf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby)
									) +
									(
										// Step 5
										GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
										GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
										GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
										GetAdaf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager)
									) +
									(
										// Step 8
										GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
										GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
										GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
										GetAdaf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult)
									) +
									(
										// Step 11
										GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *
										GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *
										GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *
										GetAdaf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior)
									)

								)

								/

								// Step 12
								(atc * 365 * 24))

								) * iur.Value * 1000; // Denominator of step 29
						}
						else // Non Mutagene
						{
							resultCR =
								(
									cmix *

									((
									(
										// Step 2
										GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
										GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby) *
										GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Baby)
									) +
									(
										// Step 5
										GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
										GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager) *
										GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Teenager)
									) +
									(
										// Step 8
										GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
										GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult) *
										GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Adult)
									) +
									(
										// Step 11
										GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *
										GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior) *
										GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.Senior)
									)

								)

								/

								// Step 12
								(atc * 365 * 24))

								) * iur.Value * 1000; // Denominator of step 29
						}
					}

					#endregion

					#region Step 31

					// Risk scales linearly with csg, so csg / HI is the concentration at which the
					// index would be exactly 1. For example, csg 50 and HI 2 give 25. A csg of 0
					// was taken as 1 above, so the limit is found for it too.
					var resultCHp = resultChp.HasValue ? csgForLimits * AcceptableHi / resultChp.Value : (decimal?)null;

					#endregion

					#region Step 32

					// For example, csg 50 and a risk of 5e-6 give 50·1e-6 / 5e-6 = 10.
					var resultCCRASL = resultCR.HasValue ? csgForLimits * AcceptableCancerogeneRisk / resultCR.Value : (decimal?)null;

					#endregion

					#region Step 33
					// With only one limit present that limit is used, and with both the smaller is
					// used. For example, 25 and 10 give 10. A chemical with neither limit makes
					// resultCHp.Value throw InvalidOperationException, which the catch rethrows
					// with the chemical's name.
					result.ResidentialRecreationalAcceptableC.CFinal =
						!resultCCRASL.HasValue
							? resultCHp.Value
							: !resultCHp.HasValue
								? resultCCRASL.Value
								: Math.Min(resultCHp.Value, resultCCRASL.Value);
					#endregion

					// The measured csg is compared, not csgForLimits. So a zero measurement, whose
					// limits were derived from 1, is never reported as exceeded.
					result.ResidentialRecreationalAcceptableC.AcceptableExceeded =
							Extensions.RoundValue(result.SoilGasConcentration) >
							Extensions.RoundValue(result.ResidentialRecreationalAcceptableC.CFinal);

					resultsSection.ResultsItems.Add(result);
				}
				catch (Exception ex)
				{
					throw new LogException(string.Format("Chemical: {0}", chemicalConfig.Chemical.Name), ex);
				}
			}
		}

		/// <summary>
		/// Derives a separate acceptable concentration for each industrial subtype from its own HI
		/// and risk. A measurement above any of the three limits marks the chemical as exceeded,
		/// and the exceeded subtypes are listed.
		/// </summary>
		private void CalculateIndustrialAcceptableC(ResultsSectionTypes resultsSectionType)
		{
			var resultsSection = Results.GetResultsSection(resultsSectionType);
			var chemicals = FilterChemicals(_Simulation.GetSelectedChemicals(), resultsSectionType);
			foreach (var chemicalConfig in chemicals.Where(c => (_SelectedLocation == LocationTypes.Indoor ? c.IsIndoor : c.IsOutdoor)))
			{
				try
				{
					var chemical = chemicalConfig.Chemical;

					#region Step 3, 11, 21, 26

					var csg = GetCsg(chemicalConfig);
					// The limits scale with the concentration, so a zero one is taken as 1 to derive them.
					var csgForLimits = csg != 0 ? csg : 1;

					#endregion

					#region Step 4, 12, 22, 27

					var alfa = GetAlfa(resultsSectionType, chemicalConfig);

					#endregion

					#region Step 18

					var rfc = GetRfc(chemical);

					#endregion

					#region Step 23

					var iur = GetIur(chemical);

					#endregion

					var atc = GetAtc(chemicalConfig, _EnvironmentType, EnvironmentSubTypes.MainlyIndoor);

					// As in the residential version, the zero-concentration substitute keeps the
					// ratio-based limits finite.
					var cmix = csgForLimits * alfa;

					if (_IsOffsite) // Indoor concentration off-site
					{
						var adf = CalculateAdf();
						cmix *= adf;
					}

					var result = new SimulationResults.SimulationResultSectionDataItem();
					result.ChemicalId = chemicalConfig.ChemicalId;
					result.ChemicalName = chemical.DisplayName;
					result.Location = _SelectedLocation;
					result.IsOffsite = _IsOffsite;
					result.IsSubslab = chemicalConfig.IsSubslab;
					result.SoilGasConcentration = csg;
					result.IsOverThreshold = _SelectedLocation == LocationTypes.Indoor ? chemicalConfig.IsOverThresholdIndoor.Value : chemicalConfig.IsOverThresholdOutdoor.Value;
					result.SamplePoint = chemicalConfig.SampleLocation;
					result.SampleTime = chemicalConfig.SampleDatetime;

					// Suffixes 1, 2 and 3 stand for the MainlyIndoor, IndoorOutdoor and
					// MainlyOutdoor subtypes. This numbering is kept through the limits and the
					// final Sedentary, Average and Intense values.
					decimal? result_C_h_1 = null;
					decimal? result_C_h_2 = null;
					decimal? result_C_h_3 = null;

					#region  Step 9, 11
					if (chemical.IsToxic)
					{
						// Same per-subtype HI formula as the industrial risk calculation,
						// evaluated at csgForLimits.
						result_C_h_1 =
						(
							(cmix *

							// Step 7
							GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
							GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *

							// Step 9
							GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyIndoor)

							/

							// Step 10
							(GetAtnc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
							365 *
							24)
							)
							/
							// Step 11 denominator
							rfc.Value
						);

						result_C_h_2 =
						(
							(cmix *

							// Step 12
							GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
							GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *

							// Step 13
							GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.IndoorOutdoor)

							/

							// Step 14
							(GetAtnc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
							365 *
							24)
							)
							/
							// Step 11 Denominator
							rfc.Value
						);

						result_C_h_3 =
						(
							(cmix *

							// Step 15
							GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
							GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *

							// Step 16
							GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyOutdoor)

							/

							// Step 9 Denominator
							(GetAtnc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
							365 *
							24)
							)
							/
							// Step 11 denominator
							rfc.Value
						);
					}
					#endregion

					#region Step 26, 28

					decimal? result_C_r_1 = null, result_C_r_2 = null, result_C_r_3 = null;
					if (chemical.IsCancerogene)
					{
						if (chemical.IsMutagene)
						{
							// Same per-subtype mutagenic risk as the industrial risk calculation,
							// with that subtype's own ATc and ADAF.
							result_C_r_1 =
							(
								cmix *

								// Step 16
								GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								GetAdaf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyIndoor)

								/

								// Step 17
								(GetAtc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								365 *
								24)

								*

								// Step 23
								iur.Value * 1000); // Denominator of step 25

							// ---------
							result_C_r_2 =
							(
								cmix *

								// Note: Step 16
								GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								GetAdaf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.IndoorOutdoor)

								/
								// Note: Step 17
								(GetAtc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								365 *
								24)

								*

								// Note: Step 23
								iur.Value * 1000); // Denominator of step 25

							// ---------
							result_C_r_3 =
							(
								cmix *

								// Step 15
								GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
								GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
								GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
								GetAdaf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyOutdoor)

								/

								// Step 17
								(GetAtc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
								365 *
								24)

								*

								// Step 23
								iur.Value * 1000); // Denominator of step 25
						}
						else // Non Mutagene
						{
							// Non-mutagenic risk per subtype, the same formula without ADAF.
							result_C_r_1 = (
								cmix *

								// Note: Step 16
								GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyIndoor)

								/

								// Step 17
								(GetAtc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyIndoor) *
								365 *
								24)

								*

								// Step 23
								iur.Value * 1000); // Denominator of step 25

							// -------
							result_C_r_2 =
							(
								cmix *

								// Note: Step 16
								GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.IndoorOutdoor)

								/

								// Step 17
								(GetAtc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.IndoorOutdoor) *
								365 *
								24)

								*

								// Step 23
								iur.Value * 1000); // Denominator of step 25

							// -------
							result_C_r_3 =
							(
							cmix *

							// Note: Step 16
							GetEfg(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
							GetEf(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
							GetEd(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyOutdoor)

							/

							// Step 17
							(GetAtc(chemicalConfig, this._EnvironmentType, EnvironmentSubTypes.MainlyOutdoor) *
							365 *
							24)

							*

							// Step 23
							iur.Value * 1000); // Denominator of step 25
						}
					}
					#endregion

					#region Step 34, 36, 38

					// Each hazard limit is csgForLimits·1 / HI for its subtype. For example, csg
					// 40 with HIs of 0.5, 2 and 4 gives limits of 80, 20 and 10.
					var result_C_Ind_h_1 = result_C_h_1.HasValue ? csgForLimits * AcceptableHi / result_C_h_1.Value : (decimal?)null;
					var result_C_Ind_h_2 = result_C_h_2.HasValue ? csgForLimits * AcceptableHi / result_C_h_2.Value : (decimal?)null;
					var result_C_Ind_h_3 = result_C_h_3.HasValue ? csgForLimits * AcceptableHi / result_C_h_3.Value : (decimal?)null;

					// Each risk limit is csgForLimits·1e-6 / risk. For example, csg 40 with a risk
					// of 8e-6 gives 5.
					var result_C_Ind_r_1 = result_C_r_1.HasValue ? csgForLimits * AcceptableCancerogeneRisk / result_C_r_1.Value : (decimal?)null;
					var result_C_Ind_r_2 = result_C_r_2.HasValue ? csgForLimits * AcceptableCancerogeneRisk / result_C_r_2.Value : (decimal?)null;
					var result_C_Ind_r_3 = result_C_r_3.HasValue ? csgForLimits * AcceptableCancerogeneRisk / result_C_r_3.Value : (decimal?)null;

					#endregion

					// Same selection as the residential final limit, applied per subtype. A
					// chemical that is neither toxic nor carcinogenic makes the first Value throw,
					// and the catch rethrows it.
					result.IndustrialAcceptableC.CSedentary = !(result_C_Ind_r_1.HasValue)
						? result_C_Ind_h_1.Value
						: !result_C_Ind_h_1.HasValue
							? result_C_Ind_r_1.Value
							: Math.Min(
								result_C_Ind_h_1.Value,
								result_C_Ind_r_1.Value);

					result.IndustrialAcceptableC.CAverage = !(result_C_Ind_r_2.HasValue)
						? result_C_Ind_h_2.Value
						: !result_C_Ind_h_2.HasValue
							? result_C_Ind_r_2.Value
							: Math.Min(
								result_C_Ind_h_2.Value,
								result_C_Ind_r_2.Value);

					result.IndustrialAcceptableC.CIntense = !(result_C_Ind_r_3.HasValue)
						? result_C_Ind_h_3.Value
						: !result_C_Ind_h_3.HasValue
							? result_C_Ind_r_3.Value
							: Math.Min(
								result_C_Ind_h_3.Value,
								result_C_Ind_r_3.Value);

					// Each flag compares the rounded measured concentration with the rounded
					// subtype limit, strictly greater. So equality after rounding is not an
					// exceedance.
					result.IndustrialAcceptableC.IsCSedentaryExceeded =
						Extensions.RoundValue(result.SoilGasConcentration) >
						Extensions.RoundValue(result.IndustrialAcceptableC.CSedentary);

					result.IndustrialAcceptableC.IsCAverageExceeded =
						Extensions.RoundValue(result.SoilGasConcentration) >
						Extensions.RoundValue(result.IndustrialAcceptableC.CAverage);

					result.IndustrialAcceptableC.IsCIntenseExceeded =
						Extensions.RoundValue(result.SoilGasConcentration) >
						Extensions.RoundValue(result.IndustrialAcceptableC.CIntense);

					// The non-short-circuit OR has no effect on the result here, because all three
					// flags are already plain booleans computed above.
					result.IndustrialAcceptableC.IsAcceptableExceeded = (result.IndustrialAcceptableC.IsCSedentaryExceeded |
						result.IndustrialAcceptableC.IsCAverageExceeded |
						result.IndustrialAcceptableC.IsCIntenseExceeded);

					// Lists the exceeded subtypes in long and short text, in the same form as the
					// industrial risk criticals.
					var cCriticals = new Dictionary<string, string>();
					if (result.IndustrialAcceptableC.IsCSedentaryExceeded)
						cCriticals.Add(EnumString.GetEnumText(EnvironmentSubTypes.MainlyIndoor), EnumString.GetEnumText(EnvironmentSubTypes.MainlyIndoor, true));
					if (result.IndustrialAcceptableC.IsCAverageExceeded)
						cCriticals.Add(EnumString.GetEnumText(EnvironmentSubTypes.IndoorOutdoor), EnumString.GetEnumText(EnvironmentSubTypes.IndoorOutdoor, true));
					if (result.IndustrialAcceptableC.IsCIntenseExceeded)
						cCriticals.Add(EnumString.GetEnumText(EnvironmentSubTypes.MainlyOutdoor), EnumString.GetEnumText(EnvironmentSubTypes.MainlyOutdoor, true));
					result.IndustrialAcceptableC.CCriticals = string.Join(", ", cCriticals.Keys.ToArray());
					result.IndustrialAcceptableC.CCriticalsShort = string.Join(", ", cCriticals.Values.ToArray());

					resultsSection.ResultsItems.Add(result);
				}
				catch (Exception ex)
				{
					throw new LogException(string.Format("Chemical: {0}", chemicalConfig.Chemical.Name), ex);
				}
			}
		}

		#endregion

		#region Common

		private decimal GetCsg(ChemicalConfiguration chemicalConfig)
		{
			// Returns the measured soil-gas value unchanged. It is also what the limit calculators
			// compare their limits against.
			return chemicalConfig.SoilGasConcentration;
		}

		/// <summary>
		/// First throws InvalidOperationException when no alpha matches, and the chemical's error
		/// is rethrown. When several match, the earliest in the list wins.
		/// </summary>
		private decimal GetAlfa(ResultsSectionTypes sectionType, ChemicalConfiguration chemicalConfig)
		{
			switch (sectionType)
			{
				case ResultsSectionTypes.BiodegradationSubslab:
					// The biodegradation sections search GetAlphaAll instead of GetAlpha, and
					// match on the chemical's depth plus the sub-slab flag of their section.
					return _Simulation.GetAlphaAll().First(a => a.IsBiodegradation && a.IsSubslab && a.DepthType.HasValue && a.DepthType.Value == chemicalConfig.Depth).Value;
				case ResultsSectionTypes.BiodegradationSoil:
					return _Simulation.GetAlphaAll().First(a => a.IsBiodegradation && !a.IsSubslab && a.DepthType.HasValue && a.DepthType.Value == chemicalConfig.Depth).Value;

				case ResultsSectionTypes.Subslab:
					// The subslab and lithology sections match on soil lithology and differ only
					// in the sub-slab flag. The depth section matches on depth instead.
					return _Simulation.GetAlpha().First(a => !a.IsBiodegradation && a.SoilLithologyType.HasValue && a.SoilLithologyType.Value == chemicalConfig.SoilLithology && a.IsSubslab).Value;
				case ResultsSectionTypes.DepthRelated:
					// The depth section matches on depth alone and does not test the sub-slab
					// flag, unlike the two lithology-based cases.
					return _Simulation.GetAlpha().First(a => !a.IsBiodegradation && a.DepthType.HasValue && a.DepthType.Value == chemicalConfig.Depth).Value;
				case ResultsSectionTypes.LithologyRelated:
					return _Simulation.GetAlpha().First(a => !a.IsBiodegradation && a.SoilLithologyType.HasValue && a.SoilLithologyType.Value == chemicalConfig.SoilLithology && !a.IsSubslab).Value;

				default:
					// Returning 0 would make cmix and every index zero. Run passes only the five
					// sections handled above.
					return 0;
			}
		}

		/// <summary>
		/// Location comes from the field, not from a parameter. An indoor run reads the indoor
		/// daily exposure frequency and an outdoor run reads the outdoor one.
		/// </summary>
		private decimal GetEfg(ChemicalConfiguration chemical, EnvironmentTypes environmentType, EnvironmentSubTypes environmentSubType)
		{
			switch (this._SelectedLocation)
			{
				case LocationTypes.Indoor:
					return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.FrequenzaGiornalieraEsposizioneIndoor && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
				case LocationTypes.Outdoor:
					return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.FrequenzaGiornalieraEsposizioneOutdoor && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
			}

			// Any location other than Indoor or Outdoor gives 0, which zeroes every HI and risk
			// that uses this factor.
			return 0;
		}

		/// <summary>
		/// Like the other exposure lookups below, it matches on parameter type, environment and
		/// subtype, and First throws when the simulation has no such parameter for the chemical.
		/// </summary>
		private decimal GetEf(ChemicalConfiguration chemical, EnvironmentTypes environmentType, EnvironmentSubTypes environmentSubType)
		{
			return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.FrequenzaEsposizione && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
		}

		private decimal GetEd(ChemicalConfiguration chemical, EnvironmentTypes environmentType, EnvironmentSubTypes environmentSubType)
		{
			return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.DurataEsposizione && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
		}

		private decimal GetAdaf(ChemicalConfiguration chemical, EnvironmentTypes environmentType, EnvironmentSubTypes environmentSubType)
		{
			// Read only for mutagenic chemicals, so a missing ADAF affects only them.
			return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.AdafSostanzeCancerogeneMutagene && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
		}

		private decimal GetAtc(ChemicalConfiguration chemical, EnvironmentTypes environmentType, EnvironmentSubTypes environmentSubType)
		{
			// The residential calculators always pass the Adult subtype here, while the industrial
			// risk and limit formulas pass each subtype.
			return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.TempoMediazioneCancerogene && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
		}

		private decimal GetAtnc(ChemicalConfiguration chemical, EnvironmentTypes environmentType, EnvironmentSubTypes environmentSubType)
		{
			// Used only in the HI formulas, always multiplied by 365·24 before dividing.
			return _Simulation.GetExposureParameters(chemical.Chemical).First(p => p.ExposureParameterType == ExposureParameterTypes.TempoMediazioneNonCancerogene && p.Environment == environmentType && p.EnvironmentSubtype == environmentSubType).Value;
		}

		private decimal? GetIur(Chemical chemical)
		{
			// May be null. Callers take Value only for carcinogenic chemicals.
			return chemical.Iur;
		}

		private decimal? GetRfc(Chemical chemical)
		{
			// May be null. Callers take Value only for toxic chemicals, where it is the final
			// divisor of every HI.
			return chemical.Rfc;
		}

		#endregion
	}
}
