// Replacement for the launcher framework's preference editors: the view, controller and model
// bases, and the registry of the application's editors that the preferences dialog shows.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Nokia.CareSuite.Framework.Preferences.Editing;
using Nokia.CareSuite.Framework.Service.ServiceManagement;

namespace Nokia.CareSuite.Framework.Preferences
{
    /// <summary>
    /// Names the controller and view types of one preference editor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public class CareSuitePreferencesAttribute : Attribute
    {
        public Type ControllerType { get; set; }

        public Type ViewType { get; set; }

        /// <summary>
        /// Gets or sets whether the controller is built with the service manager too.
        /// </summary>
        public bool ConstructWithServiceManager { get; set; }
    }

    /// <summary>
    /// Keeps the application's preference editors and builds their views.
    /// </summary>
    public static class PreferenceEditViewInstantiator
    {
        private static readonly List<CareSuitePreferencesAttribute> s_Editors = new List<CareSuitePreferencesAttribute>();

        /// <summary>
        /// Sets the service manager handed to controllers that ask for it.
        /// </summary>
        public static ServiceManager ServiceManager { get; set; }

        /// <summary>
        /// Adds an editor, unless one with the same view is already there.
        /// </summary>
        public static void AddApplicationPreferenceEditorAttributes(CareSuitePreferencesAttribute editor)
        {
            if (!s_Editors.Exists(e => e.ViewType == editor.ViewType))
            {
                s_Editors.Add(editor);
            }
        }

        /// <summary>
        /// Builds the view of each editor: the controller with the preferences manager (and the
        /// service manager when asked), the view with the controller.
        /// </summary>
        internal static List<PreferenceEditView> CreateViews(ComponentPreferencesManager manager)
        {
            var views = new List<PreferenceEditView>();
            foreach (CareSuitePreferencesAttribute editor in s_Editors)
            {
                object controller = editor.ConstructWithServiceManager
                    ? Activator.CreateInstance(editor.ControllerType, manager, ServiceManager)
                    : Activator.CreateInstance(editor.ControllerType, manager);
                views.Add((PreferenceEditView)Activator.CreateInstance(editor.ViewType, controller));
            }
            return views;
        }
    }

    /// <summary>
    /// Base of the views shown in the preferences dialog.
    /// </summary>
    public class PreferenceEditView : UserControl
    {
        public PreferenceEditView()
        {
        }

        public PreferenceEditView(PreferenceEditViewController controller)
        {
            Controller = controller;
        }

        /// <summary>
        /// Raised when the view's data changes.
        /// </summary>
        public event EventHandler DataChanged;

        public PreferenceEditViewController Controller { get; private set; }

        /// <summary>
        /// Shows the model's values.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Subscribes to the model.
        /// </summary>
        public virtual void Register()
        {
        }

        /// <summary>
        /// Unsubscribes from the model.
        /// </summary>
        public virtual void Unregister()
        {
        }

        protected void FireDataChangedEvent()
        {
            EventHandler handler = DataChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}

namespace Nokia.CareSuite.Framework.Preferences.Editing
{
    /// <summary>
    /// Base of the controllers of preference editors.
    /// </summary>
    public class PreferenceEditViewController
    {
        public PreferenceEditViewController(ComponentPreferencesManager manager, ServiceManager serviceManager)
        {
            ServiceManager = serviceManager;
        }

        public ServiceManager ServiceManager { get; private set; }

        public PreferenceEditViewModel Model { get; protected set; }
    }

    /// <summary>
    /// Base of the models of preference editors.
    /// </summary>
    public abstract class PreferenceEditViewModel
    {
        protected PreferenceEditViewModel(ComponentPreferencesManager manager)
        {
        }

        public event EventHandler<EventArgs> DataChanged;

        public event EventHandler<PreferenceDataValidationErrorEventArgs> ValidationFailed;

        /// <summary>
        /// Stores the edited values.
        /// </summary>
        public abstract void SavePreferences();

        /// <summary>
        /// Drops the edited values.
        /// </summary>
        public abstract void CancelChanges();

        /// <summary>
        /// Checks the edited values, raising ValidationFailed for the first fault.
        /// </summary>
        public abstract bool Validate();

        protected void FireDataChangedEvent()
        {
            EventHandler<EventArgs> handler = DataChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void FireValidationFailedEvent(PreferenceDataValidationErrorEventArgs e)
        {
            EventHandler<PreferenceDataValidationErrorEventArgs> handler = ValidationFailed;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    /// <summary>
    /// Tells why preference data is not valid.
    /// </summary>
    public class PreferenceDataValidationErrorEventArgs : EventArgs
    {
        public PreferenceDataValidationErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
