// Replacement for the launcher framework's standard menu commands.
using System.Windows.Forms;
using Nokia.CareSuite.WinForms.Views;

namespace Nokia.CareSuite.ApplicationUI
{
    /// <summary>
    /// File > Preferences; the mainframe's binder registers the handler under the same name.
    /// </summary>
    public class OpenPreferencesCommand : Command
    {
        public OpenPreferencesCommand()
            : base("File.Preferences", false)
        {
        }
    }

    /// <summary>
    /// File > Exit: closes the form.
    /// </summary>
    public class ApplicationExitCommand : Command
    {
        public ApplicationExitCommand(Form form)
            : base("File.Exit", false)
        {
            AddHandler(new CommandHandler(form.Close, () => true));
        }
    }

    /// <summary>
    /// Help > About: shows the about dialog of the mainframe.
    /// </summary>
    public class ApplicationAboutCommand : Command
    {
        public ApplicationAboutCommand(Mainframe mainframe)
            : base("Help.About", false)
        {
            AddHandler(new CommandHandler(mainframe.ShowAbout, () => true));
        }
    }
}
