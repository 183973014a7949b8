/*
 * Holds the simulation's input and results pages in one control. LoadPage reads the reference
 * workbooks into a new Simulation and keeps it in _Simulation. Every page edits that one object,
 * and RefreshPages copies it back into the drop-down lists and grids while _IsRefreshing stops the
 * change handlers from writing back. Workbook imports and exports run on the UI thread through
 * Run. The calculation and the result exports go through StartWork, which keeps the job in _Work
 * and _WorkDone for the single BackgroundWorker; both callers return while it is busy. The items
 * of the last run stay in _Results, and the grid and the exports filter them by sample point and
 * date.
 */
using EvlaFen.Common;
using EvlaFen.Common.BL.BO;
using EvlaFen.Common.BL.BO.Units;
using EvlaFen.Common.Export;
using EvlaFen.Fori.BL;
using EvlaFen.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using static EvlaFen.Common.BL.BO.SimulationResults;

namespace EvlaFen.Fori
{
    /// <summary>
    /// The simulation's pages. Input: location, environments, unit, the sampled chemicals (entered
    /// through the chemicals workbook), the site characteristics and the exposure parameters.
    /// Results: the calculation for one location, its grid with the sample filters, and the
    /// exports to Excel and PDF. Calculations and exports run in a background worker.
    /// </summary>
    public class CtrSimulationNavigator : CtrNavigator
    {
        /// <summary>
        /// The current simulation. Only LoadPage replaces it, and only after every workbook has
        /// loaded; every other method edits this instance, and LoadProject fills it in place.
        /// </summary>
        private Simulation _Simulation = new Simulation();
        /// <summary>
        /// The parameters shown in gridExposureParameters, row for row. An edit uses the grid's row
        /// index as an index into this array, so the array must be refilled whenever the grid is.
        /// </summary>
        private ExposureParameter[] _ExposureParameters = new ExposureParameter[0];
        /// <summary>
        /// Items of the last calculation, used by the results grid and the sample filters. New
        /// simulations and project loads empty it, and an empty array leaves the results grid with
        /// no columns.
        /// </summary>
        private SimulationResultSectionDataItem[] _Results = new SimulationResultSectionDataItem[0];
        /// <summary>
        /// The environment used by the last calculation. It is written in the worker together with
        /// _Results, and RefreshResultsGrid asks the results format for its columns with it.
        /// </summary>
        private EnvironmentTypes _ResultsEnvironment;
        /// <summary>
        /// File name, without extension, of the last project loaded or saved. It is null for a new
        /// simulation, and then the exports are titled with the form's title.
        /// </summary>
        private string _ProjectName;
        /// <summary>
        /// True while the controls are filled from the simulation. Filling them raises
        /// SelectedIndexChanged and CellValueChanged, and those handlers would otherwise write
        /// half-filled values back.
        /// </summary>
        private bool _IsRefreshing;

        #region OPERATIONS

        /// <summary>
        /// SetTexts ends with RefreshPages, so the controls are filled once from the default
        /// Simulation before LoadPage runs.
        /// </summary>
        public CtrSimulationNavigator()
        {
            //Form Designer
            InitializeComponent();

            // The pages stay disabled until the reference data are loaded
            tabPages.Enabled = false;

            // Text translations
            SetTexts();
        }

        /// <summary>
        /// Loads the seven reference workbooks named in the registry into the master data, then
        /// shows a new simulation. The workbooks hold numbers with "." decimals, so they are read
        /// in en-US whatever the UI culture. A workbook that cannot be read is reported and the
        /// pages stay disabled.
        /// </summary>
        public void LoadPage()
        {
            // Nothing from partly read workbooks is kept: the new Simulation reaches _Simulation
            // only after every loader has returned, so a failure leaves the previous one in place.
            try
            {
                // The handler is disposed at the end of the block, before NewSimulation runs and
                // before any message is shown.
                using (new CultureHandler("en-US"))
                {
                    // MasterDefaultUnit is a static of Simulation. It is set before the new
                    // instance loads any data.
                    Simulation.MasterDefaultUnit = Units.GetDefaultUnit();
                    var simulation = new Simulation();
                    simulation.LoadTranslations(ExcelReader.LoadTranslations(Workbook(WindowsRegistry.RegKey_InputExcel_Translations)));
                    Chemical[] chemicals = ExcelReader.LoadChemicalsDb(Workbook(WindowsRegistry.RegKey_InputExcel_IssInail));
                    // The extra workbook is read into the same array that the main chemicals
                    // workbook filled, and only then is the array given to the simulation.
                    ExcelReader.LoadChemicalsExtraDb(Workbook(WindowsRegistry.RegKey_InputExcel_ExtraData), chemicals);
                    simulation.LoadChemicals(chemicals);
                    simulation.LoadExposureParameters(ExcelReader.LoadExposureParametersDb(Workbook(WindowsRegistry.RegKey_InputExcel_Exposures)));
                    simulation.LoadSiteCharacteristics(ExcelReader.LoadSiteCharacteristicsValuesDb(Workbook(WindowsRegistry.RegKey_InputExcel_SiteChars)));
                    simulation.LoadAlpha(ExcelReader.LoadAlphaDb(Workbook(WindowsRegistry.RegKey_InputExcel_Alphas)));
                    simulation.LoadThresholdValues(ExcelReader.LoadThresholdValuesDb(Workbook(WindowsRegistry.RegKey_InputExcel_Thresholds)));
                    // Called after every loader, so the defaults it keeps include all the
                    // reference data.
                    simulation.SaveDefaultData();
                    _Simulation = simulation;
                }
            }
            catch (Exception ex)
            {
                // The whole exception goes to the log. The user sees its own text only for a
                // UserMessageException, and a generic load error otherwise.
                Logging.LogError(new LogException(ex).GetLogMessage());
                ShowMessage(ex is UserMessageException ? ex.Message : Texts.Get("Fori.Navigator.LoadDataError"), MessageBoxIcon.Error);
                tabPages.Enabled = false;
                return;
            }

            // Reached only when every workbook was read. NewSimulation then redraws every page
            // from the new data.
            tabPages.Enabled = true;
            NewSimulation();
        }

