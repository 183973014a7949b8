/*
 * Lets the user reload the program's configuration from a named storage with a SAS token, and
 * shows the outcome. The constructor fills both text boxes from Configuration.Current and then
 * translates the captions. The Update button passes the trimmed values to
 * LoadConfigurationFromAzure, writes the result or error into lblMessage, and then calls SetTexts
 * again so the last-update label re-reads Configuration.Current.ConfigurationUpdate. Close only
 * closes the form.
 */
using EvlaFen.Common;
using EvlaFen.UI;
using System;
using System.Windows.Forms;

namespace EvlaFen.Fori
{
    /// <summary>
    /// Reloads the program's configuration (service addresses and documents) from the
    /// configuration storage named here, and shows when it was last updated.
    /// </summary>
    public class FormConfiguration : EvlaFenForm
    {
        #region OPERATIONS

        /// <summary>
        /// InitializeComponent has to run first because it creates the text boxes and labels;
        /// before it, the assignments below would hit null fields.
        /// </summary>
        public FormConfiguration()
        {
            //Form Designer
            InitializeComponent();

            // Current configuration
            txtStorageName.Text = Configuration.Current.ConfigStorageName;
            txtSasToken.Text = Configuration.Current.ConfigSasToken;

            // Text translations
            SetTexts();
        }

        /// <summary>
        /// Called from the constructor and again after every update attempt, so every caption is
        /// rebuilt from Texts in the current language each time.
        /// </summary>
        protected override void SetTexts()
        {
            this.Text = Texts.Get("Fori.Forms.FormConfiguration.Title");
            this.lblStorageName.Text = Texts.Get("Fori.Forms.FormConfiguration.StorageName");
            this.lblSasToken.Text = Texts.Get("Fori.Forms.FormConfiguration.SasToken");
            this.btnUpdate.Text = Texts.Get("Fori.Forms.FormConfiguration.Update");
            this.btnClose.Text = Texts.Get("StandardText.Ok");
            // The LastUpdate text is a format string whose first placeholder receives
            // ConfigurationUpdate, read fresh on every call, so after a successful load the label
            // shows the newly recorded value.
            this.lblLastUpdate.Text = string.Format(Texts.Get("Fori.Forms.FormConfiguration.LastUpdate"), Configuration.Current.ConfigurationUpdate);
        }

        #region OPERATIONS: Events

        /// <summary>
        /// The configuration's own messages (blank name or token, read error) are shown as they
        /// are; any other failure is logged and reported generically.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                // Trimming removes spaces picked up from a paste, and turns a field of only spaces
                // into an empty string before it reaches the configuration.
                Configuration.Current.LoadConfigurationFromAzure(txtStorageName.Text.Trim(), txtSasToken.Text.Trim());
                // This line is reached only when the load returned without throwing, so the
                // success text never hides an error.
                lblMessage.Text = Texts.Get("Fori.Forms.FormConfiguration.Updated");
            }
            catch (UserMessageException ex)
            {
                lblMessage.Text = ex.Message;
            }
            catch (Exception ex)
            {
                // The full exception goes only to the log; the user sees the generic UpdateError
                // text instead.
                Logging.LogError(new LogException(ex).GetLogMessage());
                lblMessage.Text = Texts.Get("Fori.Forms.FormConfiguration.UpdateError");
            }
            // Runs after either outcome; SetTexts does not touch lblMessage, so the message just
            // written stays visible.
            SetTexts();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #endregion

        #region ============================================================= Generated Code ===================================================

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblStorageName = new System.Windows.Forms.Label();
            this.txtStorageName = new System.Windows.Forms.TextBox();
            this.lblSasToken = new System.Windows.Forms.Label();
            this.txtSasToken = new System.Windows.Forms.TextBox();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.lblLastUpdate = new System.Windows.Forms.Label();
            this.lblMessage = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblStorageName / txtStorageName
            // 
            this.lblStorageName.Location = new System.Drawing.Point(12, 15);
            this.lblStorageName.Size = new System.Drawing.Size(150, 20);
            this.txtStorageName.Location = new System.Drawing.Point(170, 12);
            this.txtStorageName.Size = new System.Drawing.Size(400, 20);
            // 
            // lblSasToken / txtSasToken
            // 
            this.lblSasToken.Location = new System.Drawing.Point(12, 43);
            this.lblSasToken.Size = new System.Drawing.Size(150, 20);
            this.txtSasToken.Location = new System.Drawing.Point(170, 40);
            this.txtSasToken.Size = new System.Drawing.Size(400, 20);
            // 
            // btnUpdate
            // 
            this.btnUpdate.Location = new System.Drawing.Point(170, 68);
            this.btnUpdate.Size = new System.Drawing.Size(200, 25);
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // lblLastUpdate
            // 
            this.lblLastUpdate.Location = new System.Drawing.Point(12, 103);
            this.lblLastUpdate.Size = new System.Drawing.Size(558, 20);
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 128);
            this.lblMessage.Size = new System.Drawing.Size(558, 40);
            this.lblMessage.ForeColor = System.Drawing.Color.DarkRed;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(470, 175);
            this.btnClose.Size = new System.Drawing.Size(100, 25);
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // FormConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 212);
            this.Controls.Add(this.lblStorageName);
            this.Controls.Add(this.txtStorageName);
            this.Controls.Add(this.lblSasToken);
            this.Controls.Add(this.txtSasToken);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.lblLastUpdate);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormConfiguration";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>
        /// Designer-created controls; lblMessage, in dark red, is where update outcomes appear.
        /// </summary>
        private System.Windows.Forms.Label lblStorageName;
        private System.Windows.Forms.TextBox txtStorageName;
        private System.Windows.Forms.Label lblSasToken;
        private System.Windows.Forms.TextBox txtSasToken;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.Label lblLastUpdate;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Button btnClose;

        #endregion
    }
}
