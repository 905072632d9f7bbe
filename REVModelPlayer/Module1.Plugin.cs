using System;
using SolvoTra.WWise;
using SolvoTra.Data.Messages;

internal static partial class Module1
{
    /// <summary>
    /// Whether the plug-in's managed start went well. It runs when Module1 is first used, so the
    /// host's first CreatePlugin starts REVManagedWWise (install folder, assembly resolve,
    /// Initialize) before it builds an instance.
    /// </summary>
    internal static bool PluginAvailable = Assemblies.Resolve() == 0;

    /// <summary>
    /// The ids the host asks CreatePlugin for; they must match the plug-in's registration with the
    /// authoring tool.
    /// </summary>
    internal const ushort CompanyId = 64;
    internal const ushort PluginId = 100;

    /// <summary>
    /// Builds the plug-in in the raw block: every slot starts at zero, each handle slot gets its
    /// GCHandle, the control data the plug-in keeps starts at its defaults, and the delegate
    /// handler and media converter are attached.
    /// </summary>
    internal static unsafe REVModelPlayerPlugin* ConstructPlugin(REVModelPlayerPlugin* s)
    {
        byte* p = (byte*)s;
        for (uint i = 0; i < PluginSize; i++)
        {
            p[i] = 0;
        }
        AllocHandle((ViewHandle*)(p + ViewOffset));
        AllocPluginHandle((PluginHandle*)(p + ModelPlayerOffset));
        SetEngineSimControl(AllocEngineSimHandle((EngineSimHandle*)(p + EngineSimOffset)), new SolvoTra.Wrappers.EngineSimulationControlData());
        SetAccelDecelControl(AllocAccelDecelHandle((AccelDecelHandle*)(p + AccelDecelOffset)), new SolvoTra.Wrappers.AccelDecelModelControlData());
        AllocModelHandle((ModelHandle*)(p + ModelOffset));
        DelegateHandler handler = new DelegateHandler(s);
        SetDelegateHandler(AllocDelegateHandle((DelegateHandleStore*)(p + DelegateHandlerOffset)), handler);
        AllocGcHandle(p + MediaConverterOffset + ConverterHandleOffset);
        SetMediaConverter((msclr.MediaConverterAutoHandle*)(p + MediaConverterOffset + ConverterHandleOffset), new MediaConverter());
        handler.Initialize();
        return s;
    }

    internal static unsafe void DestructPlugin(REVModelPlayerPlugin* s)
    {
        byte* p = (byte*)s;
        DisposePlugin(s);
        FreeHandle((ViewHandle*)(p + ViewOffset));
        FreePluginHandle((PluginHandle*)(p + ModelPlayerOffset));
        FreeEngineSimHandle((EngineSimHandle*)(p + EngineSimOffset));
        FreeAccelDecelHandle((AccelDecelHandle*)(p + AccelDecelOffset));
        FreeModelHandle((ModelHandle*)(p + ModelOffset));
        FreeDelegateHandle((DelegateHandleStore*)(p + DelegateHandlerOffset));
        FreeMediaConverterHandle((MediaConverterHandle*)(p + MediaConverterOffset + ConverterHandleOffset));
    }

    /// <summary>
    /// Queues a reset; the value counts the requests since the last reset was applied.
    /// </summary>
    internal static unsafe void RequestReset(REVModelPlayerPlugin* s)
    {
        byte* p = (byte*)s;
        *(p + PendingResetOffset) = 1;
        *(int*)(p + PendingResetValueOffset) += 1;
    }

    /// <summary>
    /// Puts the control data the plug-in keeps back to its defaults, however many requests were
    /// queued, and clears the queue.
    /// </summary>
    internal static unsafe void ApplyReset(REVModelPlayerPlugin* s, int requests)
    {
        byte* p = (byte*)s;
        SolvoTra.Wrappers.EngineSimulationControlData engine = GetEngineSimControl((EngineSimHandle*)(p + EngineSimOffset));
        if (engine != null)
        {
            InitEngineControlData((SolvoTra.EngineSimulationControlData*)engine.This);
        }
        SolvoTra.Wrappers.AccelDecelModelControlData accelDecel = GetAccelDecelControl((AccelDecelHandle*)(p + AccelDecelOffset));
        if (accelDecel != null)
        {
            InitAccelDecelControlData((SolvoTra.AccelDecelModelControlData*)accelDecel.This);
        }
        *(p + PendingResetOffset) = 0;
        *(int*)(p + PendingResetValueOffset) = 0;
    }

    /// <summary>
    /// Marks a slider drag in the state flag (set on press, cleared on release).
    /// </summary>
    internal static unsafe void SetDragging(REVModelPlayerPlugin* s, bool dragging)
    {
        *((byte*)s + StateFlagOffset) = (byte)(dragging ? 1 : 0);
    }

    internal static unsafe void OnEngineSimulationControlDataChanged(REVModelPlayerPlugin* s, EngineSimulationControlDataChanged data)
    {
        SetControlDataField(GetEngineSimControl((EngineSimHandle*)((byte*)s + EngineSimOffset)), data);
    }

    internal static unsafe void OnModelControlDataChanged(REVModelPlayerPlugin* s, ModelControlDataChanged data)
    {
        SetControlDataField(GetAccelDecelControl((AccelDecelHandle*)((byte*)s + AccelDecelOffset)), data);
    }

    /// <summary>
    /// Writes the changed field, named by the message, into the plug-in's own copy of the control
    /// data, which the hash and the sound runtime read.
    /// </summary>
    private static void SetControlDataField(object controlData, ControlDataChanged data)
    {
        System.Reflection.PropertyInfo property = controlData.GetType().GetProperty(data.FieldName);
        property.SetValue(controlData, Convert.ChangeType(data.Value, property.PropertyType), null);
    }
}
