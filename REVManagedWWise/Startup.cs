/*
 * Finds a program install folder and stores it in InstallFolder. It takes the folder either from
 * the host executable's plugins\REV subfolder or from a registry Location value. Both setup
 * methods hook AssemblyResolve so that assemblies the runtime cannot find are looked up by simple
 * name in that folder. Initialize needs InstallFolder set first, because it loads REV.Wrappers.dll
 * from there. Methods return ReturnCodes values cast to int.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using System.Reflection;

namespace REVManagedWWise
{
	public class Startup
	{
		public string InstallFolder { get; private set; }

		public Startup()
		{

		}

		public int SetupAssemblies()
		{
			string fileLocation = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
			// For a host at C:\App\host.exe this gives C:\App\plugins\REV.
			InstallFolder = Path.GetDirectoryName(fileLocation) + "\\plugins\\REV";

			// The handler reads InstallFolder only when a resolve happens, so the folder must be
			// set before any load that needs it.
			AppDomain.CurrentDomain.AssemblyResolve +=
				new ResolveEventHandler(CurrentDomain_AssemblyResolve);

			return (int)ReturnCodes.Success;
		}

		/// <summary> Check the registry to get find the installation folder. </summary>
		public int CheckRegistry(ref string error)
		{
			AppDomain.CurrentDomain.AssemblyResolve +=
				new ResolveEventHandler(CurrentDomain_AssemblyResolve);

			RegistryKey software = Registry.LocalMachine.OpenSubKey("Software");
			// When SolvoTra is not under Software, fall back to the 32-bit view; a missing key
			// there gives null, handled below.
			if (!software.GetSubKeyNames().ToList().Contains("SolvoTra"))
			{
				software = software.OpenSubKey("Wow6432Node");
			}
			string errorMessage = "SolvoTra registry is located in either " +
				"HKLM\\Softare\\SolvoTra\\ or HKLM\\Softare\\Wow6432Node\\SolvoTra\\";

			// software is null here when the Wow6432Node subkey itself is absent.
			if (software == null || !software.GetSubKeyNames().ToList().Contains("SolvoTra"))
			{
				error = "Failed to find SolvoTra Registry.\n" + errorMessage;
				return (int)ReturnCodes.FailedToFindRegistry;
			}

			RegistryKey solvoTraKey = software.OpenSubKey("SolvoTra");
			if (solvoTraKey == null)
			{
				error = "Failed to find SolvoTra regitry.\n" + errorMessage;
				return (int)ReturnCodes.FailedToFindRegistry;
			}

			RegistryKey revKey = solvoTraKey.OpenSubKey("REV");
			if (revKey == null)
			{
				error = "Failed to find SolvoTra regitry.\n" + errorMessage;
				return (int)ReturnCodes.FailedToFindRegistry;
			}

			// The cast throws if Location holds a non-string value; a missing value gives null.
			InstallFolder = (string)revKey.GetValue("Location");
			if (InstallFolder == null)
			{
				error = "Failed to find a Location key in the registry.\n" + errorMessage;
				return (int)ReturnCodes.FailedToFindRegistry;
			}

			if (!Directory.Exists(InstallFolder))
			{
				error = "Error finding install at location "+ InstallFolder +
					" that was defined in the registry.\n" + errorMessage;
				return (int)ReturnCodes.FailedToFindLocation;
			}

			var files = Directory.GetFiles(InstallFolder).ToList();
			// This is a substring test on full paths, so any file whose name contains REV.exe
			// passes.
			if (!files.Any(x => x.Contains("REV.exe")))
			{
				error = "REV.Runtime does not appear to be installed on your PC in " +
					"directory: " + InstallFolder + " that was defined " +
					"in the registry.\n" + errorMessage;
				return (int)ReturnCodes.FailedToFindLocation;
			}

			return (int)ReturnCodes.Success;
		}

		public int Initialize()
		{
			new EvriTec.Core.Unity();
			string appData = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

			string folder = appData + "\\SolvoTra\\REV";
			EvriTec.UI.Core.Unity.Register(EvriTec.Core.Unity.UnityContainer, folder);

			EvriTec.Core.Logging.Instance.Debug("Completed initialization: Wwise");

			// With InstallFolder still null, this path resolves to a relative "\REV.Wrappers.dll".
			Assembly.LoadFile(InstallFolder + "\\REV.Wrappers.dll");

			SolvoTra.Managed.FFT.Init();
			return (int)ReturnCodes.Success;
		}


		/// <summary>
		/// When the assemblies from C++ load, C# does not correctly find other assemblies in the folder. This is the fix.
		/// </summary>
		Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			string dllName = null;
			int index = (args.Name).IndexOf(',');
			if (index != -1)
			{
				dllName = (args.Name).Remove(index);
			}
			else
			{
				dllName = args.Name;
			}
			if(dllName == "REV.Utility")
			{
				dllName += ".exe";
			}
			else
			{
				dllName += ".dll";
			}
			
			string assemblyPath = InstallFolder + "\\" + dllName;

			// Returning null leaves the load unresolved by this handler, so the runtime reports
			// its usual failure.
			if (!File.Exists(assemblyPath))
			{
				return null;
			}

			return Assembly.LoadFile(assemblyPath);
		}
	} 
}
