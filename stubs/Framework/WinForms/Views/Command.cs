// Replacement for the launcher framework's commands: a command runs its own handlers and those
// that command binders registered under its name; a trigger runs it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Nokia.CareSuite.WinForms.Views
{
    /// <summary>
    /// Tells whether a command can run.
    /// </summary>
    public delegate bool CanExecuteDelegate();

    /// <summary>
    /// An action and the check whether it can run.
    /// </summary>
    public class CommandHandler
    {
        private readonly Action m_Execute;
        private readonly CanExecuteDelegate m_CanExecute;

        public CommandHandler(Action execute, CanExecuteDelegate canExecute)
        {
            m_Execute = execute;
            m_CanExecute = canExecute;
        }

        internal void Execute()
        {
            if (m_CanExecute == null || m_CanExecute())
            {
                m_Execute();
            }
        }
    }

    /// <summary>
    /// A named command.
    /// </summary>
    public class Command
    {
        private readonly List<CommandHandler> m_Handlers = new List<CommandHandler>();

        public Command(string name, bool checkable)
        {
            Name = name;
            CommandTriggers = new CommandTriggerCollection(this);
        }

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the triggers that run the command.
        /// </summary>
        public CommandTriggerCollection CommandTriggers { get; private set; }

        /// <summary>
        /// Adds a handler of the command.
        /// </summary>
        public void AddHandler(CommandHandler handler)
        {
            m_Handlers.Add(handler);
        }

        /// <summary>
        /// Runs the command's handlers and those that binders registered under its name.
        /// </summary>
        public void Execute()
        {
            var handlers = new List<CommandHandler>(m_Handlers);
            handlers.AddRange(CommandBinder.GetHandlers(Name));
            foreach (CommandHandler handler in handlers)
            {
                handler.Execute();
            }
        }
    }

    /// <summary>
    /// Runs a command.
    /// </summary>
    public abstract class CommandTrigger
    {
        /// <summary>
        /// Gets the command the trigger runs.
        /// </summary>
        public Command Command { get; internal set; }

        protected void Fire()
        {
            if (Command != null)
            {
                Command.Execute();
            }
        }
    }

    /// <summary>
    /// The triggers of a command.
    /// </summary>
    public class CommandTriggerCollection : Collection<CommandTrigger>
    {
        private readonly Command m_Command;

        internal CommandTriggerCollection(Command command)
        {
            m_Command = command;
        }

        protected override void InsertItem(int index, CommandTrigger item)
        {
            item.Command = m_Command;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// Runs its command when the menu item is clicked.
    /// </summary>
    public class ToolStripMenuItemCommandTrigger : CommandTrigger
    {
        public ToolStripMenuItemCommandTrigger(ToolStripMenuItem menuItem)
        {
            menuItem.Click += (sender, e) => Fire();
        }
    }

    /// <summary>
    /// The commands of the application by name; adding a name again replaces the command.
    /// </summary>
    public static class CommandRepository
    {
        private static readonly Dictionary<string, Command> s_Commands = new Dictionary<string, Command>();

        public static void AddCommand(Command command)
        {
            lock (s_Commands)
            {
                s_Commands[command.Name] = command;
            }
        }

        /// <summary>
        /// Gets the command with the name, or null.
        /// </summary>
        public static Command GetCommand(string name)
        {
            lock (s_Commands)
            {
                Command command;
                return s_Commands.TryGetValue(name, out command) ? command : null;
            }
        }
    }

    /// <summary>
    /// Registers a control's handlers of named commands, for as long as the control lives.
    /// </summary>
    public class CommandBinder
    {
        private static readonly List<CommandBinder> s_Binders = new List<CommandBinder>();
        private readonly Dictionary<string, List<CommandHandler>> m_Handlers = new Dictionary<string, List<CommandHandler>>();

        public CommandBinder(Control owner)
        {
            lock (s_Binders)
            {
                s_Binders.Add(this);
            }
            owner.Disposed += (sender, e) =>
            {
                lock (s_Binders)
                {
                    s_Binders.Remove(this);
                }
            };
        }

        public string Name { get; set; }

        /// <summary>
        /// Registers the handler of the command with the name.
        /// </summary>
        public void RegisterHandler(string commandName, CommandHandler handler)
        {
            List<CommandHandler> handlers;
            if (!m_Handlers.TryGetValue(commandName, out handlers))
            {
                handlers = new List<CommandHandler>();
                m_Handlers.Add(commandName, handlers);
            }
            handlers.Add(handler);
        }

        internal static List<CommandHandler> GetHandlers(string commandName)
        {
            var result = new List<CommandHandler>();
            lock (s_Binders)
            {
                foreach (CommandBinder binder in s_Binders)
                {
                    List<CommandHandler> handlers;
                    if (binder.m_Handlers.TryGetValue(commandName, out handlers))
                    {
                        result.AddRange(handlers);
                    }
                }
            }
            return result;
        }
    }
}
