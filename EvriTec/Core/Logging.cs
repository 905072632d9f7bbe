/*
 * Configures NLog so that output at Debug level and above goes to one target: a size-archived text
 * file, the console, or the file plus a RichTextBox on a form. Each setup call goes through
 * SimpleConfigurator, which replaces the whole active configuration, so the last call wins; for
 * example, SetRichTextLogger after SetupLogger swaps file-only output for file plus text box. The
 * root logger, fetched with an empty name, is kept in Instance. The two methods that take a
 * container also register it, so resolving NLog.Logger returns that instance.
 */
using NLog;
using Unity;
using NLog.Targets.Wrappers;
using System.Windows.Forms;
using NLog.Targets;
using NLog.Config;

namespace EvriTec.Core
{
    public static class Logging
    {
        public static string CurrentLoggingDirectory { get; private set; }
        public static NLog.Logger Instance { get; set; }

        /// <summary>
        /// Instance is set again after SetupFileLogger has already set it, then registered so that
        /// later resolves of NLog.Logger share it.
        /// </summary>
        public static void SetupLogger(IUnityContainer unityContainer,
                                                string loggingFolder)

        {
            SetupFileLogger(loggingFolder);

            Instance = NLog.LogManager.GetLogger("");

            unityContainer.RegisterInstance<NLog.Logger>(Instance);
        }

        public static void SetupConsoleLogger(IUnityContainer unityContainer)
        {
            var consoleTarget = CreateConsoleTarget();

            SimpleConfigurator.ConfigureForTargetLogging(consoleTarget, LogLevel.Debug);

            Instance = NLog.LogManager.GetLogger("");

            unityContainer.RegisterInstance<NLog.Logger>(Instance);
        }

        private static ConsoleTarget CreateConsoleTarget()
        {
            var consoleTarget = new ConsoleTarget();
            // Exception output includes type, message, method and stack trace, and walks up to
            // five inner exceptions.
            consoleTarget.Layout = "${message} ${exception:format=type,message,method,stacktrace:maxInnerExceptionLevel=5:innerFormat=shortType,message,method,stacktrace}";
            
            return consoleTarget;

        }


        /// <summary>
        /// Touches no container, so callers resolving NLog.Logger only get this instance by way of
        /// SetupLogger.
        /// </summary>
        public static void SetupFileLogger(string loggingFolder)
        {
            var fileLoggingTarget = CreateFileLoggingTarget(loggingFolder);

            SimpleConfigurator.ConfigureForTargetLogging(fileLoggingTarget, LogLevel.Debug);

            Instance = NLog.LogManager.GetLogger("");
        }

        private static FileTarget CreateFileLoggingTarget(string loggingFolder)
        {
            var fileLoggingTarget = new NLog.Targets.FileTarget();

            // Holds the folder of the most recently built file target; SetRichTextLogger also
            // passes its folder through here.
            CurrentLoggingDirectory = loggingFolder;
            fileLoggingTarget.Layout = @"${longdate} ${logger} ${message} ${exception:format=type,message,method,stacktrace:maxInnerExceptionLevel=5:innerFormat=shortType,message,method,stacktrace}";
            // Joined with a forward slash, so a folder "C:\Data" gives "C:\Data/logs/logfile.txt";
            // Windows accepts the mixed separators.
            fileLoggingTarget.FileName = CurrentLoggingDirectory + "/logs/logfile.txt";
            // When the live file passes the size limit it is moved here with a five-digit sequence
            // number, such as log.00000.txt and then log.00001.txt.
            fileLoggingTarget.ArchiveFileName = CurrentLoggingDirectory + "/archives/log.{#####}.txt";
            fileLoggingTarget.ArchiveAboveSize = 4 * 1024 * 1024; // Archive files above 4 mb
            fileLoggingTarget.ArchiveNumbering = ArchiveNumberingMode.Sequence;
            fileLoggingTarget.ConcurrentWrites = false;
            return fileLoggingTarget;
        }

        public static void SetRichTextLogger(RichTextBox richTextBox, Form form, string loggingFolder)
        {
            var richTextLogger = new NLog.Targets.RichTextBoxTarget();
            richTextLogger.AutoScroll = true;
            richTextLogger.Layout = @"${date:format=HH\:mm\:ss.fff} ${logger} ${message} ${exception}";
            // The target finds the control by these names, so both the form and the text box need
            // their Name set to match.
            richTextLogger.ControlName = richTextBox.Name;
            richTextLogger.FormName = form.Name;
            richTextLogger.UseDefaultRowColoringRules = true;
            // SplitGroupTarget hands every event to each target in turn, so the file and the text
            // box get the same lines, each in its own layout.
            var wrapper = new SplitGroupTarget();
            wrapper.Targets.Add(CreateFileLoggingTarget(loggingFolder));
            wrapper.Targets.Add(richTextLogger);

            // Instance is left unchanged, and loggers already handed out follow the new
            // configuration.
            SimpleConfigurator.ConfigureForTargetLogging(wrapper, LogLevel.Debug);
        }
    }
}
