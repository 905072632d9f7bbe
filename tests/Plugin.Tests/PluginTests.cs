/*
 * Drives the plug-in through its exported entry points as the authoring tool would: the
 * constructor creates one instance per test and Dispose deletes it. Tests read and write the
 * instance's native memory at byte offsets supplied by Module1. They send change messages through
 * the notification manager in the shared container and check that these land in the plug-in's
 * engine and accel/decel control data. Module1's availability and memory switches, and its
 * recorded playback method and values, are static, so a test that flips a switch sets it back.
 */
using System;
using System.IO;
using System.Threading;
using Unity;
using EvriTec.Core.Services;
using SolvoTra.Core.Data;
using SolvoTra.Core.Secure;
using SolvoTra.Data.Messages;
using SolvoTra.WWise;
using REVManagedWWise;
using REVManagedWWise.Messages;
using Xunit;

// Module1 and the sound runtime's stand-in keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace REV.Tests
{
    /// <summary>
    /// The authoring tool's calls into the plug-in, made as the host example makes them.
    /// </summary>
    public unsafe class PluginTests : IDisposable
    {
        /// <summary>
        /// Native instance from CreatePlugin; every offset used below is added to this address.
        /// </summary>
        REVModelPlayerPlugin* plugin;

        /// <summary>
        /// The plug-in is installed as the host would have it; the first CreatePlugin starts its
        /// managed side.
        /// </summary>
        public PluginTests()
        {
            // Gives the test thread a plain current synchronization context before the plug-in's
            // managed side starts.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            HostExample.WithInstallFolder(install => plugin = (REVModelPlayerPlugin*)Module1.CreatePlugin(Module1.CompanyId, Module1.PluginId));
        }

        public void Dispose()
        {
            Module1.DeletePlugin(plugin);
        }

        /// <summary>
        /// Byte pointer, so Module1's offsets count in bytes.
        /// </summary>
        byte* P { get { return (byte*)plugin; } }

        SolvoTra.Wrappers.EngineSimulationControlData Engine
        {
            // Fetched again on each access; writes through it change the plug-in's data, as the
            // hash test shows.
            get { return Module1.GetEngineSimControl((EngineSimHandle*)(P + Module1.EngineSimOffset)); }
        }

        static void Send<T>(T message)
        {
            EvriTec.Core.Unity.UnityContainer.Resolve<INotificationManager>().Notify(new object(), message, true);
        }

        [Fact]
        public void CreatePluginOnlyForItsIdsAndWithMemory()
        {
            Assert.True(plugin != null);
            Assert.NotNull(Module1.GetDelegateHandler((DelegateHandleStore*)(P + Module1.DelegateHandlerOffset)));
            // A wrong company id or plug-in id gives null, and so do an unavailable plug-in and a
            // failed allocation.
            Assert.True(Module1.CreatePlugin(Module1.CompanyId, 1) == null);
            Assert.True(Module1.CreatePlugin(1, Module1.PluginId) == null);
            Module1.PluginAvailable = false;
            Assert.True(Module1.CreatePlugin(Module1.CompanyId, Module1.PluginId) == null);
            // Each switch is restored at once, since Module1 keeps it in static state.
            Module1.PluginAvailable = true;
            Module1.OutOfMemory = true;
            Assert.True(Module1.CreatePlugin(Module1.CompanyId, Module1.PluginId) == null);
            Module1.OutOfMemory = false;
        }

        [Fact]
        public void PropertySetMediaStoreAndTheQueuedReset()
        {
            IPluginPropertySet propertySet;
            IPluginObjectMedia media;
            IPluginObjectStore store;
            Module1.SetPropertySet(plugin, &propertySet);
            Module1.SetObjectMedia(plugin, &media);
            Module1.SetObjectStore(plugin, &store);
            Assert.True(Module1.GetPluginMedia(plugin) == &media);
            // Two of the stored pointers are read straight from the instance's memory at their
            // offsets.
            Assert.True(*(IPluginPropertySet**)(P + Module1.PropertySetOffset) == &propertySet);
            Assert.True(*(IPluginObjectStore**)(P + Module1.ObjectStoreOffset) == &store);

            // ThrottleAttack arrives as the double 0.9 and is stored as a float.
            Send(new EngineSimulationControlDataChanged { FieldName = "ThrottleAttack", Value = 0.9 });
            Send(new ModelControlDataChanged { FieldName = "PopsPerShift", Value = 7 });
            var accelDecel = Module1.GetAccelDecelControl((AccelDecelHandle*)(P + Module1.AccelDecelOffset));
            Assert.Equal(0.9f, Engine.ThrottleAttack);
            Assert.Equal(7, accelDecel.PopsPerShift);

            // Nothing queued: nothing is reset.
            Module1.ProcessPendingReset(plugin);
            Assert.Equal(0.9f, Engine.ThrottleAttack);

            // Both calls only queue the reset: the pending flag reads 1, and the value at
            // PendingResetValueOffset reads 2 after these two calls.
            Module1.ResetProperty(plugin, &propertySet, null, null);
            Module1.ResetInnerObject(plugin, &propertySet, 0, IAudioPlugin.NotifyInnerObjectOperation.InnerObjectRemoved);
            Assert.Equal(1, *(P + Module1.PendingResetOffset));
            Assert.Equal(2, *(int*)(P + Module1.PendingResetValueOffset));
            // Processing applies the defaults, ThrottleAttack 0.2 and PopsPerShift 3, and clears
            // both flag and value; accelDecel was fetched earlier and still sees the change.
            Module1.ProcessPendingReset(plugin);
            Assert.Equal(0.2f, Engine.ThrottleAttack);
            Assert.Equal(3, accelDecel.PopsPerShift);
            Assert.Equal(0, *(P + Module1.PendingResetOffset));
            Assert.Equal(0, *(int*)(P + Module1.PendingResetValueOffset));
        }

        [Fact]
        public void EngineStateThrottleBrakeAndPlaybackEnable()
        {
            // Rpm/load and throttle/brake each select their own playback method and are kept as
            // given; enabling playback keeps the method last set, and disabling sets NONE.
            Module1.SetEngineState(plugin, 0.5f, 0.25f);
            Assert.Equal(ePlaybackMethod.SAMPLETOTRACKRPMLOAD, Module1.PlaybackMethod);
            Assert.Equal(new[] { 0.5f, 0.25f }, new[] { Module1.Rpm, Module1.Load });
            Module1.SetThrottleBrake(plugin, 0.8f, 0.1f);
            Assert.Equal(ePlaybackMethod.SAMPLETOTRACKACCELDECEL, Module1.PlaybackMethod);
            Assert.Equal(new[] { 0.8f, 0.1f }, new[] { Module1.Throttle, Module1.Brake });
            Module1.SetPlaybackEnabled(plugin, true);
            Assert.Equal(ePlaybackMethod.SAMPLETOTRACKACCELDECEL, Module1.PlaybackMethod);
            Module1.SetPlaybackEnabled(plugin, false);
            Assert.Equal(ePlaybackMethod.NONE, Module1.PlaybackMethod);
        }

        [Fact]
        public void HashIsFnv1OverThe68ByteEngineControlData()
        {
            byte[] data = Engine.ToBytes();
            Assert.Equal(68, data.Length);
            // Reference FNV-1: begin at the offset basis, then for each byte multiply by the FNV
            // prime, wrapping at 32 bits, and XOR the byte in.
            uint expected = 2166136261u;
            foreach (byte b in data)
                expected = (expected * 16777619u) ^ b;
            AK.Hash32 hash;
            // ComputeHash fills the given Hash32 and returns a pointer whose Value is compared.
            Assert.Equal(expected, Module1.ComputeHash(plugin, &hash)->Value);

            // The last field of the block counts too.
            Engine.PopsLoad = 0.61f;
            AK.Hash32 changed;
            Assert.NotEqual(hash.Value, Module1.ComputeHash(plugin, &changed)->Value);
        }

        [Fact]
        public void DialogInfoAndTheDrivingPanelsMessages()
        {
            uint id = 0;
            // Starts as a non-null dummy, so the test can see the settings dialog set the table to
            // null.
            PopulateTableItem* table = (PopulateTableItem*)1;
            Assert.True(Module1.GetDialogInfo(plugin, IAudioPlugin.eDialog.SettingsDialog, &id, &table));
            Assert.Equal(10u, id);
            Assert.True(table == null);
            Assert.True(Module1.GetDialogInfo(plugin, IAudioPlugin.eDialog.ContentsEditorDialog, &id, &table));
            Assert.Equal(9u, id);
            // An unknown dialog value returns false and leaves id as preset.
            id = 1;
            Assert.False(Module1.GetDialogInfo(plugin, (IAudioPlugin.eDialog)7, &id, &table));
            Assert.Equal(1u, id);

            // BuildUp injects the container's services into a panel made with new, so its controls
            // reach the plug-in.
            var panel = EvriTec.Core.Unity.UnityContainer.BuildUp(new REVPhysicsSimControl());
            // Slider values are percentages: 60 gives throttle 0.6 and accel/decel playback, 30
            // gives load 0.3 and rpm/load playback, and unchecking Driving turns playback off.
            panel.Throttle.Value = 60;
            Assert.Equal(ePlaybackMethod.SAMPLETOTRACKACCELDECEL, Module1.PlaybackMethod);
            Assert.Equal(0.6f, Module1.Throttle);
            panel.Load.Value = 30;
            Assert.Equal(ePlaybackMethod.SAMPLETOTRACKRPMLOAD, Module1.PlaybackMethod);
            Assert.Equal(0.3f, Module1.Load);
            panel.Driving.Checked = false;
            Assert.Equal(ePlaybackMethod.NONE, Module1.PlaybackMethod);

            // A reset queued during a slider drag is applied when the slider is released.
            Engine.ThrottleAttack = 0.9f;
            Send(new MouseDownStart());
            // During the drag, ResetProperty, even with null arguments, only sets the state flag
            // and leaves ThrottleAttack at 0.9; MouseDownFinish clears the flag and the default
            // 0.2 returns.
            Module1.ResetProperty(plugin, null, null, null);
            Assert.Equal(1, *(P + Module1.StateFlagOffset));
            Assert.Equal(0.9f, Engine.ThrottleAttack);
            Send(new MouseDownFinish());
            Assert.Equal(0, *(P + Module1.StateFlagOffset));
            Assert.Equal(0.2f, Engine.ThrottleAttack);
        }

        [Fact]
        public void ConvertMediaFileCompilesTheModelAt48kHzByDefault()
        {
            string source = HostExample.MakeModel(Path.Combine(Path.GetTempPath(), "plugin-tests-" + Guid.NewGuid().ToString("N")));
            string dest = Path.ChangeExtension(source, ".mod");
            // Pinned so the strings can be passed as native character pointers.
            fixed (char* sourcePtr = source, destPtr = dest)
            {
                var converter = (REVModelMediaConverter*)Module1.GetMediaConverter(plugin);
                Assert.Equal(ConversionResult.ConversionSuccess, Module1.ConvertMediaFile(converter, null, sourcePtr, destPtr, 0, 0, null, null));
            }
            // The expected bytes are this model serialized with default properties at 48000 Hz and
            // the model's own window size.
            var model = Model.LoadSessionFromFile(source);
            var properties = CreateProperties.Default();
            properties.SamplingRate = 48000;
            properties.WindowSize = model.WindowSize;
            var expected = new AccelDecelModelSerialization().Serialize(model, properties);
            Assert.Equal(expected, File.ReadAllBytes(dest));
            Directory.Delete(Path.GetDirectoryName(source), true);
        }

        [Fact]
        public void CreatePluginStartsTheManagedPartAndStartupChecksTheRegistry()
        {
            // The constructor's CreatePlugin has already loaded the managed assembly and filled
            // the shared container.
            Assert.True(Module1.PluginAvailable);
            Assert.Equal("REVManagedWWise", Assemblies.REVManagedAssembly.GetName().Name);
            Assert.NotNull(EvriTec.Core.Unity.UnityContainer.Resolve<INotificationManager>());
            string error = null;
            // CheckRegistry returns 1 here and sets error to the registry-not-found message.
            Assert.Equal(1, new Startup().CheckRegistry(ref error));
            Assert.StartsWith("Failed to find SolvoTra Registry.", error);
        }
    }
}
