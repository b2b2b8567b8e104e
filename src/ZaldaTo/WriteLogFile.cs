/*
 * Appends timestamped lines to a setup log kept in the user's roaming application data folder. The
 * static constructor prepares the file once, and both Log overloads write through FormatMessage
 * under one shared lock. Each call opens the file in append mode and closes it again.
 */
namespace ZaldaTo
{
    #region

    using System;
    using System.Globalization;
    using System.IO;
    using System.Threading;

    #endregion

    public static class WriteLogFile
    {
        #region Constructors and Destructors

        /// <summary>
        /// Runs once before first use, so each process starts with a fresh log: an existing file is
        /// deleted, otherwise its missing folder is created.
        /// </summary>
        static WriteLogFile()
        {
            SLogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                           + "\\Dorleren\\WebUpdate\\SetupLog.txt";
            LockObj = new object();
            if (File.Exists(SLogFilePath))
            {
                // Clearing attributes first lets a read-only log still be deleted.
                File.SetAttributes(SLogFilePath, FileAttributes.Normal);
                File.Delete(SLogFilePath);
            }
            else if (Directory.Exists(Path.GetDirectoryName(SLogFilePath)) == false && SLogFilePath != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SLogFilePath));
            }
        }

        #endregion

        #region Public Methods and Operators

        public static void Log(string message)
        {
            // Both overloads lock the same object, so lines from concurrent threads don't
            // interleave in the file.
            lock (LockObj)
            {
                using (var writer = new StreamWriter(SLogFilePath, true))
                {
                    writer.WriteLine(FormatMessage(message));
                }
            }
        }

        public static void Log(Exception ex)
        {
            lock (LockObj)
            {
                CultureInfo prevCulture = Thread.CurrentThread.CurrentCulture;
                // The timestamp is formatted under en-us rules here; the finally block restores
                // the caller's culture even if writing throws.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-us");
                try
                {
                    using (var writer = new StreamWriter(File.Open(SLogFilePath, FileMode.Append)))
                    {
                        writer.WriteLine(FormatMessage(ex.Message));
                        writer.WriteLine(FormatMessage("At " + ex.TargetSite));
                        writer.WriteLine(FormatMessage(ex.StackTrace));
                    }
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = prevCulture;
                }
            }
        }

        #endregion

        #region Methods

        private static string FormatMessage(string message)
        {
            return string.Format("[{0}] | {1}", DateTime.Now.ToString(DateFormatString), message);
        }

        #endregion

        #region Constants

        /// <summary>
        /// Escaped colons print literally, whatever the culture's time separator; zzz adds the
        /// offset, e.g. (UTC+02:00).
        /// </summary>
        private const string DateFormatString = "yyy-MM-dd HH\\:mm\\:ss (UTCzzz)";

        #endregion

        #region Static Fields

        private static readonly string SLogFilePath;

        private static readonly object LockObj;

        #endregion
    }
}
