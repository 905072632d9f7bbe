namespace AK.Wwise
{
    using System;

    static public class Version
    {
		/// <summary>
		/// Numeric (text-free) part of the version.
		/// </summary>
		public const Int32 Major		= 2013;
		/// <summary>
		/// Keep these in step with AssemblyVersion, which repeats them as one string.
		/// </summary>
		public const Int32 Minor		= 2;
		public const Int32 SubMinor		= 10;
		public const Int32 Build		= 4884;

		/// <summary>
		/// Textual part of the version (nickname for the version.)
		/// </summary>
		public const String Nickname = "";

		/// <summary>
		/// Full version number.
		/// </summary>
		public const String AssemblyVersion = "2013.2.10.4884";
		public const String CopyrightNotice = "© Talvovik Inc. 2006-2014. All rights reserved.";

        /// <summary>
        /// Builds "v" plus Major.Minor.SubMinor, e.g. v2013.2.10; Build is left out, and "_" plus
        /// Nickname is added only when Nickname is not empty.
        /// </summary>
        static public String VersionName
        {
            get
            {
                return "v" + Major + "." + Minor 
                    + "." + SubMinor
                    + ( Nickname.Length == 0 ? "" : "_" + Nickname);
            }
        }
    }
}
