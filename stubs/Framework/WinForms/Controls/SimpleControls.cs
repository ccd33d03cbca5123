// Replacement for the launcher framework's themed standard controls, menu renderers and display
// helpers.
using System.Drawing;
using System.Windows.Forms;

namespace Nokia.CareSuite.WinForms.Controls
{
    /// <summary>
    /// A label in the application's font.
    /// </summary>
    public class CareSuiteLabel : Label
    {
    }

    /// <summary>
    /// A text box that takes digits only.
    /// </summary>
    public class NumericTextBox : TextBox
    {
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }
    }

    /// <summary>
    /// A radio button whose look comes from an adapter.
    /// </summary>
    public class CareSuiteRadioButton : RadioButton
    {
        private CareSuiteRadioButtonAdapter m_Adapter;

        /// <summary>
        /// Sets the adapter that styles the button.
        /// </summary>
        public CareSuiteRadioButtonAdapter Adapter
        {
            get { return m_Adapter; }
            set
            {
                m_Adapter = value;
                if (m_Adapter != null)
                {
                    m_Adapter.Apply(this);
                }
            }
        }
    }

    /// <summary>
    /// Styles radio buttons.
    /// </summary>
    public class CareSuiteRadioButtonAdapter
    {
        private static readonly CareSuiteRadioButtonAdapter s_Instance = new CareSuiteRadioButtonAdapter();

        public static CareSuiteRadioButtonAdapter Instance
        {
            get { return s_Instance; }
        }

        internal void Apply(RadioButton button)
        {
            button.ForeColor = Color.FromArgb(59, 60, 60);
            button.FlatStyle = FlatStyle.Standard;
        }
    }

    /// <summary>
    /// Draws menu strips in the application's dark colours.
    /// </summary>
    public class CareSuiteMenuStripRenderer : ToolStripProfessionalRenderer
    {
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            e.TextColor = e.Item.IsOnDropDown ? SystemColors.ControlText : Color.White;
            base.OnRenderItemText(e);
        }
    }

    /// <summary>
    /// Draws status strips without borders.
    /// </summary>
    public class CareSuiteStatusStripRenderer : ToolStripProfessionalRenderer
    {
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
    }

    /// <summary>
    /// Display helpers.
    /// </summary>
    public static class DisplayUtils
    {
        /// <summary>
        /// Window messages about the display.
        /// </summary>
        public enum WindowMessage
        {
            WM_DISPLAYCHANGE = 0x007E
        }
    }
}
