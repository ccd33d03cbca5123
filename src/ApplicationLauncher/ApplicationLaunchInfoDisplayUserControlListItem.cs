using System;
using System.Windows.Forms;
using Nokia.CareSuite.Framework.Diagnostics;
using Nokia.CareSuite.ApplicationLauncher.Shell32;
using System.IO;
using Nokia.CareSuite.ApplicationLauncher.Shell32.ShellLinkCreator;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// This class represents an application launch item user control list item.
    /// </summary>
    /// <remarks>
    /// This class inherits the <see cref="Nokia.CareSuite.WinForms.Controls.UserControlListItem"/> class.
    /// </remarks>
    public sealed class ApplicationLaunchInfoDisplayUserControlListItem : Nokia.CareSuite.WinForms.Controls.UserControlListItem
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="ApplicationLaunchInfoDisplayUserControlListItem"/>.
        /// </summary>
        /// <param name="control">An application launch info user control, that should be hold by
        /// this list item item.</param>
        /// <remarks>
        /// The parameter <paramref name="control"/> cannot be null and it should be an instance of
        /// <see cref="Nokia.CareSuite.ApplicationLauncher.ApplicationLaunchInfoDisplay"/>.
        /// </remarks>
        public ApplicationLaunchInfoDisplayUserControlListItem(ApplicationLaunchInfoDisplay control)
            : base(control)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets/Sets the hold control.
        /// </summary>
        /// <remarks>
        /// The hold control should be an instance of
        /// <see cref="Nokia.CareSuite.ApplicationLauncher.ApplicationLaunchInfoDisplay"/>.
        /// </remarks>
        public new ApplicationLaunchInfoDisplay Control
        {
            // The cast throws InvalidCastException if the base holds any other control type, so
            // the setter must only be given an ApplicationLaunchInfoDisplay.
            get { return (ApplicationLaunchInfoDisplay)base.Control; }
            set { base.Control = value; }
        }
        #endregion

        #region Override methods
        /// <summary>
        /// Handles the MouseDown events.
        /// </summary>
        /// <param name="ea">Mouse event information.</param>
        protected override void OnMouseDown(MouseEventArgs ea)
        {
            try
            {
                base.OnMouseDown(ea);
            }
            catch (Exception ex)
            {
                // Errors are traced and swallowed so a failure in the base handler never escapes
                // into the Windows Forms message loop.
                CareSuiteTracer<ApplicationLaunchInfoDisplayUserControlListItem>.WriteError(ex, "An error occured on mouse down.");
            }
        }

        /// <summary>
        /// Handles the MouseUp events.
        /// </summary>
        /// <param name="ea">Mouse event information.</param>
        protected override void OnMouseUp(MouseEventArgs ea)
        {
            try
            {
                base.OnMouseUp(ea);
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLaunchInfoDisplayUserControlListItem>.WriteError(ex, "An error occured on mouse up.");
            }
        }

        /// <summary>
        /// Handles the OnItemDrag events.
        /// </summary>
        /// <param name="ea">Mouse event information.</param>
        protected override void OnItemDrag(MouseEventArgs ea)
        {
            // The base drag handling runs first and outside the try, so an exception from it is
            // not caught here.
            base.OnItemDrag(ea);
            try
            {
                // Write the application's shortcut into a stream.
                WinStream linkStream = new WinStream();
                // The shortcut is re-saved through IShellLink into an in-memory stream so the drop
                // target receives the link bytes rather than a path to the original file.
                ShellLink shellLink = new ShellLink();
                shellLink.Load(Control.ApplicationInfo.Shortcut);
                shellLink.Save(linkStream);

                // Describe the dragged shortcut file.
                ulong fileSize = (ulong)linkStream.Length;
                string fileName = Path.GetFileName(Control.ApplicationInfo.Shortcut);
                FileDescriptor descriptor = new FileDescriptor(fileName, fileSize, DateTime.Now, false, true);
                FileGroupDescriptor groupDescriptor = new FileGroupDescriptor(new FileDescriptor[] { descriptor });

                DataObject dataObject = new DataObject();
                // FileGroupDescriptorW and FileContents together form the shell's virtual-file
                // drag format; the W form carries Unicode file names.
                dataObject.SetData("FileGroupDescriptorW", new MemoryStream(groupDescriptor.ToArray()));
                dataObject.SetData("FileContents", linkStream);
                // Only Link is offered, so the drop target creates a shortcut and cannot move the
                // original shortcut file.
                Control.DoDragDrop(dataObject, DragDropEffects.Link);
            }
            catch (Exception ex)
            {
                CareSuiteTracer<ApplicationLaunchInfoDisplayUserControlListItem>.WriteError(ex, "An error occured on item drag.");
            }
        }
        #endregion
    }
}
