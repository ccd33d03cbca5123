// Replacement for the launcher framework's gradient table layout panel.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Nokia.CareSuite.WinForms.Controls
{
    /// <summary>
    /// A table layout panel painted with a gradient and an optional border, in other colours when
    /// selected.
    /// </summary>
    public class GradientTableLayoutPanel : TableLayoutPanel
    {
        private bool m_Selected;

        public GradientTableLayoutPanel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColorGradientStart = Color.White;
            BackColorGradientEnd = Color.White;
            BackColorGradientStartSelected = Color.White;
            BackColorGradientEndSelected = Color.White;
            BorderColor = Color.Gray;
            BorderColorSelected = Color.Black;
            LinearGradientMode = LinearGradientMode.Vertical;
        }

        public Color BackColorGradientStart { get; set; }

        public Color BackColorGradientEnd { get; set; }

        public Color BackColorGradientStartSelected { get; set; }

        public Color BackColorGradientEndSelected { get; set; }

        public Color BorderColor { get; set; }

        public Color BorderColorSelected { get; set; }

        public bool DrawBorder { get; set; }

        public LinearGradientMode LinearGradientMode { get; set; }

        /// <summary>
        /// Gets or sets whether the panel is drawn in its selected colours.
        /// </summary>
        public bool Selected
        {
            get { return m_Selected; }
            set
            {
                m_Selected = value;
                Invalidate();
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Rectangle area = ClientRectangle;
            if (area.Width <= 0 || area.Height <= 0)
            {
                return;
            }
            using (var brush = new LinearGradientBrush(area,
                m_Selected ? BackColorGradientStartSelected : BackColorGradientStart,
                m_Selected ? BackColorGradientEndSelected : BackColorGradientEnd,
                LinearGradientMode))
            {
                e.Graphics.FillRectangle(brush, area);
            }
            if (DrawBorder)
            {
                using (var pen = new Pen(m_Selected ? BorderColorSelected : BorderColor))
                {
                    e.Graphics.DrawRectangle(pen, 0, 0, area.Width - 1, area.Height - 1);
                }
            }
        }
    }
}
