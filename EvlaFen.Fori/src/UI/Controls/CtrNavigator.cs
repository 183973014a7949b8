using System.Windows.Forms;

namespace EvlaFen.UI.Controls
{
    /// <summary>
    /// Base of the navigators a form hosts: they translate their own captions.
    /// </summary>
    public class CtrNavigator : UserControl
    {
        /// <summary>
        /// Captions from Texts, in the current language.
        /// </summary>
        public virtual void SetTexts()
        {
        }
    }
}
