/*
 * Holds the outcome of one content check: the local folder with unpacked files, the server time
 * and hash it matches, timing figures, a status and, after reading, a map of image sources.
 * StorageContentManager fills it and later reads the folder back into that map.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using Xamarin.Forms;

using XamarinLibrary.Dependency;

#endregion

namespace AutoGRAPHMobile.Classes.Contents
{
    class ResultDownloadContent : Server.BaseServerResult
    {
        /// <summary>
        /// Null or empty means there is no usable folder, which is what IsFolderValid checks.
        /// </summary>
        internal string folderPath;
        internal Dictionary<string, ImageSourcePropsBase> dicImageSource;
        internal StatusDownloadContent status;
        
        #region Size and time
        internal DateTime lastModified = DateTime.MinValue;
        internal string sha = string.Empty;
        /// <summary>
        /// A value of -1 in any of these three figures means that step did not run, for example
        /// when the content was already up to date.
        /// </summary>
        internal long DownloadSize = -1;
        internal long DownloadMilliseconds = -1;
        internal long UnzipMilliseconds = -1;
        #endregion

        internal void InitFolder(string folderPath, DateTime lastModified, string sha, long downloadSize, long downloadMilliseconds, long unzipMilliseconds)
        {
            this.folderPath = folderPath;
            this.lastModified = lastModified;
            this.sha = sha;

            DownloadSize = downloadSize;
            DownloadMilliseconds = downloadMilliseconds;
            UnzipMilliseconds = unzipMilliseconds;            
        }

        /// <summary>
        /// Clears only the folder, time and hash; the size and timing figures keep their values.
        /// </summary>
        internal void ResetFolder()
        {
            folderPath = null;
            this.lastModified = DateTime.MinValue;
            this.sha = string.Empty;
        }

        internal bool IsFolderValid()
        {
            return !string.IsNullOrEmpty(folderPath);
        }

        public override string ToString()
        {
            if (IsError)
                return string.Format("Error: {0}", StrError);
            else
                return string.Format("Status: {0}, DS: {1:d} byte, DT: {2:d} ms, UT: {3:d} ms",
                     status.ToString(), DownloadSize, DownloadMilliseconds, UnzipMilliseconds);
        }
    }
}
