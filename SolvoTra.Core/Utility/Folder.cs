/*
 * Turns an absolute path into one relative to another through System.Uri.
 */
using System;

namespace SolvoTra.Core.Utility
{
    public class Folder
    {
        /// <summary>
        /// Null or empty input throws ArgumentNullException, and relative inputs make the Uri
        /// constructor throw. The result is in URI form, with forward slashes and escaped
        /// characters. From C:\a\b\f.txt to C:\a\c\d.txt it returns ../c/d.txt; a directory path
        /// without a trailing separator counts as a file.
        /// </summary>
        public static string MakeRelativePath(string fromPath, string toPath)
        {
            if (string.IsNullOrEmpty(fromPath)) throw new ArgumentNullException("fromPath");
            if (string.IsNullOrEmpty(toPath)) throw new ArgumentNullException("toPath");
            Uri fromUri = new Uri(fromPath);
            Uri toUri = new Uri(toPath);


            Uri relativeUri = fromUri.MakeRelativeUri(toUri);
            String relativePath = relativeUri.ToString();


            return relativePath;
        }
    }
}
