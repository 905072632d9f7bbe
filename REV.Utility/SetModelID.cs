namespace REV.Utility
{
    using System.Collections.Generic;

    using Unity;

    using NLog;

    /// <summary>
    /// Command for setting the model id; it currently performs no action.
    /// </summary>
    internal class SetModelID : ICommandLineApplication
    {
        #region Public Properties

        /// <summary>Gets the instructions to execute the commands.</summary>
        string ICommandLineApplication.Instructions
        {
            get
            {
                // An empty instruction string, as in SpectralCompiler.
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        [Dependency]
        public Logger Logger { get; set; }

        /// <summary>
        /// Gets or sets the unity dependency injection container service locator.
        /// </summary>
        [Dependency]
        public UnityContainer UnityContainer { get; set; }

        #endregion

        #region Public methods

        /// <summary>Runs the command class</summary>
        /// <param name="tokens">Command tokens</param>
        /// <returns>Non-zero upon failure </returns>
        int ICommandLineApplication.Run(Dictionary<string, string> tokens)
        {
            // Always reports success and ignores the tokens, so the command accepts any input.
            return 0;
        }

        #endregion
    }
}
