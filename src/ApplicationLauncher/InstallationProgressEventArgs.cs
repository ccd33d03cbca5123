using System;


namespace Nokia.CareSuite.ApplicationLauncher
{
    /// <summary>
    /// Arguments for ApplicationUpdateInstaller.InstallationProgressArgs event.
    /// </summary>
    public sealed class InstallationProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; private set; }

        /// <summary>
        /// Gets the index of the step completed.
        /// </summary>
        /// <value>The index of the step completed.</value>
        public int SoFar { get; private set; }

        /// <summary>
        /// Gets the total.
        /// </summary>
        /// <value>The total.</value>
        public int Total { get; private set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public ProgressType Type { get; private set; }

        /// <summary>
        /// Restart stays false unless the five-argument constructor is used.
        /// </summary>
        public bool Restart { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationProgressEventArgs"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="soFar">The completed steps.</param>
        /// <param name="total">The total steps number.</param>
        /// <param name="type">The type.</param>
        public InstallationProgressEventArgs(string message, int soFar, int total, ProgressType type)
        {
            // Nothing is validated: soFar and total are stored as given. Total can be zero, so a
            // percentage needs a guard; soFar 3 of total 4 gives 75.
            this.Message = message;
            this.SoFar = soFar;
            this.Total = total;
            this.Type = type;
            this.Restart = false;
        }

     
        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationProgressEventArgs"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="soFar">The completed steps.</param>
        /// <param name="total">The total steps number.</param>
        /// <param name="type">The type.</param>
        /// <param name="restart">The restart message flag.</param>
        public InstallationProgressEventArgs(string message,int soFar,int total,ProgressType type,bool restart):this(message,soFar,total,type)
        {
            // The chained constructor first sets Restart to false, and this line then overwrites
            // it.
            this.Restart = restart;
        }
    }
}
