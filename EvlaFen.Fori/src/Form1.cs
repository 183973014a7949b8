/*
 * Main application window: it sets up logging, theme and translated menu texts, then gates startup
 * on product registration before showing the simulation navigator. The constructor reads the log
 * level from the Windows registry, and every later change in the log-level menu writes it back
 * there, so the choice survives restarts. On load the form may refresh configuration from Azure,
 * shows the activation dialog and closes itself if no registration code is stored. Otherwise it
 * switches the thread culture to Italian and reveals the navigator. The menu handlers then drive
 * the navigator (new, load, save), open help documents, export logs and confirm exit while a
 * simulation runs.
 */
using EvlaFen.Common;
using EvlaFen.Common.BL.BO;
using EvlaFen.UI;
using EvlaFen.UI.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace EvlaFen.Fori
{
    /// <summary>
    /// Hosts a single CtrSimulationNavigator and exposes it to the base form through the Navigator
    /// property.
    /// </summary>
    public class Form1 : EvlaFenForm
    {
        /// <summary>
        /// Base window title captured once in the constructor, after SetTexts has translated it;
        /// UpdateFormTitle builds every later title from it.
        /// </summary>
        private string _FormTitle;

        #region OPERATIONS

        /// <summary>
        /// Order matters here: the log level is settled before the first LogTrace call, and the
        /// theme and language set are assigned before InitializeComponent and SetTexts run.
        /// </summary>
        public Form1()
        {
            // Logging level
            int? loggingLevel = null;
            // A missing or unreadable registry value leaves loggingLevel null and is handled by
            // the default branch below.
            try
            {
                // Get Logging level from windows registry
                loggingLevel = WindowsRegistry.Current.GetValue<int>("LogLevel");
            }
            catch { }
            // Any value outside the None..Info range, or no value at all, falls back to Error and
            // rewrites the registry so the next startup reads a valid level.
            if (loggingLevel == null || loggingLevel < (int)Logging.LogLevelTypes.None || loggingLevel > (int)Logging.LogLevelTypes.Info)
            {
                // Setting default logging level
                Logging.LogLevel = Logging.LogLevelTypes.Error;
                // Persisting here keeps the registry consistent even before the user touches the
                // log-level menu.
                WindowsRegistry.Current.SetValue<int>("LogLevel", (int)Logging.LogLevel);
            }
            else
            {
                // Setting Logging level
                Logging.LogLevel = (Logging.LogLevelTypes)loggingLevel;
            }

            Logging.LogTrace("PellaTix: Application startup");

            Logging.LogTrace("Main Form initialization start");

            // Setting initial background color
            UI.Themes.CurrentTheme = new UI.Themes.EvlaFenThemeData()
            {
                FontColor = Color.FromArgb(0, 0, 0),
                ContrastFontColor = Color.FromArgb(10, 74, 31), // brown
                BackgroundColor = Color.FromArgb(221, 249, 219),
                BackgroundTextboxColor = Color.White,
                BackgroundButtonColor = Color.FromArgb(169, 208, 142) // regular green
            };

            // Setting up available languages
            EvlaFen.Common.Languages.SetUpPredefinedLanguage();

            //Form Designer
            InitializeComponent();

            // Layout is suspended for the whole drag and resumed with an immediate layout pass
            // when it ends, so the controls are laid out once per resize instead of on every
            // intermediate size.
            ResizeBegin += (s, e) =>
            {
                SuspendLayout();
                return;
            };
            ResizeEnd += (s, e) =>
            {
                ResumeLayout(true);
                return;
            };

            // Text translations
            SetTexts();

            // Manage menu strip items in language selection menu
            SetLanguageMenuItems();

            // Manage menu strip items in log selection menu
            SetLogLevelMenuStatus();

            // Record class default title
            _FormTitle = Text;

            Logging.LogTrace("Main Form initialization end");
        }

        /// <summary>
        /// Replaces every designer-set Italian caption with the text for the current language; the
        /// captions are read from Texts keys, so a missing key shows whatever Texts.Get returns for
        /// it.
        /// </summary>
        protected override void SetTexts()
        {
            // Main form
            this.Text = Texts.Get("Fori.Forms.Form1.Title");

            this.fileToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.File");
            // File > ..
            this.nuovoProgettoToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.FileNew");
            this.caricaProgettoToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.FileLoad");
            this.salvaProgettoToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.FileSave");
            this.exitToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.FileExit");

            this.diagnosticaToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.Diagnostics");
            // Diagnostics > ..
            this.esportaFileDiLogToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.DiagnosticsExportLog");

            this.helpToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.Help");
            // Help > ..
            this.manualeDusoToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.HelpUserManual");
            this.dettagliDeiRilasciToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.ReleaseNotes");
            this.GuidaRegistMenuItem1.Text = Texts.Get("Fori.Forms.Form1.RegistrationGuide");
            this.informazioniToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.About");

            // Save logs file dialog
            saveFileDialog_Logs.Title = Texts.Get("Fori.Forms.Form1.SaveLog");

            this.impostazioniToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.Settings");
            // Settings > ..
            this.linguaggioToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.SettingsLanguage");
            // Settings > Language > ..
            this.italianoToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.SettingsLanguageIT");
            this.ingleseToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.SettingsLanguageEN");
            // Settings > ..
            this.configurazioniToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.Configurations");
            // Settings > Set log level > ..
            this.impostaLivelloDiLogToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.SetLogLevel");
            this.logDisattivatoToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.LogLevelDisabled");
            this.erroriToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.LogLevelError");
            this.avvertimentiToolStripMenuItem.Text = Texts.Get("Fori.Forms.Form1.LogLevelWarning");
            this.informazioniToolStripMenuItem1.Text = Texts.Get("Fori.Forms.Form1.LogLevelInfo");
        }

        #region OPERATIONS: Events

        /// <summary>
        /// Startup sequence; the navigator stays hidden until the registration check passes, so an
        /// unregistered run closes without ever showing simulation content.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // Update form name
            UpdateFormTitle(null);

            // Set working directory
            Simulation.WorkingDirectory = System.IO.Path.GetDirectoryName(Application.ExecutablePath);

            // Hide child controls
            this.ctrSimulationNavigator1.Visible = false;
            // Fill docking makes the navigator cover the client area regardless of the small
            // designer location and size.
            this.ctrSimulationNavigator1.Dock = DockStyle.Fill;

            // Check if configuration has never been updated or has been updated in a previous year
            if (string.IsNullOrWhiteSpace(Configuration.Current.ConfigurationUpdate) ||
                !DateTime.TryParse(Configuration.Current.ConfigurationUpdate, out DateTime lastUpdate) ||
                lastUpdate.Year < DateTime.Now.Year)
            {
                // Refresh failures are swallowed, so startup continues with whatever configuration
                // is already stored.
                try
                {
                    // Load configuration from azure
                    Configuration.Current.LoadConfigurationFromAzure(Configuration.Current.ConfigStorageName, Configuration.Current.ConfigSasToken);
                }
                catch { }
            }

            // Check if product has been registered on this machine
            FormActivation frmActive = new FormActivation();
            // The activation dialog is shown on every startup; only the registry check below
            // decides whether the application continues.
            frmActive.ShowDialog();

            // Check if product has been registered
            if (!WindowsRegistry.Current.IsValueExists("RegistrationCode") || // Registration code not found
                string.IsNullOrWhiteSpace(WindowsRegistry.Current.GetValue<string>("RegistrationCode"))) // Registration code empty
            {
                // Product has NOT been registered => Exit
                Logging.LogTrace("Product not registered. Exiting...");
                // Closing from inside Load ends the form before the culture switch and the page
                // load below can run.
                Close();
                return;
            }

            // Set decimal separator default
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("it-IT");
            // Both cultures are Italian, so the comma is the decimal separator for parsing and
            // formatting on this thread from here on, whatever UI language is selected.
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo("it-IT");

            // Display child controls
            ctrSimulationNavigator1.Visible = true;

            // Load startup page
            this.ctrSimulationNavigator1.LoadPage();
        }

        /// <summary>
        /// Goes through Close, so Form1_FormClosing still gets the chance to cancel.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void registraIlProdottoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Show register product form
            FormActivation frmRegProd = new FormActivation();
            frmRegProd.ShowDialog();
        }

        /// <summary>
        /// The About dialog is disposed explicitly after it closes.
        /// </summary>
        private void informazioniToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //show form about
            FormAbout frmAbout = new FormAbout(FormAbout.AppTypes.Fori);
            frmAbout.ShowDialog();
            frmAbout.Dispose();
        }

        /// <summary>
        /// Picks the Italian or English document path from configuration; an empty path shows the
        /// same error as a failed launch, so the user gets one message for both cases.
        /// </summary>
        private void dettagliDeiRilasciToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Get the document file path
            string documentPath = Texts.IsItalian ? Configuration.Current.DocsReleaseNotesIta : Configuration.Current.DocsReleaseNotesEng;

            // Check document availability
            if (string.IsNullOrWhiteSpace(documentPath))
            {
                MessageBox.Show(Texts.Get("UI.Forms.CannotOpenDocumentUpdateConfiguration"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Open document in native PDF viewer
            try
            {
                // Launch failures are logged and reported instead of propagating out of the menu
                // handler.
                Process.Start(GetOpenDocumentInfo(documentPath));
            }
            catch (Exception ex)
            {
                EvlaFen.Common.Logging.LogError(new LogException(ex).GetLogMessage());
                MessageBox.Show(Texts.Get("UI.Forms.CannotOpenDocumentUpdateConfiguration"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Resets the navigator and drops any project name from the title bar.
        /// </summary>
        private void nuovoProgettoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Clear simulation details
            ctrSimulationNavigator1.NewSimulation();

            //update form title bar
            UpdateFormTitle(null);
        }

        /// <summary>
        /// FileName is cleared before showing the dialog, so a cancelled dialog leaves it empty and
        /// nothing is loaded.
        /// </summary>
        private void caricaProgettoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //set up dialog
            openFileDialog_LoadProject.CheckFileExists = true;
            openFileDialog_LoadProject.Title = Texts.Get("Fori.Forms.Form1.LoadProjectSelect");
            // With CheckFileExists set, a name surviving the dialog refers to an existing file.
            openFileDialog_LoadProject.FileName = "";

            //show dialog
            openFileDialog_LoadProject.ShowDialog();

            //did the user select an existing file
            if (!string.IsNullOrWhiteSpace(openFileDialog_LoadProject.FileName))
            {
                //load simulation page
                if (ctrSimulationNavigator1.LoadProject(openFileDialog_LoadProject.FileName))
                {
                    //append filename without path to form
                    UpdateFormTitle(Path.GetFileNameWithoutExtension(openFileDialog_LoadProject.FileName));
                }
                else
                {
                    //restore default title bar
                    UpdateFormTitle(null);
                }
            }
        }

        /// <summary>
        /// Unlike loading, a failed save leaves the title as it was; only a successful save shows
        /// the new file name.
        /// </summary>
        private void salvaProgettoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Turned off because the target file normally does not exist yet.
            saveFileDialog_SaveProject.CheckFileExists = false;
            saveFileDialog_SaveProject.Title = Texts.Get("Fori.Forms.Form1.SaveProjectSelect");
            saveFileDialog_SaveProject.FileName = "";

            //show dialog
            DialogResult eResult = saveFileDialog_SaveProject.ShowDialog();

            //did the user select a file
            if (!string.IsNullOrWhiteSpace(saveFileDialog_SaveProject.FileName) &&
                eResult == DialogResult.OK)
            {
                // The title is updated only when SaveProject reports success; for "C:\p\test.rfr"
                // it becomes "<title> - test".
                if (ctrSimulationNavigator1.SaveProject(saveFileDialog_SaveProject.FileName))
                {
                    //append filename without path to form
                    UpdateFormTitle(Path.GetFileNameWithoutExtension(saveFileDialog_SaveProject.FileName));
                }
            }
        }

        /// <summary>
        /// Concatenates every file in the logging folder into one text file chosen by the user.
        /// </summary>
        private void esportaFileDiLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // No logs
            if (string.IsNullOrWhiteSpace(Logging.LoggingFileFolder) || !Directory.Exists(Logging.LoggingFileFolder))
            {
                MessageBox.Show(Texts.Get("Fori.Forms.Form1.ExportLogsNoLogs"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Select file path
            saveFileDialog_Logs.FileName = "";
            DialogResult eResult = saveFileDialog_Logs.ShowDialog();

            //did the user select a file
            if (!string.IsNullOrWhiteSpace(saveFileDialog_Logs.FileName) &&
                eResult == DialogResult.OK)
            {
                // Any failure while reading or writing shows the failure message; the success
                // message is reached only after all files are copied.
                try
                {
                    // Write log
                    using (StreamWriter sw = new StreamWriter(saveFileDialog_Logs.FileName, false))
                    {
                        // Browse all files in logging folder
                        foreach (FileInfo file in new DirectoryInfo(Logging.LoggingFileFolder).GetFiles())
                        {
                            // Read file
                            using (StreamReader sr = new StreamReader(file.FullName))
                            {
                                // Write file name
                                sw.WriteLine("File name: " + file.Name);
                                // Each file is written as a "File name: <name>" header, a blank
                                // line, its full content and two blank lines, so entries stay
                                // separable in the export.
                                sw.WriteLine("");

                                // Write file content
                                sw.Write(sr.ReadToEnd());
                                sw.WriteLine("");
                                sw.WriteLine("");
                            }
                        }
                    }

                    // Inform user of success
                    MessageBox.Show(Texts.Get("Fori.Forms.Form1.ExportLogsOk"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch
                {
                    // Error
                    MessageBox.Show(Texts.Get("Fori.Forms.Form1.ExportLogsKo"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Same pattern as the release notes handler, with the user manual paths; the menu item is
        /// also reached with F1.
        /// </summary>
        private void manualeDusoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Get the document file path
            string documentPath = Texts.IsItalian ? Configuration.Current.DocsUsersManualIta : Configuration.Current.DocsUsersManualEng;

            // Check document availability
            if (string.IsNullOrWhiteSpace(documentPath))
            {
                MessageBox.Show(Texts.Get("UI.Forms.CannotOpenDocumentUpdateConfiguration"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Open document in native PDF viewer
            try
            {
                Process.Start(GetOpenDocumentInfo(documentPath));
            }
            catch (Exception ex)
            {
                EvlaFen.Common.Logging.LogError(new LogException(ex).GetLogMessage());
                MessageBox.Show(Texts.Get("UI.Forms.CannotOpenDocumentUpdateConfiguration"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same pattern again, for the registration guide paths.
        /// </summary>
        private void GuidaRegistMenuItem1_Click(object sender, EventArgs e)
        {
            // Get the document file path
            string documentPath = Texts.IsItalian ? Configuration.Current.DocsRegistrationGuideIta : Configuration.Current.DocsRegistrationGuideEng;

            if (string.IsNullOrWhiteSpace(documentPath))
            {
                MessageBox.Show(Texts.Get("UI.Forms.CannotOpenDocumentUpdateConfiguration"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Open document in native PDF viewer
            try
            {
                Process.Start(GetOpenDocumentInfo(documentPath));
            }
            catch (Exception ex)
            {
                EvlaFen.Common.Logging.LogError(new LogException(ex).GetLogMessage());
                MessageBox.Show(Texts.Get("UI.Forms.CannotOpenDocumentUpdateConfiguration"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The shell opens the document. Mono's shell execute opens no document on Linux, so
        /// there the desktop's opener (xdg-open) is handed the path.
        /// </summary>
        private static ProcessStartInfo GetOpenDocumentInfo(string documentPath)
        {
            // The path is wrapped in quotes so a path with spaces reaches xdg-open as one
            // argument; UseShellExecute is off because xdg-open itself is run as the program.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                return new ProcessStartInfo("xdg-open", "\"" + documentPath + "\"") { UseShellExecute = false };
            // Elsewhere the document path itself is the file to start, and the operating system
            // picks the program that opens it.
            return new ProcessStartInfo(documentPath);
        }

        /// <summary>
        /// A null text restores the plain title; otherwise the text is appended, e.g. "Fori" and
        /// "progetto1" give "Fori - progetto1".
        /// </summary>
        private void UpdateFormTitle(string text)
        {
            if (text == null)
            {
                this.Text = _FormTitle;
                return;
            }
            this.Text = string.Format("{0} - {1}", _FormTitle, text);
        }

        /// <summary>
        /// Exactly one language item is checked when Texts reports exactly one of the two languages
        /// as current.
        /// </summary>
        protected override void SetLanguageMenuItems()
        {
            // Menu items
            italianoToolStripMenuItem.Checked = Texts.IsItalian;
            ingleseToolStripMenuItem.Checked = Texts.IsEnglish;
        }

        #endregion

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gives the base form access to the navigator without exposing the field itself.
        /// </summary>
        protected override CtrNavigator Navigator { get { return ctrSimulationNavigator1; } }

        #endregion

        #region EVENTS

        /// <summary>
        /// Both language handlers only pass the chosen language on to ChangeUiLanguage.
        /// </summary>
        private void italianoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChangeUiLanguage(UiLanguageTypes.Italian);
        }

        private void ingleseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ChangeUiLanguage(UiLanguageTypes.English);
        }

        /// <summary>
        /// The configuration dialog is modal and disposed by the using block when it closes.
        /// </summary>
        private void configurazioniToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (FormConfiguration frmConfiguration = new FormConfiguration())
                frmConfiguration.ShowDialog();
        }

        /// <summary>
        /// Each log-level handler sets the level and then calls SetLogLevelMenuStatus, which also
        /// persists it.
        /// </summary>
        private void logDisattivatoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Set log level
            Logging.LogLevel = Logging.LogLevelTypes.None;

            // Update menu
            SetLogLevelMenuStatus();
        }

        private void erroriToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Set log level
            Logging.LogLevel = Logging.LogLevelTypes.Error;

            // Update menu
            SetLogLevelMenuStatus();
        }

        private void avvertimentiToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Set log level
            Logging.LogLevel = Logging.LogLevelTypes.Warning;

            // Update menu
            SetLogLevelMenuStatus();
        }

        private void informazioniToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Set log level
            Logging.LogLevel = Logging.LogLevelTypes.Info;

            // Update menu
            SetLogLevelMenuStatus();
        }

        /// <summary>
        /// Checks the item matching the current level and writes the level to the registry, where
        /// the constructor reads it back on the next startup; called from the constructor too, so
        /// startup rewrites the value.
        /// </summary>
        private void SetLogLevelMenuStatus()
        {
            logDisattivatoToolStripMenuItem.Checked = Logging.LogLevel == Logging.LogLevelTypes.None;
            erroriToolStripMenuItem.Checked = Logging.LogLevel == Logging.LogLevelTypes.Error;
            avvertimentiToolStripMenuItem.Checked = Logging.LogLevel == Logging.LogLevelTypes.Warning;
            informazioniToolStripMenuItem1.Checked = Logging.LogLevel == Logging.LogLevelTypes.Info;

            // Store in windows registry
            WindowsRegistry.Current.SetValue<int>("LogLevel", (int)Logging.LogLevel);
        }

        /// <summary>
        /// Confirmation is asked only while a simulation is running; answering No cancels the
        /// close, and otherwise the form closes without prompting.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (ctrSimulationNavigator1.IsSimulationRunning())
            {
                // Simulation is running => confirm exit
                if (MessageBox.Show(Texts.Get("Fori.Forms.Form1.ConfirmExit"), "Fori", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    e.Cancel = true;
                }
            }
        }

        #endregion

        #region ============================================================= Generated Code ===================================================

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on explicit disposal; the base class handles
            // the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.menuStrip1 = new EvlaFen.UI.Controls.EvlaFenMenustrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nuovoProgettoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.caricaProgettoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.salvaProgettoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.diagnosticaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.impostaLivelloDiLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logDisattivatoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.erroriToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.avvertimentiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.informazioniToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.esportaFileDiLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.impostazioniToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.linguaggioToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.italianoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ingleseToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configurazioniToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manualeDusoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dettagliDeiRilasciToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GuidaRegistMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.informazioniToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileDialog_LoadProject = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog_SaveProject = new System.Windows.Forms.SaveFileDialog();
            this.saveFileDialog_Logs = new System.Windows.Forms.SaveFileDialog();
            this.ctrSimulationNavigator1 = new EvlaFen.Fori.CtrSimulationNavigator();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.menuStrip1.IsContrastColor = false;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.diagnosticaToolStripMenuItem,
            this.impostazioniToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(4, 2, 0, 2);
            this.menuStrip1.Size = new System.Drawing.Size(1140, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.nuovoProgettoToolStripMenuItem,
            this.caricaProgettoToolStripMenuItem,
            this.salvaProgettoToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // nuovoProgettoToolStripMenuItem
            // 
            this.nuovoProgettoToolStripMenuItem.Name = "nuovoProgettoToolStripMenuItem";
            this.nuovoProgettoToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.nuovoProgettoToolStripMenuItem.Text = "Nuovo progetto";
            this.nuovoProgettoToolStripMenuItem.Click += new System.EventHandler(this.nuovoProgettoToolStripMenuItem_Click);
            // 
            // caricaProgettoToolStripMenuItem
            // 
            this.caricaProgettoToolStripMenuItem.Name = "caricaProgettoToolStripMenuItem";
            this.caricaProgettoToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.caricaProgettoToolStripMenuItem.Text = "Carica progetto...";
            this.caricaProgettoToolStripMenuItem.Click += new System.EventHandler(this.caricaProgettoToolStripMenuItem_Click);
            // 
            // salvaProgettoToolStripMenuItem
            // 
            this.salvaProgettoToolStripMenuItem.Name = "salvaProgettoToolStripMenuItem";
            this.salvaProgettoToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.salvaProgettoToolStripMenuItem.Text = "Salva progetto...";
            this.salvaProgettoToolStripMenuItem.Click += new System.EventHandler(this.salvaProgettoToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(177, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.exitToolStripMenuItem.Text = "Esci";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // diagnosticaToolStripMenuItem
            // 
            this.diagnosticaToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.impostaLivelloDiLogToolStripMenuItem,
            this.esportaFileDiLogToolStripMenuItem});
            this.diagnosticaToolStripMenuItem.Name = "diagnosticaToolStripMenuItem";
            this.diagnosticaToolStripMenuItem.Size = new System.Drawing.Size(81, 20);
            this.diagnosticaToolStripMenuItem.Text = "Diagnostica";
            // 
            // impostaLivelloDiLogToolStripMenuItem
            // 
            this.impostaLivelloDiLogToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.logDisattivatoToolStripMenuItem,
            this.erroriToolStripMenuItem,
            this.avvertimentiToolStripMenuItem,
            this.informazioniToolStripMenuItem1});
            this.impostaLivelloDiLogToolStripMenuItem.Name = "impostaLivelloDiLogToolStripMenuItem";
            this.impostaLivelloDiLogToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.impostaLivelloDiLogToolStripMenuItem.Text = "Imposta livello di log";
            // 
            // logDisattivatoToolStripMenuItem
            // 
            this.logDisattivatoToolStripMenuItem.Name = "logDisattivatoToolStripMenuItem";
            this.logDisattivatoToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.logDisattivatoToolStripMenuItem.Text = "Log disattivato";
            this.logDisattivatoToolStripMenuItem.Click += new System.EventHandler(this.logDisattivatoToolStripMenuItem_Click);
            // 
            // erroriToolStripMenuItem
            // 
            this.erroriToolStripMenuItem.Name = "erroriToolStripMenuItem";
            this.erroriToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.erroriToolStripMenuItem.Text = "Errori";
            this.erroriToolStripMenuItem.Click += new System.EventHandler(this.erroriToolStripMenuItem_Click);
            // 
            // avvertimentiToolStripMenuItem
            // 
            this.avvertimentiToolStripMenuItem.Name = "avvertimentiToolStripMenuItem";
            this.avvertimentiToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.avvertimentiToolStripMenuItem.Text = "Avvertimenti";
            this.avvertimentiToolStripMenuItem.Click += new System.EventHandler(this.avvertimentiToolStripMenuItem_Click);
            // 
            // informazioniToolStripMenuItem1
            // 
            this.informazioniToolStripMenuItem1.Name = "informazioniToolStripMenuItem1";
            this.informazioniToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
            this.informazioniToolStripMenuItem1.Text = "Informazioni";
            this.informazioniToolStripMenuItem1.Click += new System.EventHandler(this.informazioniToolStripMenuItem1_Click);
            // 
            // esportaFileDiLogToolStripMenuItem
            // 
            this.esportaFileDiLogToolStripMenuItem.Name = "esportaFileDiLogToolStripMenuItem";
            this.esportaFileDiLogToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.esportaFileDiLogToolStripMenuItem.Text = "Esporta file di log...";
            this.esportaFileDiLogToolStripMenuItem.Click += new System.EventHandler(this.esportaFileDiLogToolStripMenuItem_Click);
            // 
            // impostazioniToolStripMenuItem
            // 
            this.impostazioniToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.linguaggioToolStripMenuItem,
            this.configurazioniToolStripMenuItem});
            this.impostazioniToolStripMenuItem.Name = "impostazioniToolStripMenuItem";
            this.impostazioniToolStripMenuItem.Size = new System.Drawing.Size(87, 20);
            this.impostazioniToolStripMenuItem.Text = "Impostazioni";
            // 
            // linguaggioToolStripMenuItem
            // 
            this.linguaggioToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.italianoToolStripMenuItem,
            this.ingleseToolStripMenuItem});
            this.linguaggioToolStripMenuItem.Name = "linguaggioToolStripMenuItem";
            this.linguaggioToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.linguaggioToolStripMenuItem.Text = "Linguaggio";
            // 
            // italianoToolStripMenuItem
            // 
            this.italianoToolStripMenuItem.Name = "italianoToolStripMenuItem";
            this.italianoToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.italianoToolStripMenuItem.Text = "Italiano";
            this.italianoToolStripMenuItem.Click += new System.EventHandler(this.italianoToolStripMenuItem_Click);
            // 
            // ingleseToolStripMenuItem
            // 
            this.ingleseToolStripMenuItem.Name = "ingleseToolStripMenuItem";
            this.ingleseToolStripMenuItem.Size = new System.Drawing.Size(113, 22);
            this.ingleseToolStripMenuItem.Text = "Inglese";
            this.ingleseToolStripMenuItem.Click += new System.EventHandler(this.ingleseToolStripMenuItem_Click);
            // 
            // configurazioniToolStripMenuItem
            // 
            this.configurazioniToolStripMenuItem.Name = "configurazioniToolStripMenuItem";
            this.configurazioniToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.configurazioniToolStripMenuItem.Text = "Configurazioni...";
            this.configurazioniToolStripMenuItem.Click += new System.EventHandler(this.configurazioniToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.manualeDusoToolStripMenuItem,
            this.dettagliDeiRilasciToolStripMenuItem,
            this.GuidaRegistMenuItem1,
            this.toolStripSeparator2,
            this.informazioniToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // manualeDusoToolStripMenuItem
            // 
            this.manualeDusoToolStripMenuItem.Name = "manualeDusoToolStripMenuItem";
            this.manualeDusoToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.manualeDusoToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.manualeDusoToolStripMenuItem.Text = "Manuale d\'uso";
            this.manualeDusoToolStripMenuItem.Click += new System.EventHandler(this.manualeDusoToolStripMenuItem_Click);
            // 
            // dettagliDeiRilasciToolStripMenuItem
            // 
            this.dettagliDeiRilasciToolStripMenuItem.Name = "dettagliDeiRilasciToolStripMenuItem";
            this.dettagliDeiRilasciToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.dettagliDeiRilasciToolStripMenuItem.Text = "Dettagli dei rilasci";
            this.dettagliDeiRilasciToolStripMenuItem.Click += new System.EventHandler(this.dettagliDeiRilasciToolStripMenuItem_Click);
            // 
            // GuidaRegistMenuItem1
            // 
            this.GuidaRegistMenuItem1.Name = "GuidaRegistMenuItem1";
            this.GuidaRegistMenuItem1.Size = new System.Drawing.Size(196, 22);
            this.GuidaRegistMenuItem1.Text = "Guida alla registrazione";
            this.GuidaRegistMenuItem1.Click += new System.EventHandler(this.GuidaRegistMenuItem1_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(193, 6);
            // 
            // informazioniToolStripMenuItem
            // 
            this.informazioniToolStripMenuItem.Name = "informazioniToolStripMenuItem";
            this.informazioniToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
            this.informazioniToolStripMenuItem.Text = "Informazioni";
            this.informazioniToolStripMenuItem.Click += new System.EventHandler(this.informazioniToolStripMenuItem_Click);
            // 
            // openFileDialog_LoadProject
            // 
            this.openFileDialog_LoadProject.FileName = "openFileDialog1";
            this.openFileDialog_LoadProject.Filter = "Rome Plus F Files|*.rfr";
            // 
            // saveFileDialog_SaveProject
            // 
            this.saveFileDialog_SaveProject.Filter = "Rome Plus F Files|*.rfr";
            // 
            // saveFileDialog_Logs
            // 
            this.saveFileDialog_Logs.Filter = "Log files|*.txt";
            this.saveFileDialog_Logs.Title = "Seleziona la cartella e il nome del file per salvare i log";
            // 
            // ctrSimulationNavigator1
            // 
            this.ctrSimulationNavigator1.BackColor = System.Drawing.Color.Transparent;
            this.ctrSimulationNavigator1.Location = new System.Drawing.Point(254, 28);
            this.ctrSimulationNavigator1.Margin = new System.Windows.Forms.Padding(2);
            this.ctrSimulationNavigator1.Name = "ctrSimulationNavigator1";
            this.ctrSimulationNavigator1.Size = new System.Drawing.Size(100, 97);
            this.ctrSimulationNavigator1.TabIndex = 2;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(1140, 349);
            this.Controls.Add(this.ctrSimulationNavigator1);
            this.Controls.Add(this.menuStrip1);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "Form1";
            this.Text = "Rome+   FORI";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem dettagliDeiRilasciToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem informazioniToolStripMenuItem;
        /// <summary>
        /// The only content control of the window; it is hidden at load, docked to fill, and made
        /// visible only after registration is confirmed.
        /// </summary>
        private CtrSimulationNavigator ctrSimulationNavigator1;
        private System.Windows.Forms.ToolStripMenuItem nuovoProgettoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem caricaProgettoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem salvaProgettoToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.OpenFileDialog openFileDialog_LoadProject;
        private System.Windows.Forms.ToolStripMenuItem diagnosticaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem esportaFileDiLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem manualeDusoToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveFileDialog_SaveProject;
        private System.Windows.Forms.SaveFileDialog saveFileDialog_Logs;
        private EvlaFen.UI.Controls.EvlaFenMenustrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem GuidaRegistMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem impostazioniToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem linguaggioToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem italianoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ingleseToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configurazioniToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem impostaLivelloDiLogToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem logDisattivatoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem erroriToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem avvertimentiToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem informazioniToolStripMenuItem1;

        #endregion

    }
}
