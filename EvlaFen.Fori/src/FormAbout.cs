/*
 * Shows an about dialog whose labels come from the translation table and whose list holds messages
 * read from the broadcast service. The constructor builds the controls first, then reads the
 * broadcast, then sets the texts, so every control exists before it is filled; the close button
 * only closes the form.
 */
using EvlaFen.Common;
using EvlaFen.UI;
using System;
using System.Windows.Forms;

namespace EvlaFen.Fori
{
    /// <summary>
    /// About box: the program's name and version, and the messages the registration service
    /// broadcasts for this version and language.
    /// </summary>
    public class FormAbout : EvlaFenForm
    {
        /// <summary>
        /// The program the box is about.
        /// </summary>
        public enum AppTypes
        {
            Fori,
        }

        /// <summary>
        /// Kept from the constructor argument; Fori is the only value the enum offers.
        /// </summary>
        private AppTypes _AppType;

        #region OPERATIONS

        public FormAbout(AppTypes appType)
        {
            _AppType = appType;

            //Form Designer
            InitializeComponent();

            // Broadcast messages
            Broadcasting broadcasting = new Broadcasting(new TimeSpan(0, 0, 20));
            // ReadBroadcast runs inside the constructor, so the dialog cannot open until it
            // returns; the 20-second TimeSpan above is what Broadcasting is given for it.
            broadcasting.ReadBroadcast();
            // Messages is read only after ReadBroadcast, and the list shows the items in the
            // array's order.
            lstMessages.Items.AddRange(broadcasting.Messages);

            // Text translations
            SetTexts();
        }

        protected override void SetTexts()
        {
            this.Text = Texts.Get("Fori.Forms.FormAbout.Title");
            // The product label reuses the main form's title text, so both show the same name.
            this.lblProduct.Text = Texts.Get("Fori.Forms.Form1.Title");
            // Argument 0 is Version.Current.Number and argument 1 its Code, so the translated
            // format string decides where each appears.
            this.lblVersion.Text = string.Format(Texts.Get("Fori.Forms.FormAbout.Version"), Common.Version.Current.Number, Common.Version.Current.Code);
            this.lblMessages.Text = Texts.Get("Fori.Forms.FormAbout.Messages");
            // The close button carries the shared OK text, though its handler only closes the
            // form.
            this.btnClose.Text = Texts.Get("StandardText.Ok");
        }

        #region OPERATIONS: Events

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
            this.lblProduct = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblMessages = new System.Windows.Forms.Label();
            this.lstMessages = new System.Windows.Forms.ListBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProduct
            // 
            this.lblProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Bold);
            this.lblProduct.Location = new System.Drawing.Point(12, 12);
            this.lblProduct.Size = new System.Drawing.Size(400, 28);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(12, 45);
            this.lblVersion.Size = new System.Drawing.Size(400, 20);
            // 
            // lblMessages
            // 
            this.lblMessages.Location = new System.Drawing.Point(12, 75);
            this.lblMessages.Size = new System.Drawing.Size(400, 20);
            // 
            // lstMessages
            // 
            this.lstMessages.Location = new System.Drawing.Point(12, 98);
            this.lstMessages.Size = new System.Drawing.Size(400, 95);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(312, 203);
            this.btnClose.Size = new System.Drawing.Size(100, 25);
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // FormAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 240);
            this.Controls.Add(this.lblProduct);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblMessages);
            this.Controls.Add(this.lstMessages);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAbout";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblProduct;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblMessages;
        private System.Windows.Forms.ListBox lstMessages;
        private System.Windows.Forms.Button btnClose;

        #endregion
    }
}
