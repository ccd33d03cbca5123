// Replacement for the launcher framework's list of user controls: a scrolling stack of items that
// reports the mouse and keys of each item's control, its child controls included.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Nokia.CareSuite.WinForms.Controls
{
    /// <summary>
    /// A vertical, scrolling list of controls.
    /// </summary>
    public class UserControlList : Panel
    {
        public UserControlList()
        {
            AutoScroll = true;
            Items = new UserControlListItemCollection(this);
        }

        /// <summary>
        /// Gets the items, shown top down in the order they were added.
        /// </summary>
        public UserControlListItemCollection Items { get; private set; }
    }

    /// <summary>
    /// The items of a <see cref="UserControlList"/>.
    /// </summary>
    public class UserControlListItemCollection : Collection<UserControlListItem>
    {
        private readonly UserControlList m_Owner;

        internal UserControlListItemCollection(UserControlList owner)
        {
            m_Owner = owner;
        }

        protected override void InsertItem(int index, UserControlListItem item)
        {
            base.InsertItem(index, item);
            item.Control.Dock = DockStyle.Top;
            m_Owner.Controls.Add(item.Control);
            // A docked control added later is laid out first, so each one goes to the front to keep
            // the items top down in their order.
            item.Control.BringToFront();
        }
    }

    /// <summary>
    /// One item of a <see cref="UserControlList"/>: raises the events of its control and of the
    /// control's children with itself as the sender, and starts a drag when the pointer moves past
    /// the drag size with the button down.
    /// </summary>
    public class UserControlListItem
    {
        private Control m_Control;
        private Rectangle m_DragBox = Rectangle.Empty;

        public UserControlListItem(Control control)
        {
            Control = control;
        }

        public event EventHandler MouseEnter;

        public event EventHandler MouseLeave;

        public event EventHandler Click;

        public event EventHandler DoubleClick;

        public event KeyEventHandler KeyDown;

        /// <summary>
        /// Gets or sets the control of the item.
        /// </summary>
        public Control Control
        {
            get { return m_Control; }
            set
            {
                if (m_Control != null)
                {
                    Unhook(m_Control);
                }
                m_Control = value;
                if (m_Control != null)
                {
                    Hook(m_Control);
                }
            }
        }

        protected virtual void OnMouseDown(MouseEventArgs e)
        {
            Size dragSize = SystemInformation.DragSize;
            m_DragBox = e.Button == MouseButtons.Left
                ? new Rectangle(e.X - dragSize.Width / 2, e.Y - dragSize.Height / 2, dragSize.Width, dragSize.Height)
                : Rectangle.Empty;
        }

        protected virtual void OnMouseUp(MouseEventArgs e)
        {
            m_DragBox = Rectangle.Empty;
        }

        protected virtual void OnItemDrag(MouseEventArgs e)
        {
        }

        private void Hook(Control control)
        {
            control.MouseEnter += OnControlMouseEnter;
            control.MouseLeave += OnControlMouseLeave;
            control.Click += OnControlClick;
            control.DoubleClick += OnControlDoubleClick;
            control.KeyDown += OnControlKeyDown;
            control.MouseDown += OnControlMouseDown;
            control.MouseUp += OnControlMouseUp;
            control.MouseMove += OnControlMouseMove;
            control.ControlAdded += OnControlAdded;
            foreach (Control child in control.Controls)
            {
                Hook(child);
            }
        }

        private void Unhook(Control control)
        {
            control.MouseEnter -= OnControlMouseEnter;
            control.MouseLeave -= OnControlMouseLeave;
            control.Click -= OnControlClick;
            control.DoubleClick -= OnControlDoubleClick;
            control.KeyDown -= OnControlKeyDown;
            control.MouseDown -= OnControlMouseDown;
            control.MouseUp -= OnControlMouseUp;
            control.MouseMove -= OnControlMouseMove;
            control.ControlAdded -= OnControlAdded;
            foreach (Control child in control.Controls)
            {
                Unhook(child);
            }
        }

        private void OnControlAdded(object sender, ControlEventArgs e)
        {
            Hook(e.Control);
        }

        private static void Raise(EventHandler handler, object sender)
        {
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }

        private void OnControlMouseEnter(object sender, EventArgs e)
        {
            Raise(MouseEnter, this);
        }

        private void OnControlMouseLeave(object sender, EventArgs e)
        {
            // Moving onto a child control leaves the parent; only leaving the item counts.
            if (!m_Control.ClientRectangle.Contains(m_Control.PointToClient(Cursor.Position)))
            {
                Raise(MouseLeave, this);
            }
        }

        private void OnControlClick(object sender, EventArgs e)
        {
            Raise(Click, this);
        }

        private void OnControlDoubleClick(object sender, EventArgs e)
        {
            Raise(DoubleClick, this);
        }

        private void OnControlKeyDown(object sender, KeyEventArgs e)
        {
            KeyEventHandler handler = KeyDown;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnControlMouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(ToItem(sender, e));
        }

        private void OnControlMouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(ToItem(sender, e));
        }

        private void OnControlMouseMove(object sender, MouseEventArgs e)
        {
            MouseEventArgs itemArgs = ToItem(sender, e);
            if (e.Button == MouseButtons.Left && m_DragBox != Rectangle.Empty && !m_DragBox.Contains(itemArgs.X, itemArgs.Y))
            {
                m_DragBox = Rectangle.Empty;
                OnItemDrag(itemArgs);
            }
        }

        /// <summary>
        /// Gives the mouse position relative to the item's control.
        /// </summary>
        private MouseEventArgs ToItem(object sender, MouseEventArgs e)
        {
            var source = (Control)sender;
            Point point = source == m_Control ? e.Location : m_Control.PointToClient(source.PointToScreen(e.Location));
            return new MouseEventArgs(e.Button, e.Clicks, point.X, point.Y, e.Delta);
        }
    }
}
