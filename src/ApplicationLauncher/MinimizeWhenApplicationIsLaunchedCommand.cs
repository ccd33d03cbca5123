/*
 * Creates a command whose one handler runs the form's MinimizeWhenApplicationIsLaunched method,
 * with an availability check that always reports the command as enabled.
 */
using Nokia.CareSuite.WinForms.Views;
using Nokia.CareSuite.Framework;
using Nokia.CareSuite.Properties;

namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Minimizes ApplicationLauncherMainframe when particular application is launched.
    /// </summary>
    public class MinimizeWhenApplicationIsLaunchedCommand : Command
    {
        public MinimizeWhenApplicationIsLaunchedCommand(ApplicationLauncherMainframe form)
            : base(CommandStrings.MinimizeWhenApplicationIsLaunched, false)
        {
            AddHandler(new CommandHandler(form.MinimizeWhenApplicationIsLaunched, () => true));
        }
    }
}
