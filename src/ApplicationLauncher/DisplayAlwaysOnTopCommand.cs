/*
 * Wires a command to the form's DisplayAlwaysOnTop method through a single handler whose
 * availability check always returns true.
 */
using Nokia.CareSuite.WinForms.Views;
using Nokia.CareSuite.Framework;
using Nokia.CareSuite.Properties;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    ///  Displays ApplicationLauncherMainframe always on top
    /// </summary>
    public class DisplayAlwaysOnTopCommand : Command
    {
        public DisplayAlwaysOnTopCommand(ApplicationLauncherMainframe form)
            : base(CommandStrings.DisplayAlwaysOnTop, false)
        {
            AddHandler(new CommandHandler(form.DisplayAlwaysOnTop, () => true));
        }
    }
}
