using EvlaFen.Common;
using EvlaFen.UI.Controls;
using System;
using System.Windows.Forms;

namespace EvlaFen.UI
{
    /// <summary>
    /// Base of the program's forms: the theme colours and the language switch. The constructor
    /// calls no virtual member; derived forms call SetTexts and SetLanguageMenuItems after their
    /// InitializeComponent.
    /// </summary>
    public class EvlaFenForm : Form
    {
        #region OPERATIONS

        /// <summary>
        /// Captions from Texts, in the current language.
        /// </summary>
        protected virtual void SetTexts()
        {
        }

        /// <summary>
        /// Check marks of the language menu.
        /// </summary>
        protected virtual void SetLanguageMenuItems()
        {
        }

        /// <summary>
        /// Switches the texts to the language and keeps the choice for the next start, then
        /// translates this form, its language menu and its navigator again.
        /// </summary>
        protected void ChangeUiLanguage(UiLanguageTypes language)
        {
            Languages.SetLanguage(language == UiLanguageTypes.Italian ? "it-IT" : "en-US");

            SetTexts();
            SetLanguageMenuItems();
            Navigator?.SetTexts();
        }

        /// <summary>
        /// The theme colours are applied when the form is shown, once the derived form has set
        /// up its controls.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            BackColor = Themes.CurrentTheme.BackgroundColor;
            ForeColor = Themes.CurrentTheme.FontColor;
            base.OnLoad(e);
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The navigator the form hosts, if any.
        /// </summary>
        protected virtual CtrNavigator Navigator { get { return null; } }

        #endregion
    }
}
