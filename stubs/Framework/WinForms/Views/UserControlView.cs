// Replacement for the launcher framework's base of views.
using System.Windows.Forms;

namespace Nokia.CareSuite.WinForms.Views
{
    /// <summary>
    /// Base of the user controls that show a view.
    /// </summary>
    public class UserControlView : UserControl
    {
    }
}
