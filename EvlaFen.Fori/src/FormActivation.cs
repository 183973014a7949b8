/*
 * Runs the activation dialog: construction loads or creates this machine's access code and shows
 * it read-only, then two buttons act on it independently. Send passes the code and the six typed
 * fields to Activation.SendActivationData and reports the outcome in lblMessage. Register
 * normalizes the typed key, checks it against the same code and, on success, writes it under
 * RegistrationCode and closes with DialogResult.OK. _AccessCode is the state both handlers share,
 * so the constructor sets it before either can run.
 */
using EvlaFen.Common;
using EvlaFen.UI;
using System;
using System.Windows.Forms;

namespace EvlaFen.Fori
{
    /// <summary>
    /// Product activation. It shows the machine's access code, sends the user's data with it to
    /// the registration service, and stores a registration key only when it is the one that
    /// belongs to the access code. The main form reads the outcome from the registry.
    /// </summary>
    public class FormActivation : EvlaFenForm
    {
        /// <summary>
        /// The access code is made once, from an installation id made on the first run and from
        /// these two ids, and is kept encoded in the user registry.
        /// </summary>
        private const string RegKey_AccessCode = "AccessCode";
        /// <summary>
        /// Passed with the installation id to Activation.GetAccessCode only when no access code is
        /// stored yet.
        /// </summary>
        private const int EncryptionId1 = 31;
        private const int EncryptionId2 = 47;

        /// <summary>
        /// Set once in the constructor and read by both button handlers; the read-only text box
        /// shows the same value.
        /// </summary>
        private string _AccessCode;

        #region OPERATIONS

        public FormActivation()
        {
            //Form Designer
            InitializeComponent();

            // Access code of this machine
            _AccessCode = GetAccessCode();
            txtAccessCode.Text = _AccessCode;

            // Text translations
            SetTexts();
        }

        private static string GetAccessCode()
        {
            // A stored code is returned as it is, so the code stays the same across runs; only a
            // first call with nothing stored creates one.
            if (WindowsRegistry.Current.IsValueExists(RegKey_AccessCode))
                return WindowsRegistry.Current.GetValue(RegKey_AccessCode, true);

            // The installation id is a fresh GUID in its 32-hex-digit N form without hyphens; only
            // the code derived from it is stored, not the id itself.
            string accessCode = Activation.GetAccessCode(Guid.NewGuid().ToString("N"), EncryptionId1, EncryptionId2);
            // Passes the same true flag as the GetValue call above, so writing and reading go
            // through the same setting.
            WindowsRegistry.Current.SetValue(RegKey_AccessCode, accessCode, true);
            return accessCode;
        }

        protected override void SetTexts()
        {
            this.Text = Texts.Get("Fori.Forms.FormActivation.Title");
            this.lblAccessCode.Text = Texts.Get("Fori.Forms.FormActivation.AccessCode");
            this.lblName.Text = Texts.Get("Fori.Forms.FormActivation.Name");
            this.lblSurname.Text = Texts.Get("Fori.Forms.FormActivation.Surname");
            this.lblJob.Text = Texts.Get("Fori.Forms.FormActivation.Job");
            this.lblCompany.Text = Texts.Get("Fori.Forms.FormActivation.Company");
            this.lblActivityType.Text = Texts.Get("Fori.Forms.FormActivation.ActivityType");
            this.lblEmail.Text = Texts.Get("Fori.Forms.FormActivation.Email");
            this.btnSend.Text = Texts.Get("Fori.Forms.FormActivation.Send");
            this.lblRegistrationKey.Text = Texts.Get("Fori.Forms.FormActivation.RegistrationKey");
            this.btnRegister.Text = Texts.Get("Fori.Forms.FormActivation.Register");
            this.btnClose.Text = Texts.Get("StandardText.Cancel");
        }

        #region OPERATIONS: Events

        /// <summary>
        /// A service that cannot be reached gives its own message; a refusal shows the service's
        /// message as it is.
        /// </summary>
        private void btnSend_Click(object sender, EventArgs e)
        {
            try
            {
                // The fields go out as typed, untrimmed and possibly empty; nothing is checked
                // before the call.
                if (Activation.SendActivationData(_AccessCode, txtName.Text, txtSurname.Text, txtJob.Text, txtCompany.Text, txtActivityType.Text, txtEmail.Text))
                    lblMessage.Text = Texts.Get("Fori.Forms.FormActivation.RequestSent");
                else
                    lblMessage.Text = Texts.Get("Fori.Forms.FormActivation.ServiceUnreachable");
            }
            catch (RegistrationException)
            {
                lblMessage.Text = Texts.Get("Fori.Forms.FormActivation.ServiceUnreachable");
            }
            catch (Exception ex)
            {
                // RegistrationException is caught first, since C# does not compile a specific
                // catch that comes after this general one.
                lblMessage.Text = ex.Message;
            }
        }

