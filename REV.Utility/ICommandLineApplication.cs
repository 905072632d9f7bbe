namespace REV.Utility
{
    using System.Collections.Generic;

    /// <summary>
    /// A command that can be run from the command line.
    /// </summary>
    public interface ICommandLineApplication
    {
        #region Public Properties

        /// <summary>Gets the instructions to execute the commands.</summary>
        string Instructions { get; }

        #endregion

        #region Public methods

        /// <summary>Runs the command class.</summary>
        /// <param name="tokens">Command line tokens from the command line.</param>
        /// <returns>Non-zero upon failure.</returns>
        int Run(Dictionary<string, string> tokens);

        #endregion
    }
}
