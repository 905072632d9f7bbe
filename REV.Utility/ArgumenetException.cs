namespace REV.Utility
{
    using System;

    /// <summary>
    /// Exception raised for invalid command line input.
    /// </summary>
    public class ArgumenetException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ArgumenetException"/> class.
        /// </summary>
        /// <param name="msg">The error message.</param>
        public ArgumenetException(string msg)
            : base(msg)
        {
        }

        #endregion
    }
}