        /// <summary>
        /// Only the key that belongs to this access code is stored; anything else is refused and
        /// nothing is written.
        /// </summary>
        private void btnRegister_Click(object sender, EventArgs e)
        {
            // A key typed with spaces or lower-case letters, such as " ab12-cd ", is checked and
            // stored as "AB12-CD".
            string registrationKey = txtRegistrationKey.Text.Trim().ToUpper();
            if (Activation.ValidateRegistrationKey(_AccessCode, registrationKey))
            {
                // Stored through SetValue<string> without the true flag the access code uses; this
                // is the entry the main form reads.
                WindowsRegistry.Current.SetValue<string>("RegistrationCode", registrationKey);
                // OK is set only here, so a caller of ShowDialog sees OK only after a key was
                // stored.
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                // The form stays open with the typed key kept, so the key can be corrected and
                // tried again.
                lblMessage.Text = Texts.Get("Fori.Forms.FormActivation.InvalidKey");
            }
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
            this.lblAccessCode = new System.Windows.Forms.Label();
            this.txtAccessCode = new System.Windows.Forms.TextBox();
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.lblSurname = new System.Windows.Forms.Label();
            this.txtSurname = new System.Windows.Forms.TextBox();
            this.lblJob = new System.Windows.Forms.Label();
            this.txtJob = new System.Windows.Forms.TextBox();
            this.lblCompany = new System.Windows.Forms.Label();
            this.txtCompany = new System.Windows.Forms.TextBox();
            this.lblActivityType = new System.Windows.Forms.Label();
            this.txtActivityType = new System.Windows.Forms.TextBox();
            this.lblEmail = new System.Windows.Forms.Label();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.lblRegistrationKey = new System.Windows.Forms.Label();
            this.txtRegistrationKey = new System.Windows.Forms.TextBox();
            this.btnRegister = new System.Windows.Forms.Button();
            this.lblMessage = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labels and text boxes, one row each
            // 
            System.Windows.Forms.Control[] rows = new System.Windows.Forms.Control[] {
            this.lblAccessCode, this.txtAccessCode,
            this.lblName, this.txtName,
            this.lblSurname, this.txtSurname,
            this.lblJob, this.txtJob,
            this.lblCompany, this.txtCompany,
            this.lblActivityType, this.txtActivityType,
            this.lblEmail, this.txtEmail};
            for (int i = 0; i < rows.Length; i += 2)
            {
                rows[i].Location = new System.Drawing.Point(12, 15 + i / 2 * 28);
                rows[i].Size = new System.Drawing.Size(150, 20);
                rows[i + 1].Location = new System.Drawing.Point(170, 12 + i / 2 * 28);
                rows[i + 1].Size = new System.Drawing.Size(300, 20);
            }
            this.txtAccessCode.ReadOnly = true;
            // 
            // btnSend
            // 
            this.btnSend.Location = new System.Drawing.Point(170, 208);
            this.btnSend.Size = new System.Drawing.Size(300, 25);
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // lblRegistrationKey / txtRegistrationKey
            // 
            this.lblRegistrationKey.Location = new System.Drawing.Point(12, 253);
            this.lblRegistrationKey.Size = new System.Drawing.Size(150, 20);
            this.txtRegistrationKey.Location = new System.Drawing.Point(170, 250);
            this.txtRegistrationKey.Size = new System.Drawing.Size(300, 20);
            // 
            // btnRegister
            // 
            this.btnRegister.Location = new System.Drawing.Point(170, 278);
            this.btnRegister.Size = new System.Drawing.Size(300, 25);
            this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 315);
            this.lblMessage.Size = new System.Drawing.Size(458, 40);
            this.lblMessage.ForeColor = System.Drawing.Color.DarkRed;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(370, 362);
            this.btnClose.Size = new System.Drawing.Size(100, 25);
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // FormActivation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(484, 399);
            this.Controls.AddRange(rows);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.lblRegistrationKey);
            this.Controls.Add(this.txtRegistrationKey);
            this.Controls.Add(this.btnRegister);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormActivation";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblAccessCode;
        /// <summary>
        /// Made read-only in InitializeComponent, so the user can select and copy the code but not
        /// change it.
        /// </summary>
        private System.Windows.Forms.TextBox txtAccessCode;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label lblSurname;
        private System.Windows.Forms.TextBox txtSurname;
        private System.Windows.Forms.Label lblJob;
        private System.Windows.Forms.TextBox txtJob;
        private System.Windows.Forms.Label lblCompany;
        private System.Windows.Forms.TextBox txtCompany;
        private System.Windows.Forms.Label lblActivityType;
        private System.Windows.Forms.TextBox txtActivityType;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.TextBox txtEmail;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.Label lblRegistrationKey;
        private System.Windows.Forms.TextBox txtRegistrationKey;
        private System.Windows.Forms.Button btnRegister;
        /// <summary>
        /// Both handlers write their result here, so each new result replaces the last.
        /// </summary>
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Button btnClose;

        #endregion
    }
}
