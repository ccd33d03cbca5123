/*
 * Defines a command with one handler that calls the form's SetHideWhenMinimized method, and its
 * availability check always returns true.
 */
using Nokia.CareSuite.WinForms.Views;
using Nokia.CareSuite.Framework;
using Nokia.CareSuite.Properties;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Sets ApplicationLauncherMainframe hidden when it's minimized
    /// </summary>
    public class ToggleHideWhenMinimizedCommand : Command
    {
        public ToggleHideWhenMinimizedCommand(ApplicationLauncherMainframe form)
            : base(CommandStrings.ToggleHideWhenMinimized, false)
        {
            AddHandler(new CommandHandler(form.SetHideWhenMinimized, () => true));
        }
    }
}
