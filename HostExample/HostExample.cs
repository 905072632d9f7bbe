/*
 * Stands in for the authoring tool so the plug-in can be exercised outside it. It copies the
 * plug-in's managed assemblies into plugins\REV beside the running executable, calls the exported
 * entry points in the tool's order and prints each result. Calls share the one plug-in pointer
 * from CreatePlugin, and DeletePlugin comes last. MakeModel supplies a model for the conversion
 * step when none is given.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Unity;
using EvriTec.Core.Services;
using SolvoTra.Core;
using SolvoTra.Core.Data;
using SolvoTra.Core.Process;
using SolvoTra.Core.Secure;
using SolvoTra.Core.Wave;
using SolvoTra.Data.Messages;
using SolvoTra.WWise;
using REVManagedWWise;
using REVManagedWWise.Messages;

/// <summary>
/// Plays the authoring tool's part: installs the plug-in's assemblies where its Startup looks for
/// them, creates an instance (the first CreatePlugin starts the plug-in's managed side), makes the
/// calls the tool makes and prints what each gives.
/// Usage: HostExample.exe [model file]; without one, a model is made from a generated sweep.
/// </summary>
public static unsafe class HostExample
{
    /// <summary>
    /// Pads the call text to 52 characters, left-aligned, so the results line up in one column.
    /// </summary>
    static void Show(string call, object result)
    {
        Console.WriteLine("{0,-52} {1}", call, result);
    }

    /// <summary>
    /// Writes a null pointer as "null" and any other pointer in lower-case hex, e.g. 0x1a2b.
    /// </summary>
    static string Address(void* pointer)
    {
        return pointer == null ? "null" : "0x" + ((IntPtr)pointer).ToString("x");
    }

    [STAThread]
    public static void Main(string[] args)
    {
        // The first argument, if present, names the model file; otherwise null makes Run generate
        // one.
        WithInstallFolder(install => Run(install, args.Length > 0 ? args[0] : null));
    }

    /// <summary>
    /// Startup looks in plugins\REV beside the host program (under Mono that program is mono):
    /// the plug-in's managed assemblies are put there for the run and what was made is removed.
    /// </summary>
    public static void WithInstallFolder(Action<string> run)
    {
        // Uses the process's main module, so under Mono the folder is the one holding mono, not
        // this program.
        string plugins = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "plugins");
        string install = Path.Combine(plugins, "REV");
        // Records the outermost folder this run creates: plugins if it is absent, else REV if that
        // is absent, else null. Example: plugins exists and REV does not, so only plugins\REV is
        // deleted afterwards.
        string made = Directory.Exists(plugins) ? (Directory.Exists(install) ? null : install) : plugins;
        Directory.CreateDirectory(install);
        // Overwrites existing copies, so the assemblies beside this program always replace older
        // ones.
        foreach (string dll in new[] { "REVManagedWWise.dll", "REV.Wrappers.dll" })
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll), Path.Combine(install, dll), true);
        try
        {
            run(install);
        }
        finally
        {
            // Removes only what this run created; copies placed in pre-existing folders stay.
            if (made != null) Directory.Delete(made, true);
        }
    }

    static void Run(string install, string modelFile)
    {
        Show("install folder", install);
        // The first call uses ids 1, 1, and PluginAvailable and the assembly location are read
        // only after it returns.
        Show("CreatePlugin(1, 1)", Address(Module1.CreatePlugin(1, 1)));
        Show("  managed start: PluginAvailable", Module1.PluginAvailable);
        Show("  REVManagedWWise from", Assemblies.REVManagedAssembly.Location);
        var plugin = (REVModelPlayerPlugin*)Module1.CreatePlugin(Module1.CompanyId, Module1.PluginId);
        Show("CreatePlugin(" + Module1.CompanyId + ", " + Module1.PluginId + ")", Address(plugin));
        string error = null;
        // CheckRegistry fills error through the ref argument, which is printed after the result.
        Show("Startup.CheckRegistry()", new Startup().CheckRegistry(ref error) + " " + error);
        Show("InitPlugin()", Module1.InitPlugin(plugin, null));

        IPluginPropertySet propertySet;
        IPluginObjectMedia media;
        IPluginObjectStore store;
        // These are locals of Run, so their addresses stay valid until Run returns, which is after
        // DeletePlugin.
        Module1.SetPropertySet(plugin, &propertySet);
        Module1.SetObjectMedia(plugin, &media);
        Module1.SetObjectStore(plugin, &store);
        // Compares the returned pointer with the address of the media local passed to
        // SetObjectMedia.
        Show("SetPropertySet/ObjectMedia/ObjectStore, GetPluginMedia()", Module1.GetPluginMedia(plugin) == &media ? "the object media" : "other");

        var notifications = EvriTec.Core.Unity.UnityContainer.Resolve<INotificationManager>();
        // The engine control handle lies EngineSimOffset bytes into the plug-in instance.
        var engine = Module1.GetEngineSimControl((EngineSimHandle*)((byte*)plugin + Module1.EngineSimOffset));
        AK.Hash32 hash;
        // The hash is printed as eight hex digits before and after the change, so the two can be
        // compared.
        Show("ComputeHash() over the default engine control data", Module1.ComputeHash(plugin, &hash)->Value.ToString("x8"));
        notifications.Notify(new object(), new EngineSimulationControlDataChanged { FieldName = "ThrottleAttack", Value = 0.9f }, true);
        Show("EngineSimulationControlDataChanged ThrottleAttack", engine.ThrottleAttack + ", hash " + Module1.ComputeHash(plugin, &hash)->Value.ToString("x8"));
        notifications.Notify(new object(), new ModelControlDataChanged { FieldName = "MasterVolume", Value = 0.5 }, true);
        Show("ModelControlDataChanged MasterVolume", Module1.GetAccelDecelControl((AccelDecelHandle*)((byte*)plugin + Module1.AccelDecelOffset)).MasterVolume);
        Module1.ResetProperty(plugin, &propertySet, null, null);
        Module1.ResetInnerObject(plugin, &propertySet, 0, IAudioPlugin.NotifyInnerObjectOperation.InnerObjectAdded);
        // Reads one byte at PendingResetOffset and an int at PendingResetValueOffset inside the
        // instance.
        Show("ResetProperty + ResetInnerObject: pending, requests", *((byte*)plugin + Module1.PendingResetOffset) + ", " + *(int*)((byte*)plugin + Module1.PendingResetValueOffset));

        Module1.SetEngineState(plugin, 0.5f, 0.25f);
        Show("SetEngineState(0.5, 0.25)", Module1.PlaybackMethod + " rpm " + Module1.Rpm + " load " + Module1.Load);
        Module1.SetThrottleBrake(plugin, 0.8f, 0.1f);
        Show("SetThrottleBrake(0.8, 0.1)", Module1.PlaybackMethod + " throttle " + Module1.Throttle + " brake " + Module1.Brake);
        Module1.SetPlaybackEnabled(plugin, true);
        Show("SetPlaybackEnabled(true)", Module1.PlaybackMethod);
        Module1.SetPlaybackEnabled(plugin, false);
        Show("SetPlaybackEnabled(false)", Module1.PlaybackMethod);

        uint dialogId;
        PopulateTableItem* table;
        // Calls GetDialogInfo once for each eDialog value; dialogId is rewritten by every call.
        foreach (IAudioPlugin.eDialog dialog in Enum.GetValues(typeof(IAudioPlugin.eDialog)))
            Show("GetDialogInfo(" + dialog + ")", Module1.GetDialogInfo(plugin, dialog, &dialogId, &table) + " dialog " + dialogId);

        // The model player's driving panel, as the view builds it up.
        var panel = EvriTec.Core.Unity.UnityContainer.BuildUp(new REVPhysicsSimControl());
        panel.Throttle.Value = 60;
        Show("driving panel throttle 60%", Module1.PlaybackMethod + " throttle " + Module1.Throttle + " brake " + Module1.Brake);
        panel.Rpm.Value = 40;
        Show("driving panel RPM 40%", Module1.PlaybackMethod + " rpm " + Module1.Rpm + " load " + Module1.Load);
        panel.Driving.Checked = false;
        Show("driving panel switched off", Module1.PlaybackMethod);
        var modelControl = new REVModelControl();
        Show("REVModelControl tabs", modelControl.EngineSimulationControl.GetType().Name + ", " + modelControl.GranularDataControl.GetType().Name);
        notifications.Notify(panel, new MouseDownStart(), true);
        // The state flag is read straight from the byte at StateFlagOffset.
        Show("MouseDownStart: state flag, ThrottleAttack", *((byte*)plugin + Module1.StateFlagOffset) + ", " + engine.ThrottleAttack);
        notifications.Notify(panel, new MouseDownFinish(), true);
        Show("MouseDownFinish: state flag, pending reset", *((byte*)plugin + Module1.StateFlagOffset) + ", " + *((byte*)plugin + Module1.PendingResetOffset));
        Show("  the queued reset applied: ThrottleAttack", engine.ThrottleAttack + ", hash " + Module1.ComputeHash(plugin, &hash)->Value.ToString("x8"));

        try
        {
            // Without a model file, one is generated under the temp folder's host-example
            // subfolder.
            string source = modelFile ?? MakeModel(Path.Combine(Path.GetTempPath(), "host-example"));
            // The output keeps the source's path and name with the extension changed to .mod.
            string dest = Path.ChangeExtension(source, ".mod");
            // Pins both strings so the char pointers stay valid for the duration of
            // ConvertMediaFile.
            fixed (char* sourcePtr = source, destPtr = dest)
            {
                var converter = (REVModelMediaConverter*)Module1.GetMediaConverter(plugin);
                Show("ConvertMediaFile(" + Path.GetFileName(source) + ")", Module1.ConvertMediaFile(converter, null, sourcePtr, destPtr, 0, 0, null, null));
            }
            byte[] mod = File.ReadAllBytes(dest);
            // Prints the first four bytes as ASCII; a file shorter than four bytes throws here,
            // and the catch reports it.
            Show("  " + dest, mod.Length + " bytes, id " + System.Text.Encoding.ASCII.GetString(mod, 0, 4));
        }
        catch (Exception e)
        {
            // Reports the innermost exception's type and message.
            Show("ConvertMediaFile", e.GetBaseException().GetType().Name + ": " + e.GetBaseException().Message);
        }

        // Deletes the instance after every other call has used it.
        Module1.DeletePlugin(plugin);
        Show("DeletePlugin()", "done");
    }

    /// <summary>
    /// A model whose accel ramp is a 100 to 150 Hz sweep of 14 harmonics over two seconds, made as
    /// REV makes one: wav, partial analysis, harmonics, granular decomposition, saved .model.
    /// </summary>
    public static string MakeModel(string folder)
    {
        // At 22050 samples per second, the two-second buffer holds 44100 samples.
        const int rate = 22050;
        Directory.CreateDirectory(folder);
        var samples = new float[2 * rate];
        double phase = 0;
        for (int i = 0; i < samples.Length; i++)
        {
            // Sums harmonics 1 to 14 at 0.06 each, so a sample never exceeds 0.84 in magnitude.
            for (int k = 1; k <= 14; k++) samples[i] += 0.06f * (float)Math.Sin(k * phase);
            // The instantaneous frequency is 100 + 25·i/rate Hz: 100 at the start, 125 at one
            // second, 150 at the end.
            phase += 2 * Math.PI * (100 + 25.0 * i / rate) / rate;
        }
        string wav = Path.Combine(folder, "sweep.wav");
        WaveFile.CreateWave(new WaveData("sweep", new[] { samples }, rate)).WriteWaveFile(wav);

        // The analysis reports through the caller's synchronization context, which this thread
        // would block waiting; without one it reports from its worker.
        PartialDocument document = null;
        var done = new ManualResetEventSlim();
        var context = SynchronizationContext.Current;
        // The context is cleared only around the call, and restored before the wait.
        SynchronizationContext.SetSynchronizationContext(null);
        // The analysis uses a window size of 4096.
        new PartialAnalysis().AnalyseWaveFile(wav, 4096, result => { document = result; done.Set(); }, null);
        SynchronizationContext.SetSynchronizationContext(context);
        done.Wait();
        // Tags harmonics at 1.0 s, where the fundamental is 125 Hz.
        document.Harmonics = HarmonicAnalysis.AutoAnalyse(document, 1.0f);
        var model = new Model { AccelRamp = new GranularDecomp().BeginSyncDecomp(document, document.Harmonics, document.WindowSize) };
        // The model takes its window size from the analysed document.
        model.WindowSize = document.WindowSize;

        string path = Path.Combine(folder, "sweep.model");
        using (var stream = File.Create(path))
            new BinaryFormatter().Serialize(stream, model);
        return path;
    }
}