        /// <summary>
        /// A missing or unreadable workbook makes its loader throw.
        /// </summary>
        private static string Workbook(string registryValue)
        {
            // Returns the stored path unchecked; a wrong path surfaces as an exception from the
            // loader, which LoadPage catches.
            return WindowsRegistry.Current.GetValue<string>(registryValue);
        }

        /// <summary>
        /// Starts again from the reference data, with no chemical and no results.
        /// </summary>
        public void NewSimulation()
        {
            // The results and the project name are cleared with the simulation, so no results
            // computed from the previous inputs stay on screen or in the filters.
            _Simulation.ResetSimulation();
            _ProjectName = null;
            _Results = new SimulationResultSectionDataItem[0];
            RefreshPages();
        }

        /// <summary>
        /// Loads a project file. A file that is not a project is reported and gives false.
        /// </summary>
        public bool LoadProject(string fileName)
        {
            try
            {
                // The old results are dropped first, so they are gone whether the file loads or
                // not.
                _Results = new SimulationResultSectionDataItem[0];
                // A non-null message means the project loaded but has something to warn about. It
                // is shown only after the pages are redrawn with the loaded data.
                LoadSave.LoadProject(fileName, _Simulation, out string message);
                // Set only after the load has returned without an exception.
                _ProjectName = Path.GetFileNameWithoutExtension(fileName);
                RefreshPages();
                if (message != null)
                    ShowMessage(message, MessageBoxIcon.Warning);
                return true;
            }
            catch (Exception ex)
            {
                Logging.LogError(new LogException(ex).GetLogMessage());
                // The simulation was handed to the loader, which may have filled part of it. It is
                // therefore reset and redrawn before the error is shown.
                _Simulation.ResetSimulation();
                RefreshPages();
                ShowMessage(ex is UserMessageException ? ex.Message : Texts.Get("Fori.LoadSave.InvalidSaveFile"), MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Saves the current inputs as a project file.
        /// </summary>
        public bool SaveProject(string fileName)
        {
            try
            {
                LoadSave.SaveProject(fileName, _Simulation);
                // The name changes only when the save succeeds; the result exports are titled with
                // it.
                _ProjectName = Path.GetFileNameWithoutExtension(fileName);
                return true;
            }
            catch (Exception ex)
            {
                Logging.LogError(new LogException(ex).GetLogMessage());
                // Every failure shows this same text here, including a UserMessageException.
                ShowMessage(Texts.Get("Fori.Navigator.SaveProjectError"), MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// True while a calculation or an export runs.
        /// </summary>
        public bool IsSimulationRunning()
        {
            // btnRun_Click and ExportResults check this same flag before they start any work.
            return worker.IsBusy;
        }

        /// <summary>
        /// Ends with RefreshPages because the drop-down labels, the flux column header and the
        /// yes/no cells are built from the texts whenever the controls are filled.
        /// </summary>
        public override void SetTexts()
        {
            tabInput.Text = Texts.Get("Fori.Navigator.Input");
            tabResults.Text = Texts.Get("Fori.Navigator.Results");
            lblLocation.Text = Texts.Get("Fori.Navigator.Location");
            lblEnvironmentIndoor.Text = Texts.Get("Fori.Navigator.EnvironmentIndoor");
            lblEnvironmentOutdoor.Text = Texts.Get("Fori.Navigator.EnvironmentOutdoor");
            lblEnvironmentOffsite.Text = Texts.Get("Fori.Navigator.EnvironmentOffsite");
            lblUnit.Text = Texts.Get("Fori.Navigator.Unit");
            lblChemicals.Text = Texts.Get("Fori.Navigator.Chemicals");
            btnExportChemicals.Text = Texts.Get("Fori.Navigator.ExportChemicals");
            btnImportChemicals.Text = Texts.Get("Fori.Navigator.ImportChemicals");
            lblSiteCharacteristics.Text = Texts.Get("Fori.Navigator.SiteCharacteristics");
            btnExportSiteCharacteristics.Text = Texts.Get("Fori.Navigator.ExportSiteCharacteristics");
            btnImportSiteCharacteristics.Text = Texts.Get("Fori.Navigator.ImportSiteCharacteristics");
            lblExposureParameters.Text = Texts.Get("Fori.Navigator.ExposureParameters");
            btnSaveExposureParameters.Text = Texts.Get("Fori.Navigator.SaveExposureParameters");
            lblResultsLocation.Text = Texts.Get("Fori.Navigator.ResultsLocation");
            btnRun.Text = Texts.Get("Fori.Navigator.Run");
            lblSamplePoint.Text = Texts.Get("Fori.Navigator.SamplePoint");
            lblSampleDate.Text = Texts.Get("Fori.Navigator.SampleDate");
            btnExportExcel.Text = Texts.Get("Fori.Navigator.ExportExcel");
            btnExportPdf.Text = Texts.Get("Fori.Navigator.ExportPdf");
            // Keys follow the column order of the grids built in InitializeComponent. The null
            // leaves the flux column, whose header carries the unit, to RefreshPages.
            SetHeaders(gridChemicals, "Fori.ExportChemicals.ColumnChemical", null, "Fori.ExportChemicals.ColumnIndoor", "Fori.ExportChemicals.ColumnOutdoor", "Fori.ExportChemicals.ColumnSamplePoint", "Fori.ExportChemicals.ColumnSampleDate");
            SetHeaders(gridSiteCharacteristics, "ExportExcel.SiteCharacteristics.ColumnSiteCharacteristic", "Fori.Navigator.Location", "Fori.Navigator.ColumnEnvironment", "ExportExcel.SiteCharacteristics.ColumnValue", "ExportExcel.SiteCharacteristics.ColumnUnit");
            SetHeaders(gridExposureParameters, "Fori.Navigator.ColumnParameter", "Fori.ExportChemicals.ColumnChemical", "Fori.Navigator.ColumnEnvironment", "Fori.Navigator.ColumnSubtype", "ExportExcel.SiteCharacteristics.ColumnValue", "ExportExcel.SiteCharacteristics.ColumnUnit");
            RefreshPages();
        }

        /// <summary>
        /// Column headers from Texts; a null key leaves the header to RefreshPages.
        /// </summary>
        private static void SetHeaders(DataGridView grid, params string[] keys)
        {
            // Key i sets the header of column i, so the keys must be in column order and there
            // must be no more keys than columns.
            for (int i = 0; i < keys.Length; i++)
                if (keys[i] != null)
                    grid.Columns[i].HeaderText = Texts.Get(keys[i]);
        }

        #region OPERATIONS: Input

        /// <summary>
        /// Shows the simulation in every control. The selection events are ignored meanwhile.
        /// </summary>
        private void RefreshPages()
        {
            // Stays set for the whole refresh. Setting SelectedItem and refilling the grids raise
            // events that would otherwise write back to the simulation.
            _IsRefreshing = true;

            // Each list is rebuilt and its stored value selected. A null value in the simulation
            // leaves nothing selected.
            SetItems(cmbLocation, new object[] { LocationTypes.Indoor, LocationTypes.Outdoor, LocationTypes.IndoorOutdoor }, _Simulation.Location);
            object[] environments = { EnvironmentTypes.Residential, EnvironmentTypes.Recreational, EnvironmentTypes.IndustrialCommercial };
            SetItems(cmbEnvironmentIndoor, environments, _Simulation.EnvironmentIndoor);
            SetItems(cmbEnvironmentOutdoor, environments, _Simulation.EnvironmentOutdoor);
            SetItems(cmbEnvironmentOffsite, environments, _Simulation.EnvironmentOutdoorOffsite);
            Unit[] units = Unit.GetUnits(MeasurementTypes.Flux);
            // The unit is matched by Description rather than by reference. When the simulation has
            // no unit or none matches, nothing is selected.
            SetItems(cmbUnit, units, units.FirstOrDefault(u => u.Description == _Simulation.CurrentUnit?.Description));
            // The results location is not part of the simulation. The argument is read before
            // SetItems clears the list, so the current choice survives a refresh; Indoor is used
            // until something is chosen.
            SetItems(cmbResultsLocation, new object[] { ResultsLocation.Indoor, ResultsLocation.Outdoor, ResultsLocation.OutdoorOffsite }, cmbResultsLocation.SelectedItem is ResultsLocation ? cmbResultsLocation.SelectedItem : ResultsLocation.Indoor);

            gridChemicals.Rows.Clear();
            // The header text is a format with the default unit's description in place of {0}; a
            // null unit leaves that part blank.
            gridChemicals.Columns[1].HeaderText = string.Format(Texts.Get("Fori.ExportChemicals.ColumnFlux"), _Simulation.DefaultUnit?.Description);
            foreach (ChemicalConfiguration chemical in _Simulation.GetSelectedChemicals())
            {
                // Flux is shown with three significant digits in the current culture: 0.000123456
                // shows as 1.23E-4.
                gridChemicals.Rows.Add(chemical.DisplayName, chemical.SoilGasConcentration.ToString("0.00E+0"), chemical.IsIndoor ? Texts.Yes : Texts.No, chemical.IsOutdoor ? Texts.Yes : Texts.No, chemical.SampleLocation, chemical.SampleDatetime);
            }

            gridSiteCharacteristics.Rows.Clear();
            foreach (SiteCharacteristics item in _Simulation.GetSiteCharacteristics())
            {
                // Indoor rows are told apart by environment and outdoor rows by on site or off
                // site. A null IsOffsite counts as on site.
                string where = item.Location == LocationTypes.Indoor ? EnumString.GetEnumText(item.Environment.Value)
                    : item.IsOffsite == true ? Texts.Get("PdfTitles.Offsite").Trim() : Texts.Get("PdfTitles.Onsite").Trim();
                // ValueText, when set, is shown instead of the number.
                gridSiteCharacteristics.Rows.Add(EnumString.GetEnumText(item.SiteCharacteristicType), EnumString.GetEnumText(item.Location), where, item.ValueText ?? item.Value.ToString(), item.DisplayUnit);
            }

            // Refilled just before the grid, so row i of the grid is item i of this array.
            _ExposureParameters = _Simulation.GetExposureParameters(all: true);
            gridExposureParameters.Rows.Clear();
            foreach (ExposureParameter item in _ExposureParameters)
            {
                // Value is column 4, the only one made editable;
                // gridExposureParameters_CellValueChanged relies on this column order.
                gridExposureParameters.Rows.Add(item.DisplayName, item.Chemical?.DisplayName, EnumString.GetEnumText(item.Environment), EnumString.GetEnumText(item.EnvironmentSubtype), item.Value, item.DisplayUnit);
            }

            // The filters are reset to blank before the grid is drawn, so a refresh shows every
            // result.
            RefreshSampleFilters();
            RefreshResultsGrid();

            _IsRefreshing = false;
        }

        /// <summary>
        /// The items of a drop-down list with their labels, and the selected one.
        /// </summary>
        private static void SetItems(ComboBox comboBox, object[] values, object selected)
        {
            // Clearing drops the old selection. A selected value that is not among the new values
            // leaves nothing selected.
            comboBox.Items.Clear();
            comboBox.Items.AddRange(values);
            comboBox.SelectedItem = selected;
        }

        /// <summary>
        /// Sets only the text shown for an item, so SelectedItem stays the enum value or Unit that
        /// the handlers read. A ResultsLocation shows the text under its key, e.g.
        /// Fori.Navigator.ResultsLocation.OutdoorOffsite. Anything else, such as the plain strings
        /// of the sample filters, is shown as it is.
        /// </summary>
        private void comboBox_Format(object sender, ListControlConvertEventArgs e)
        {
            if (e.ListItem is LocationTypes)
                e.Value = EnumString.GetEnumText((LocationTypes)e.ListItem);
            else if (e.ListItem is EnvironmentTypes)
                e.Value = EnumString.GetEnumText((EnvironmentTypes)e.ListItem);
            else if (e.ListItem is Unit)
                e.Value = ((Unit)e.ListItem).Description;
            else if (e.ListItem is ResultsLocation)
                e.Value = Texts.Get("Fori.Navigator.ResultsLocation." + e.ListItem);
        }

        /// <summary>
        /// All five input lists share this handler, and it copies all of them at once. A list with
        /// no selection gives null for its value.
        /// </summary>
        private void input_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_IsRefreshing)
                return;
            _Simulation.Location = cmbLocation.SelectedItem as LocationTypes?;
            _Simulation.EnvironmentIndoor = cmbEnvironmentIndoor.SelectedItem as EnvironmentTypes?;
            _Simulation.EnvironmentOutdoor = cmbEnvironmentOutdoor.SelectedItem as EnvironmentTypes?;
            _Simulation.EnvironmentOutdoorOffsite = cmbEnvironmentOffsite.SelectedItem as EnvironmentTypes?;
            // The unit is written only when one is selected, so an empty selection keeps the
            // previous unit.
            if (cmbUnit.SelectedItem != null)
                _Simulation.CurrentUnit = (Unit)cmbUnit.SelectedItem;
            _Simulation.IsDirtyInput = true;
        }

        private void btnExportChemicals_Click(object sender, EventArgs e)
        {
            // AskFileName gives null on cancel, and then nothing is exported.
            string fileName = AskFileName(saveFileDialog, "Excel|*.xlsx");
            if (fileName != null)
                ExportChemicals(fileName);
        }

        private void btnImportChemicals_Click(object sender, EventArgs e)
        {
            string fileName = AskFileName(openFileDialog, "Excel|*.xlsx;*.xls");
            if (fileName != null)
                ImportChemicals(fileName);
        }

        /// <summary>
        /// Writes the chemicals workbook: the selected chemicals, with the lists of chemicals and
        /// of yes/no the user chooses from.
        /// </summary>
        internal void ExportChemicals(string fileName)
        {
            // Runs on the UI thread through Run, so the window waits for the workbook to be
            // written, and any failure goes to ShowError.
            Run(() => ExportImport.ExportChemicalsToExcel(fileName, _Simulation.GetSelectedChemicals(), _Simulation), Texts.Get("Fori.Navigator.Exported"));
        }

        /// <summary>
        /// Reads the chemicals workbook into the selected chemicals; a wrong row is reported and
        /// changes nothing.
        /// </summary>
        internal void ImportChemicals(string fileName)
        {
            // Both steps run inside Run. If the workbook cannot be read, LoadSelectedChemicals is
            // never called and the selection stays as it was.
            Run(() =>
            {
                List<ChemicalConfiguration> chemicals = ExportImport.ImportChemicalsFromExcel(fileName, _Simulation);
                _Simulation.LoadSelectedChemicals(chemicals);
                _Simulation.IsDirtyInput = true;
            }, null);
            // Runs whether or not the import succeeded, so the grid always matches the simulation.
            RefreshPages();
        }

        private void btnExportSiteCharacteristics_Click(object sender, EventArgs e)
        {
            string fileName = AskFileName(saveFileDialog, "Excel|*.xlsx");
            if (fileName != null)
                ExportSiteCharacteristics(fileName);
        }

        private void btnImportSiteCharacteristics_Click(object sender, EventArgs e)
        {
            string fileName = AskFileName(openFileDialog, "Excel|*.xlsx;*.xls");
            if (fileName != null)
                ImportSiteCharacteristics(fileName);
        }

        internal void ExportSiteCharacteristics(string fileName)
        {
            Run(() => ExcelReader.ExportSiteCharacteristicsToExcel(fileName, _Simulation.GetSiteCharacteristics().ToList()), Texts.Get("Fori.Navigator.Exported"));
        }

        internal void ImportSiteCharacteristics(string fileName)
        {
            // The imported rows go to the simulation through LoadSiteCharacteristics, the same
            // method LoadPage uses for the reference values.
            Run(() => _Simulation.LoadSiteCharacteristics(ExcelReader.ImportSiteCharacteristicsFromExcel(fileName).ToArray()), null);
            RefreshPages();
        }

        /// <summary>
        /// An edited value replaces the parameter's value in the simulation.
        /// </summary>
        private void gridExposureParameters_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only the value column is handled. The refill of the grid raises this event too, and
            // row index -1 is the header.
            if (_IsRefreshing || e.RowIndex < 0 || e.ColumnIndex != 4)
                return;
            // The cell is read in the current culture, so 1,5 typed under it-IT gives 1.5.
            // Convert.ToString turns a null cell into an empty text, which gives no value.
            decimal? value = Convert.ToString(gridExposureParameters.Rows[e.RowIndex].Cells[4].Value).ParseDecimal();
            if (!value.HasValue)
            {
                // A text that is not a number is replaced by the parameter's current value. That
                // raises this event again, and the second pass parses the number and stores the
                // same value.
                gridExposureParameters.Rows[e.RowIndex].Cells[4].Value = _ExposureParameters[e.RowIndex].Value;
                return;
            }
            _ExposureParameters[e.RowIndex].Value = value.Value;
            // The whole array is loaded into the simulation again after one value changes. The
            // flag records that the exposure workbook no longer holds the values shown.
            _Simulation.LoadExposureParameters(_ExposureParameters);
            _Simulation.IsDirtyExposureExcel = true;
        }

        /// <summary>
        /// Writes the current exposure parameters into the exposure workbook, so that they are
        /// the defaults of every new simulation and of the next start.
        /// </summary>
        private void btnSaveExposureParameters_Click(object sender, EventArgs e)
        {
            // Commits a cell still being edited, so its value reaches the simulation through
            // CellValueChanged before the save.
            gridExposureParameters.EndEdit();
            Run(() =>
            {
                // Writes to the workbook named in the registry, the same path LoadPage reads the
                // default parameters from.
                ExcelReader.SaveCurrentExposureParameters(_Simulation, WindowsRegistry.Current.GetValue<string>(WindowsRegistry.RegKey_InputExcel_Exposures));
                // Inside Run, so if the workbook write throws, neither the defaults nor the dirty
                // flag change.
                _Simulation.SaveDefaultData();
                _Simulation.IsDirtyExposureExcel = false;
            }, Texts.Get("Fori.Navigator.ExposureParametersSaved"));
        }

        #endregion

        #region OPERATIONS: Results

        /// <summary>
        /// The location the results are calculated for.
        /// </summary>
        private enum ResultsLocation
        {
            /// <summary>
            /// The member names are also part of text keys, Fori.Navigator.ResultsLocation followed
            /// by the name. OutdoorOffsite is calculated as Outdoor with the offsite flag and uses
            /// the offsite environment.
            /// </summary>
            Indoor,
            Outdoor,
            OutdoorOffsite,
        }

        /// <summary>
        /// Calculates the risk for the chosen location in the background worker.
        /// </summary>
        private void btnRun_Click(object sender, EventArgs e)
        {
            // Does nothing before a location is chosen or while the worker is busy.
            if (!(cmbResultsLocation.SelectedItem is ResultsLocation) || worker.IsBusy)
                return;
            var location = (ResultsLocation)cmbResultsLocation.SelectedItem;
            bool isOffsite = location == ResultsLocation.OutdoorOffsite;
            // Each location takes its own environment: Indoor the indoor one, OutdoorOffsite the
            // offsite one, Outdoor the outdoor one. The results grid later chooses its columns by
            // it.
            EnvironmentTypes? environment = location == ResultsLocation.Indoor ? _Simulation.EnvironmentIndoor : isOffsite ? _Simulation.EnvironmentOutdoorOffsite : _Simulation.EnvironmentOutdoor;
            if (!environment.HasValue)
            {
                ShowMessage(Texts.Get("Fori.Navigator.ChooseEnvironment"), MessageBoxIcon.Warning);
                return;
            }
            // The calculator is built on the UI thread from the current simulation; the worker
            // only runs it.
            var calculator = new SimulationCalculator(_Simulation, location == ResultsLocation.Indoor ? LocationTypes.Indoor : LocationTypes.Outdoor, ResultsTypes.Risk, isOffsite);
            StartWork(() =>
            {
                // Only the items of the Generic section are kept.
                _Results = calculator.Run().GetResultsSection(ResultsSectionTypes.Generic).ResultsItems.ToArray();
                // Assigned after the results in the same job. A run that throws leaves both fields
                // as they were.
                _ResultsEnvironment = environment.Value;
            }, () =>
            {
                // Runs on the UI thread only after a successful run. The filters go back to blank
                // and the grid is redrawn from the new results.
                RefreshSampleFilters();
                RefreshResultsGrid();
            });
        }

        private void RefreshSampleFilters()
        {
            // Saves and restores the flag rather than clearing it, because RefreshPages calls this
            // method in the middle of its own refresh.
            bool isRefreshing = _IsRefreshing;
            _IsRefreshing = true;
            // The first item is the blank choice, meaning no filter. The others are the distinct
            // values taken from the results, with a null point shown as a blank text.
            SetItems(cmbSamplePoint, new[] { "" }.Concat(_Results.Select(r => r.SamplePoint ?? "").Distinct()).ToArray(), "");
            SetItems(cmbSampleDate, new[] { "" }.Concat(_Results.Select(r => r.SampleTime ?? "").Distinct()).ToArray(), "");
            _IsRefreshing = isRefreshing;
        }

        private void filter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_IsRefreshing)
                RefreshResultsGrid();
        }

        private FilterData GetFilter()
        {
            // An empty choice comes back as an empty text, which the grid and the exports read as
            // no filter.
            return new FilterData { SamplePlace = cmbSamplePoint.SelectedItem as string, SampleDate = cmbSampleDate.SelectedItem as string };
        }

        /// <summary>
        /// The results that pass the filter, in the columns of the results format: header, width,
        /// display format and factor; a cell in error is red, a highlighted row green.
        /// </summary>
        private void RefreshResultsGrid()
        {
            // Mono paints from the first column shown, which clearing the columns leaves where it
            // was scrolled to; moving to the first cell scrolls it back.
            if (gridResults.Rows.Count > 0)
                gridResults.CurrentCell = gridResults[0, 0];
            gridResults.Rows.Clear();
            gridResults.Columns.Clear();
            // With no results the grid is left with no rows and no columns.
            if (_Results.Length == 0)
                return;

            // The columns follow the environment of the last run, not the one chosen now.
            ColumnFormat[] columns = new ResultsFormat(_Simulation).GetFormat(_ResultsEnvironment, ResultsTypes.Risk).Columns;
            foreach (ColumnFormat column in columns)
            {
                // Sorting is off, so the rows keep the order of _Results.
                var gridColumn = new DataGridViewTextBoxColumn { HeaderText = column.HeaderText, Width = column.Width, SortMode = DataGridViewColumnSortMode.NotSortable };
                gridColumn.DefaultCellStyle.Format = column.DisplayFormat;
                gridResults.Columns.Add(gridColumn);
            }

            FilterData filter = GetFilter();
            var exportResult = new ExportResult();
            // A blank filter lets every result through; otherwise the match is exact. With point
            // P1 and a blank date, every result at P1 is shown, whatever its time.
            foreach (SimulationResultSectionDataItem item in _Results.Where(r =>
                (string.IsNullOrWhiteSpace(filter.SamplePlace) || r.SamplePoint == filter.SamplePlace) &&
                (string.IsNullOrWhiteSpace(filter.SampleDate) || r.SampleTime == filter.SampleDate)))
            {
                // Reset to null for each row and passed by reference to each column's GetValue and
                // then to each GetIsError, so whatever one column stores in it is seen by the
                // columns after it.
                Type type = null;
                DataGridViewRow row = gridResults.Rows[gridResults.Rows.Add(columns.Select(c => c.GetValue(item, ref type)).ToArray())];
                if (exportResult.GetIsHighlight(item))
                    row.DefaultCellStyle.BackColor = Color.LightGreen;
                for (int i = 0; i < columns.Length; i++)
                {
                    // Error marking is per cell, so one row can have some red cells on a green
                    // background.
                    if (columns[i].GetIsError(item, ref type))
                    {
                        row.Cells[i].Style.ForeColor = Color.Red;
                        row.Cells[i].Style.Font = new Font(gridResults.Font, FontStyle.Bold);
                    }
                }
            }
        }

        private void btnExportExcel_Click(object sender, EventArgs e)
        {
            string fileName = AskFileName(saveFileDialog, "Excel|*.xlsx");
            if (fileName != null)
                ExportResults(fileName, false);
        }

        private void btnExportPdf_Click(object sender, EventArgs e)
        {
            string fileName = AskFileName(saveFileDialog, "PDF|*.pdf");
            if (fileName != null)
                ExportResults(fileName, true);
        }

        /// <summary>
        /// Writes every result of the simulation that passes the filter, in the background worker,
        /// titled with the project.
        /// </summary>
        internal void ExportResults(string fileName, bool isPdf)
        {
            // Returns at once, with no message, while the worker is busy.
            if (worker.IsBusy)
                return;
            // The filter, the title and the date are read on the UI thread before the work starts,
            // so the worker touches no control.
            FilterData filter = GetFilter();
            string title = _ProjectName ?? Texts.Get("Fori.Forms.Form1.Title");
            // Short date pattern of the current culture.
            string subtitle = DateTime.Now.ToString("d");
            StartWork(() =>
            {
                // Pdf and Excel receive the same arguments; only isPdf decides which file is
                // written.
                if (isPdf)
                    new Pdf(null, null, _Simulation, new ExportResult()).CreateResultsPdf(fileName, new SimulationCalculator(), new ResultsFormat(_Simulation), title, title, subtitle, filter);
                else
                    new Common.Export.Excel(null, null, _Simulation, new ExportResult()).CreateResultsExcel(fileName, new SimulationCalculator(), new ResultsFormat(_Simulation), title, title, subtitle, filter);
            }, () => ShowMessage(Texts.Get("Fori.Navigator.Exported"), MessageBoxIcon.Information));
        }

        #endregion

        #region OPERATIONS: Work

        /// <summary>
        /// The single pending job. StartWork overwrites both fields, and RunWorkerAsync throws
        /// while the worker is busy, so callers check IsBusy first.
        /// </summary>
        private Action _Work;
        private Action _WorkDone;

        /// <summary>
        /// Runs the work in the background worker, in the UI's culture; when it ends, the done
        /// action runs on the UI thread, or the error is shown.
        /// </summary>
        private void StartWork(Action work, Action done)
        {
            _Work = work;
            _WorkDone = done;
            // The UI thread's culture name is the worker's argument, so numbers and dates in the
            // work follow the UI's culture.
            worker.RunWorkerAsync(Thread.CurrentThread.CurrentCulture.Name);
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a pool thread. An exception here is not caught and reaches
            // RunWorkerCompleted as e.Error.
            using (new CultureHandler((string)e.Argument))
            {
                _Work();
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread. The done action runs only when the work did not throw.
            if (e.Error != null)
                ShowError(e.Error);
            else
                _WorkDone();
        }

        /// <summary>
        /// Runs a short operation on the UI thread; a failure is shown, a success with its
        /// message if there is one.
        /// </summary>
        private void Run(Action action, string doneMessage)
        {
            try
            {
                // Runs synchronously on the calling thread, so RefreshPages after Run always sees
                // the finished action.
                action();
                if (doneMessage != null)
                    ShowMessage(doneMessage, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void ShowError(Exception ex)
        {
            // The whole exception goes to the log. The user sees its own text only for a
            // UserMessageException, and a generic error otherwise.
            Logging.LogError(new LogException(ex).GetLogMessage());
            ShowMessage(ex is UserMessageException ? ex.Message : Texts.Get("Fori.Navigator.Error"), MessageBoxIcon.Error);
        }

        private static void ShowMessage(string text, MessageBoxIcon icon)
        {
            // The message box has an empty caption; the icon tells information, warning and error
            // apart.
            MessageBox.Show(text, "", MessageBoxButtons.OK, icon);
        }

        private static string AskFileName(FileDialog dialog, string filter)
        {
            dialog.Filter = filter;
            // Cleared so the dialog does not offer the last file chosen. Cancel or a blank name
            // gives null, which every caller treats as nothing to do.
            dialog.FileName = "";
            return dialog.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.FileName) ? dialog.FileName : null;
        }

        #endregion

        #endregion

        #region ============================================================= Generated Code ===================================================

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds only what was added to that container. The controls are children of
            // this one and are disposed through base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Places a caption and its control on a page.
        /// </summary>
        private static void Place(Control page, Control label, Control control, int x, int y, int width)
        {
            // The caption sits 3 pixels below the control, and the control starts 155 pixels right
            // of x, 5 past the 150-pixel caption. With x 10 and y 37, the caption is at (10, 40)
            // and the control at (165, 37).
            label.Location = new Point(x, y + 3);
            label.Size = new Size(150, 20);
            control.Location = new Point(x + 155, y);
            control.Size = new Size(width, 21);
            page.Controls.Add(label);
            page.Controls.Add(control);
        }

        /// <summary>
        /// Each column is added with its name as both key and header until SetTexts replaces the
        /// headers. Anchoring left and right widens the grid with the page.
        /// </summary>
        private static DataGridView NewGrid(Point location, Size size, bool readOnly, params string[] columns)
        {
            var grid = new DataGridView();
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.RowHeadersVisible = false;
            grid.ReadOnly = readOnly;
            grid.Location = location;
            grid.Size = size;
            grid.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            foreach (string column in columns)
                grid.Columns.Add(column, column);
            return grid;
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabPages = new System.Windows.Forms.TabControl();
            this.tabInput = new System.Windows.Forms.TabPage();
            this.tabResults = new System.Windows.Forms.TabPage();
            this.lblLocation = new System.Windows.Forms.Label();
            this.cmbLocation = new System.Windows.Forms.ComboBox();
            this.lblEnvironmentIndoor = new System.Windows.Forms.Label();
            this.cmbEnvironmentIndoor = new System.Windows.Forms.ComboBox();
            this.lblEnvironmentOutdoor = new System.Windows.Forms.Label();
            this.cmbEnvironmentOutdoor = new System.Windows.Forms.ComboBox();
            this.lblEnvironmentOffsite = new System.Windows.Forms.Label();
            this.cmbEnvironmentOffsite = new System.Windows.Forms.ComboBox();
            this.lblUnit = new System.Windows.Forms.Label();
            this.cmbUnit = new System.Windows.Forms.ComboBox();
            this.lblChemicals = new System.Windows.Forms.Label();
            this.gridChemicals = NewGrid(new Point(10, 150), new Size(900, 110), true, "chemical", "flux", "indoor", "outdoor", "point", "date");
            this.btnExportChemicals = new System.Windows.Forms.Button();
            this.btnImportChemicals = new System.Windows.Forms.Button();
            this.lblSiteCharacteristics = new System.Windows.Forms.Label();
            this.gridSiteCharacteristics = NewGrid(new Point(10, 295), new Size(900, 110), true, "type", "location", "environment", "value", "unit");
            this.btnExportSiteCharacteristics = new System.Windows.Forms.Button();
            this.btnImportSiteCharacteristics = new System.Windows.Forms.Button();
            this.lblExposureParameters = new System.Windows.Forms.Label();
            this.gridExposureParameters = NewGrid(new Point(10, 440), new Size(900, 130), false, "parameter", "chemical", "environment", "subtype", "value", "unit");
            this.btnSaveExposureParameters = new System.Windows.Forms.Button();
            this.lblResultsLocation = new System.Windows.Forms.Label();
            this.cmbResultsLocation = new System.Windows.Forms.ComboBox();
            this.btnRun = new System.Windows.Forms.Button();
            this.lblSamplePoint = new System.Windows.Forms.Label();
            this.cmbSamplePoint = new System.Windows.Forms.ComboBox();
            this.lblSampleDate = new System.Windows.Forms.Label();
            this.cmbSampleDate = new System.Windows.Forms.ComboBox();
            this.gridResults = NewGrid(new Point(10, 75), new Size(1110, 530), true);
            this.btnExportExcel = new System.Windows.Forms.Button();
            this.btnExportPdf = new System.Windows.Forms.Button();
            this.worker = new System.ComponentModel.BackgroundWorker();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.tabPages.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabPages
            // 
            this.tabPages.Controls.Add(this.tabInput);
            this.tabPages.Controls.Add(this.tabResults);
            this.tabPages.Dock = System.Windows.Forms.DockStyle.Fill;
            // The designer sizes of the pages, from which their anchored controls keep their
            // distances; the input page scrolls where the window is shorter than its content.
            this.tabPages.Size = new System.Drawing.Size(1140, 640);
            this.tabInput.Size = this.tabResults.Size = new System.Drawing.Size(1133, 615);
            this.tabInput.AutoScroll = true;
            // 
            // tabInput: location, environments and unit
            // 
            Place(this.tabInput, this.lblLocation, this.cmbLocation, 10, 10, 200);
            Place(this.tabInput, this.lblEnvironmentIndoor, this.cmbEnvironmentIndoor, 10, 37, 200);
            Place(this.tabInput, this.lblEnvironmentOutdoor, this.cmbEnvironmentOutdoor, 10, 64, 200);
            Place(this.tabInput, this.lblEnvironmentOffsite, this.cmbEnvironmentOffsite, 10, 91, 200);
            Place(this.tabInput, this.lblUnit, this.cmbUnit, 400, 10, 150);
            foreach (ComboBox comboBox in new[] { this.cmbLocation, this.cmbEnvironmentIndoor, this.cmbEnvironmentOutdoor, this.cmbEnvironmentOffsite, this.cmbUnit })
            {
                comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                comboBox.FormattingEnabled = true;
                comboBox.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.comboBox_Format);
                comboBox.SelectedIndexChanged += new System.EventHandler(this.input_SelectedIndexChanged);
            }
            // 
            // tabInput: chemicals
            // 
            this.lblChemicals.Location = new System.Drawing.Point(10, 128);
            this.lblChemicals.Size = new System.Drawing.Size(300, 20);
            this.btnExportChemicals.Location = new System.Drawing.Point(920, 150);
            this.btnExportChemicals.Size = new System.Drawing.Size(180, 25);
            this.btnExportChemicals.Click += new System.EventHandler(this.btnExportChemicals_Click);
            this.btnImportChemicals.Location = new System.Drawing.Point(920, 180);
            this.btnImportChemicals.Size = new System.Drawing.Size(180, 25);
            this.btnImportChemicals.Click += new System.EventHandler(this.btnImportChemicals_Click);
            // 
            // tabInput: site characteristics
            // 
            this.lblSiteCharacteristics.Location = new System.Drawing.Point(10, 273);
            this.lblSiteCharacteristics.Size = new System.Drawing.Size(300, 20);
            this.btnExportSiteCharacteristics.Location = new System.Drawing.Point(920, 295);
            this.btnExportSiteCharacteristics.Size = new System.Drawing.Size(180, 25);
            this.btnExportSiteCharacteristics.Click += new System.EventHandler(this.btnExportSiteCharacteristics_Click);
            this.btnImportSiteCharacteristics.Location = new System.Drawing.Point(920, 325);
            this.btnImportSiteCharacteristics.Size = new System.Drawing.Size(180, 25);
            this.btnImportSiteCharacteristics.Click += new System.EventHandler(this.btnImportSiteCharacteristics_Click);
            // 
            // tabInput: exposure parameters, whose values can be edited
            // 
            this.lblExposureParameters.Location = new System.Drawing.Point(10, 418);
            this.lblExposureParameters.Size = new System.Drawing.Size(300, 20);
            foreach (DataGridViewColumn column in this.gridExposureParameters.Columns)
                column.ReadOnly = column.Index != 4;
            this.gridExposureParameters.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridExposureParameters_CellValueChanged);
            this.btnSaveExposureParameters.Location = new System.Drawing.Point(920, 440);
            this.btnSaveExposureParameters.Size = new System.Drawing.Size(180, 25);
            this.btnSaveExposureParameters.Click += new System.EventHandler(this.btnSaveExposureParameters_Click);
            foreach (Button button in new[] { this.btnExportChemicals, this.btnImportChemicals, this.btnExportSiteCharacteristics, this.btnImportSiteCharacteristics, this.btnSaveExposureParameters })
                button.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.tabInput.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.lblChemicals, this.gridChemicals, this.btnExportChemicals, this.btnImportChemicals,
            this.lblSiteCharacteristics, this.gridSiteCharacteristics, this.btnExportSiteCharacteristics, this.btnImportSiteCharacteristics,
            this.lblExposureParameters, this.gridExposureParameters, this.btnSaveExposureParameters});
            // 
            // tabResults: location, run, filters and exports
            // 
            Place(this.tabResults, this.lblResultsLocation, this.cmbResultsLocation, 10, 10, 200);
            Place(this.tabResults, this.lblSamplePoint, this.cmbSamplePoint, 10, 40, 150);
            Place(this.tabResults, this.lblSampleDate, this.cmbSampleDate, 330, 40, 150);
            foreach (ComboBox comboBox in new[] { this.cmbResultsLocation, this.cmbSamplePoint, this.cmbSampleDate })
            {
                comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                comboBox.FormattingEnabled = true;
                comboBox.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.comboBox_Format);
            }
            this.cmbSamplePoint.SelectedIndexChanged += new System.EventHandler(this.filter_SelectedIndexChanged);
            this.cmbSampleDate.SelectedIndexChanged += new System.EventHandler(this.filter_SelectedIndexChanged);
            this.btnRun.Location = new System.Drawing.Point(380, 8);
            this.btnRun.Size = new System.Drawing.Size(150, 25);
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            this.btnExportExcel.Location = new System.Drawing.Point(650, 38);
            this.btnExportExcel.Size = new System.Drawing.Size(150, 25);
            this.btnExportExcel.Click += new System.EventHandler(this.btnExportExcel_Click);
            this.btnExportPdf.Location = new System.Drawing.Point(810, 38);
            this.btnExportPdf.Size = new System.Drawing.Size(150, 25);
            this.btnExportPdf.Click += new System.EventHandler(this.btnExportPdf_Click);
            this.gridResults.Anchor |= System.Windows.Forms.AnchorStyles.Bottom;
            this.tabResults.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.btnRun, this.gridResults, this.btnExportExcel, this.btnExportPdf});
            // 
            // worker
            // 
            this.worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.worker_DoWork);
            this.worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            // 
            // CtrSimulationNavigator
            // 
            this.Controls.Add(this.tabPages);
            this.Name = "CtrSimulationNavigator";
            this.Size = new System.Drawing.Size(1140, 640);
            this.tabPages.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Disabled from construction until LoadPage has read every workbook.
        /// </summary>
        private System.Windows.Forms.TabControl tabPages;
        private System.Windows.Forms.TabPage tabInput;
        private System.Windows.Forms.TabPage tabResults;
        private System.Windows.Forms.Label lblLocation;
        private System.Windows.Forms.ComboBox cmbLocation;
        private System.Windows.Forms.Label lblEnvironmentIndoor;
        private System.Windows.Forms.ComboBox cmbEnvironmentIndoor;
        private System.Windows.Forms.Label lblEnvironmentOutdoor;
        private System.Windows.Forms.ComboBox cmbEnvironmentOutdoor;
        private System.Windows.Forms.Label lblEnvironmentOffsite;
        private System.Windows.Forms.ComboBox cmbEnvironmentOffsite;
        private System.Windows.Forms.Label lblUnit;
        private System.Windows.Forms.ComboBox cmbUnit;
        private System.Windows.Forms.Label lblChemicals;
        /// <summary>
        /// Read only. Its flux header is set at every refresh because it carries the unit.
        /// </summary>
        private System.Windows.Forms.DataGridView gridChemicals;
        private System.Windows.Forms.Button btnExportChemicals;
        private System.Windows.Forms.Button btnImportChemicals;
        private System.Windows.Forms.Label lblSiteCharacteristics;
        private System.Windows.Forms.DataGridView gridSiteCharacteristics;
        private System.Windows.Forms.Button btnExportSiteCharacteristics;
        private System.Windows.Forms.Button btnImportSiteCharacteristics;
        private System.Windows.Forms.Label lblExposureParameters;
        /// <summary>
        /// Only column 4, the value, is editable; InitializeComponent makes the other columns read
        /// only.
        /// </summary>
        private System.Windows.Forms.DataGridView gridExposureParameters;
        private System.Windows.Forms.Button btnSaveExposureParameters;
        private System.Windows.Forms.Label lblResultsLocation;
        /// <summary>
        /// Its choice is not stored in the simulation and survives RefreshPages.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbResultsLocation;
        private System.Windows.Forms.Button btnRun;
        private System.Windows.Forms.Label lblSamplePoint;
        /// <summary>
        /// The first item, blank, means no filter; the list is rebuilt after every run.
        /// </summary>
        private System.Windows.Forms.ComboBox cmbSamplePoint;
        private System.Windows.Forms.Label lblSampleDate;
        private System.Windows.Forms.ComboBox cmbSampleDate;
        /// <summary>
        /// Built with no columns; RefreshResultsGrid clears and rebuilds its columns every time it
        /// draws.
        /// </summary>
        private System.Windows.Forms.DataGridView gridResults;
        private System.Windows.Forms.Button btnExportExcel;
        private System.Windows.Forms.Button btnExportPdf;
        /// <summary>
        /// The single worker shared by the calculation and both result exports.
        /// </summary>
        private System.ComponentModel.BackgroundWorker worker;
        /// <summary>
        /// Shared by every save action; AskFileName sets its filter on each use.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.OpenFileDialog openFileDialog;

        #endregion
    }
}
