namespace REV.Utility
{
    using System;

    /// <summary>
    /// Exception raised for invalid command line input.
    /// </summary>
    public class CommandLineArgumentException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandLineArgumentException"/> class.
        /// </summary>
        /// <param name="msg">The error message.</param>
        public CommandLineArgumentException(string msg)
            : base(msg)
        {
        }

        #endregion
    }
}
