/*
 * Runs one named subcommand per process. Main builds the container-backed console logger and
 * initialises FFT, then parses the arguments into a token dictionary. It registers every
 * ICommandLineApplication under a command name, resolves the one named by the "command" token and
 * passes it the whole dictionary. Argument errors and unexpected exceptions make Main return 1,
 * while exceptions thrown inside a command are logged and Main still returns 0.
 */
namespace REV.Utility
{
    using System;
    using System.Collections.Generic;

    using SolvoTra.Managed;

    using Unity;

    using NLog;

    using EvriTec.Core;

    /// <summary>
    /// The program.
    /// </summary>
    internal class Program
    {
        #region Properties

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        private static Logger Logger { get; set; }

        #endregion

        #region Main

        /// <summary>
        /// The main entry point to command line.
        /// </summary>
        /// <param name="args">
        /// command line arguments.
        /// </param>
        /// <returns>
        /// 1 if failed 0 if sucessful.
        /// </returns>
        private static int Main(string[] args)
        {
            // Created ahead of every use of Unity.UnityContainer below, since the logger setup and
            // all registrations go through that container.
            new Unity();
            Logging.SetupConsoleLogger(Unity.UnityContainer);
            // Must be set before ParseArguments runs, because a malformed token is reported
            // through Logger.Error there.
            Logger = Logging.Instance;

            // Initialised once before any command is resolved, so commands that call FFT.Forward
            // or FFT.Backwards can rely on it.
            FFT.Init();

            try
            {
                // Parsing happens before registration. Too few arguments raise
                // CommandLineArgumentException, which is logged at Debug level. A malformed token
                // raises a plain Exception, which reaches the last catch and is logged as an
                // error; both paths return 1.
                var tokens = ParseArguments(args);

                // Each registration name is the string the first argument must match exactly; for
                // example, "compilemodel" resolves a new AccelDecelModelCompiler with its
                // [Dependency] properties filled by the container.
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(GrainCompiler), "compilegrain");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(AccelDecelModelCompiler), "compilemodel");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(SpectralCompiler), "compileloop");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(DumpWave), "partialDump");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(PartialTest), "partialTest");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(Analysis), "analysis");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(RuntimeTest1), "runtimeTest1");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(RuntimeTest2), "runtimeTest2");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(RuntimeTest3), "runtimeTest3");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(RuntimeTest4), "runtimeTest4");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(RuntimeTest5), "runtimeTest5");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(RuntimeTest5v2), "runtimeTest5v2");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(RuntimeTest5v3), "runtimeTest5v3");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(RuntimeTest6), "runtimeTest6");
                
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(SetModelID), "setModelId");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(CompressionTest), "compressionTest");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(ChirpZTest), "chirpZTest");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(Remapper), "remapper");
                Unity.UnityContainer.RegisterType(
                    typeof(ICommandLineApplication), typeof(MapGrainRamp), "mapgrainramp");
                ICommandLineApplication app = null;
                try
                {
                    // A missing "command" token and an unknown name both end up as
                    // CommandLineArgumentException.
                    var appName = tokens["command"];
                    app = Unity.UnityContainer.Resolve<ICommandLineApplication>(appName);
                }
                catch (Exception)
                {
                    // The original exception is dropped, and only this message reaches the Debug
                    // log below.
                    throw new CommandLineArgumentException("invalid input command");
                }

                try
                {
                    // Exceptions from the command are logged here and not rethrown, so control
                    // falls through to return 0.
                    app.Run(tokens);
                }
                catch (Exception ex)
                {
                    Logger.ErrorException("Failed to run command.", ex);
                }
            }
            catch (CommandLineArgumentException argumentException)
            {
                // For an empty argument list, this message is the usage text built in
                // ParseArguments.
                Logger.Debug(argumentException.Message);
                return 1;
            }
            catch (Exception exception)
            {
                Logger.ErrorException("Failed to run command.", exception);
                return 1;
            }

            return 0;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Method to parse the command line arguments.
        /// </summary>
        /// <param name="args">
        /// Input commands from the command line.
        /// </param>
        /// <returns>
        /// Dictionary of command tokens from the command line.
        /// </returns>
        /// <exception cref="CommandLineArgumentException">
        /// Poorly formatted input commands
        /// </exception>
        private static Dictionary<string, string> ParseArguments(string[] args)
        {
            // With no arguments there is no command name, so the usage text travels as the
            // exception message.
            if (args.Length < 1)
            {
                string instructions =
                    "Invalid number of arguments.\n"
                    + "Commands are:\n"
                    + "REV.Utility.exe compilegrain file=<file .partial file>  title=<title> output=<output filename .grain>\n"
                    + "REV.Utility.exe compilemodel file=<file .model file>  title=<title (optional)> sampleRate=<rate (optional)> metaDataOnly=<true/false (optional)> output=<output filename  .mod>\n"
                    + "example: REV.Utility.exe compilemodel file=Camero_SS.model sampleRate=44100 output=camero.mod\n";

                throw new CommandLineArgumentException(instructions);
            }

            Dictionary<string, string> tokens = new Dictionary<string, string>();

            // The first argument is stored under the "command" key. A later "command=x" argument
            // overwrites it, so "compilemodel file=a.model command=foo" resolves "foo".
            string command = args[0];
            
            tokens["command"] = command;

            for (int i = 1; i < args.Length; i++)
            {
                string tokenString = args[i];

                // Each token must contain exactly one '='. "title=a=b" splits into three parts and
                // fails, while "file=" gives an empty value and "=x" gives an empty key, and both
                // are accepted.
                string[] tokenSplit = tokenString.Split('=');

                if (tokenSplit.Length != 2)
                {
                    string message = "Failed to parse token \"" + tokenString + "\"";
                    Logger.Error(message);
                    throw new Exception(message);
                }

                // The dictionary's default comparer is case-sensitive, so "File=x" does not
                // satisfy a command's check for "file". A repeated key keeps its last value.
                tokens[tokenSplit[0]] = tokenSplit[1];
            }

            return tokens;
        }

        #endregion
    }
}
