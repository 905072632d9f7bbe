/*
 * Creates, configures and tears down a Wwise authoring plugin whose state lives in a raw unmanaged
 * block, reading and writing its fields at fixed byte offsets. Host callbacks such as reset
 * requests, dialog lookups, playback control and media conversion are routed to these methods.
 * They turn those callbacks into engine playback calls or writes into that block. Managed objects
 * are reached from the native block through GCHandle slots: Alloc helpers create a handle with a
 * null target, Set helpers retarget it, and Get helpers read it back. Teardown clears those
 * targets and closes the model player's control data before the delegate handler is destroyed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using AK.Wwise;
using SolvoTra.WWise;
using REVManagedWWise;

internal static partial class Module1
{
    // Pointer and handle slots are IntPtr.Size wide (the 32-bit layout's 4-byte slots), so they do
    // not overlap under a 64-bit runtime.
    internal static readonly uint PluginSize = (uint)(18 * IntPtr.Size + 12);
    /// <summary>
    /// Each offset is a byte offset into the plugin block, computed as slot index times pointer
    /// size. For example, ModelOffset is 13*4=52 with 4-byte pointers and 13*8=104 with 8-byte
    /// pointers.
    /// </summary>
    internal static readonly int PropertySetOffset = 6 * IntPtr.Size;
    internal static readonly int ObjectMediaOffset = 7 * IntPtr.Size;
    internal static readonly int ObjectStoreOffset = 8 * IntPtr.Size;
    internal static readonly int ViewOffset = 9 * IntPtr.Size;
    internal static readonly int ModelPlayerOffset = 10 * IntPtr.Size;
    internal static readonly int EngineSimOffset = 11 * IntPtr.Size;
    internal static readonly int AccelDecelOffset = 12 * IntPtr.Size;
    internal static readonly int ModelOffset = 13 * IntPtr.Size;
    internal static readonly int DelegateHandlerOffset = 14 * IntPtr.Size;
    internal static readonly int MediaConverterOffset = 15 * IntPtr.Size;
    /// <summary>
    /// The pending-reset byte, its int value at +4 and the state byte at +8 all fit in the trailing
    /// 12 bytes of PluginSize. With 8-byte pointers they sit at 144, 148 and 152, inside a 156-byte
    /// block.
    /// </summary>
    internal static readonly int PendingResetOffset = 18 * IntPtr.Size;
    internal static readonly int PendingResetValueOffset = PendingResetOffset + 4;
    internal static readonly int StateFlagOffset = PendingResetOffset + 8;
    /// <summary>
    /// This offset is measured from the start of a REVModelMediaConverter, not the plugin block,
    /// and is used only by ConvertMediaFile.
    /// </summary>
    internal static readonly int ConverterHandleOffset = 2 * IntPtr.Size;
    /// <summary>
    /// The same count is written into the engine control header and is the number of bytes
    /// ComputeHash reads.
    /// </summary>
    private const int EngineControlDataSize = 68;
    /// <summary>
    /// This rate is substituted when the host passes a sample rate of zero.
    /// </summary>
    private const uint DefaultSampleRate = 48000u;

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe partial void* AllocateMemory(uint size);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe partial void DeleteMemory(void* memory);

    [DllImport("msvcr100.dll", EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    private static extern unsafe void* malloc(uint size);

    [DllImport("msvcr100.dll", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    private static extern unsafe void free(void* memory);

    [DllImport("kernel32.dll", EntryPoint = "VirtualAlloc", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    private static extern unsafe void* VirtualAlloc(void* address, uint size, uint allocationType, uint protect);

    [DllImport("kernel32.dll", EntryPoint = "VirtualFree", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    private static extern unsafe int VirtualFree(void* address, uint size, uint freeType);

    [DllImport("user32.dll", EntryPoint = "GetDlgItem", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    private static extern unsafe WindowHandle* GetDlgItem(WindowHandle* dialog, int itemId);

    [DllImport("user32.dll", EntryPoint = "EnableWindow", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    private static extern unsafe int EnableWindow(WindowHandle* window, int enable);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe partial SolvoTra.PhysicsSimulator* InitPhysicsSimulator(SolvoTra.PhysicsSimulator* simulator);

    [SuppressUnmanagedCodeSecurity]
    internal static unsafe partial void ApplyPhysicsControl(SolvoTra.PhysicsSimulator* simulator, SolvoTra.VehiclePhysicsControlData* controlData);

    [SuppressUnmanagedCodeSecurity]
    internal static partial float GetPhysicsValue();

    [SuppressUnmanagedCodeSecurity]
    internal static partial void SetThrottleLoad(float throttle, float brake);

    [SuppressUnmanagedCodeSecurity]
    internal static partial void SetPlaybackMethod(ePlaybackMethod method);

    [SuppressUnmanagedCodeSecurity]
    internal static partial void SetRpmLoad(float rpm, float load);

    /// <summary>
    /// Returns null unless the plugin is available and both IDs match. Otherwise it allocates
    /// PluginSize bytes and constructs the plugin in place, so the caller gets either a constructed
    /// plugin or null.
    /// </summary>
    internal static unsafe IPluginBase* CreatePlugin(ushort in_usCompanyID, ushort in_usPluginID)
    {
        if (PluginAvailable && in_usCompanyID == CompanyId && in_usPluginID == PluginId)
        {
            // PluginSize (84 with 4-byte pointers) must cover every field offset below; the
            // highest, StateFlagOffset, is 80, leaving one 4-byte slot.
            REVModelPlayerPlugin* memory = (REVModelPlayerPlugin*)AllocateMemory(PluginSize);
            // The flag stays false only when ConstructPlugin throws. The finally block then frees
            // the block before the exception propagates, so a half-built plugin never leaks.
            bool constructed = false;
            REVModelPlayerPlugin* plugin;
            try
            {
                // A failed allocation yields a null plugin without calling the constructor. Null
                // is then handed back as the result.
                plugin = memory != null ? ConstructPlugin(memory) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    DeleteMemory(memory);
                }
            }
            return (IPluginBase*)plugin;
        }
        return null;
    }

    /// <summary>
    /// Blocks from this method must be released through FreeMemory, so that malloc and free come
    /// from the same C runtime.
    /// </summary>
    internal static unsafe void* AllocMemory(uint in_size)
    {
        return malloc(in_size);
    }

    internal static unsafe void FreeMemory(void* in_ptr)
    {
        free(in_ptr);
    }

    internal static unsafe void* AllocVirtualMemory(void* in_pMemAddress, uint in_size, uint in_dwAllocationType, uint in_dwProtect)
    {
        return VirtualAlloc(in_pMemAddress, in_size, in_dwAllocationType, in_dwProtect);
    }

    /// <summary>
    /// The VirtualFree return value is discarded, so a failed release goes unreported.
    /// </summary>
    internal static unsafe void FreeVirtualMemory(void* in_pMemAddress, uint in_size, uint in_dwFreeType)
    {
        VirtualFree(in_pMemAddress, in_size, in_dwFreeType);
    }

    /// <summary>
    /// Writes defaults field by field: floats, a one-byte value at offset 24, a short 1 at offset 0
    /// and EngineControlDataSize at offset 2. Offsets run up to byte 67, so the struct must be at
    /// least 68 bytes.
    /// </summary>
    internal static unsafe SolvoTra.EngineSimulationControlData* InitEngineControlData(SolvoTra.EngineSimulationControlData* s)
    {
        byte* p = (byte*)s;
        *(float*)(p + 4) = 0.2f;
        *(float*)(p + 8) = 0.05f;
        *(float*)(p + 12) = 1.5f;
        *(float*)(p + 16) = 0.25f;
        *(float*)(p + 20) = 0.02f;
        *(float*)(p + 28) = 8f;
        *(float*)(p + 32) = 0.2f;
        *(p + 24) = 1;
        *(float*)(p + 36) = 12f;
        *(float*)(p + 40) = 0f;
        *(float*)(p + 44) = 0.3f;
        *(float*)(p + 48) = 0.3f;
        *(float*)(p + 52) = 0.7f;
        *(float*)(p + 56) = 0.6f;
        *(float*)(p + 60) = 0.5f;
        *(float*)(p + 64) = 0.6f;
        *(short*)p = 1;
        *(short*)(p + 2) = EngineControlDataSize;
        return s;
    }

    /// <summary>
    /// Writes default floats and ints, a byte at 48, a short 1 at offset 0 and 72 at offset 2.
    /// Writes reach byte 71.
    /// </summary>
    internal static unsafe SolvoTra.GranularModelControlData* InitGranularControlData(SolvoTra.GranularModelControlData* s)
    {
        byte* p = (byte*)s;
        *(float*)(p + 4) = 1f;
        *(float*)(p + 8) = 0.7f;
        *(float*)(p + 12) = 1f;
        *(float*)(p + 20) = 3f;
        *(float*)(p + 24) = 6f;
        *(int*)(p + 28) = 20;
        *(int*)(p + 16) = 2;
        *(int*)(p + 32) = 0;
        *(int*)(p + 36) = 40;
        *(int*)(p + 40) = 15;
        *(int*)(p + 44) = 500;
        *(p + 48) = 1;
        *(int*)(p + 52) = 100;
        *(float*)(p + 60) = 0.7f;
        *(float*)(p + 56) = 0f;
        *(short*)p = 1;
        *(float*)(p + 64) = 0f;
        *(float*)(p + 68) = 0f;
        *(short*)(p + 2) = 72;
        return s;
    }

    internal static unsafe SolvoTra.AccelDecelModelControlData* InitAccelDecelControlData(SolvoTra.AccelDecelModelControlData* s)
    {
        // The granular defaults are written first and then selectively overwritten. For example,
        // the float at offset 8 goes from 0.7 to 0.2. Offsets from 72 onward are added beyond the
        // granular layout, up to byte 127, so the struct needs 128 bytes.
        InitGranularControlData((SolvoTra.GranularModelControlData*)s);
        byte* p = (byte*)s;
        *(float*)(p + 8) = 0.2f;
        *(float*)(p + 12) = 1f;
        *(float*)(p + 76) = 0.8f;
        *(float*)(p + 80) = 0f;
        *(float*)(p + 116) = 1f;
        *(float*)(p + 88) = 1f;
        *(float*)(p + 92) = 1f;
        *(float*)(p + 96) = 0.01f;
        *(float*)(p + 100) = 0.2f;
        *(float*)(p + 104) = 0.3f;
        *(float*)(p + 112) = 0.7f;
        *(int*)(p + 108) = 3;
        *(p + 84) = 0;
        *(int*)(p + 120) = 1;
        *(float*)(p + 124) = 0.1f;
        *(short*)p = 1;
        *(short*)(p + 72) = 128;
        return s;
    }

    internal static unsafe void FinalizePlugin(REVModelPlayerPlugin* s)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool InitPlugin(REVModelPlayerPlugin* s, IAudioPlugin* io_pWObject)
    {
        return true;
    }

    internal static unsafe IPluginObjectMedia* GetPluginMedia(REVModelPlayerPlugin* s)
    {
        // Reads back the pointer that SetObjectMedia stored in the same slot.
        return *(IPluginObjectMedia**)((byte*)s + ObjectMediaOffset);
    }

    internal static unsafe void DeletePlugin(REVModelPlayerPlugin* s)
    {
        // A null pointer is ignored. The destructor runs before the block is handed back to
        // DeleteMemory, which is the counterpart of the AllocateMemory call in CreatePlugin.
        if (s != null)
        {
            DestructPlugin(s);
            DeleteMemory(s);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TerminatePlugin(REVModelPlayerPlugin* s)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool LoadPluginXml(REVModelPlayerPlugin* s, AK.IXmlTextReader* in_pReader)
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool SavePluginXml(REVModelPlayerPlugin* s, AK.IXmlTextWriter* in_pWriter)
    {
        return false;
    }

    internal static unsafe void SetPropertySet(REVModelPlayerPlugin* s, IPluginPropertySet* in_pPSet)
    {
        *(IPluginPropertySet**)((byte*)s + PropertySetOffset) = in_pPSet;
    }

    internal static unsafe void SetObjectMedia(REVModelPlayerPlugin* s, IPluginObjectMedia* in_pObjectMedia)
    {
        *(IPluginObjectMedia**)((byte*)s + ObjectMediaOffset) = in_pObjectMedia;
    }

    internal static unsafe void SetObjectStore(REVModelPlayerPlugin* s, IPluginObjectStore* in_pObjectStore)
    {
        *(IPluginObjectStore**)((byte*)s + ObjectStoreOffset) = in_pObjectStore;
    }

    internal static unsafe void ResetProperty(REVModelPlayerPlugin* s, IPluginPropertySet* in_pPSet, _GUID* in_guidPlatform, char* in_pszPropertyName)
    {
        // Every property change, whatever the set, platform or name, is turned into the same reset
        // request.
        RequestReset(s);
    }

    internal static unsafe void ResetInnerObject(REVModelPlayerPlugin* s, IPluginPropertySet* in_pPSet, uint in_uiIndex, IAudioPlugin.NotifyInnerObjectOperation in_eOperation)
    {
        // The inner-object index and operation are ignored, so any inner-object change also
        // requests a reset.
        RequestReset(s);
    }

    internal static unsafe void ProcessPendingReset(REVModelPlayerPlugin* s)
    {
        byte* p = (byte*)s;
        // Only the first byte is tested as the pending flag. The int stored four bytes later is
        // the value passed to ApplyReset.
        if (*(p + PendingResetOffset) != 0)
        {
            ApplyReset(s, *(int*)(p + PendingResetValueOffset));
        }
    }

    internal static unsafe void FreeManagedHandles(REVModelPlayerPlugin* s)
    {
        byte* p = (byte*)s;
        *(p + StateFlagOffset) = 0;
        // Only the handle targets are cleared. The GCHandle slots stay allocated and can be
        // retargeted later.
        SetEngineSimControl((EngineSimHandle*)(p + EngineSimOffset), null);
        SetAccelDecelControl((AccelDecelHandle*)(p + AccelDecelOffset), null);
        PluginHandle* player = (PluginHandle*)(p + ModelPlayerOffset);
        // The null check guards the unchecked lookups below, which would fail with a null
        // reference if no model player were set.
        if (GetModelPlayer(player) != null)
        {
            GetModelPlayerUnchecked(player).GetModelControl().EngineSimulationControl.Close();
            GetModelPlayerUnchecked(player).GetModelControl().GranularDataControl.Close();
        }
        // Here the model target is released after the player's controls are closed.
        SetModel((ModelHandle*)(p + ModelOffset), null);
    }

    internal static unsafe void EnableDialogItem(WindowHandle* in_hWnd, uint Idc, [MarshalAs(UnmanagedType.U1)] bool enabled)
    {
        WindowHandle* item = GetDlgItem(in_hWnd, (int)Idc);
        if (item != null)
        {
            EnableWindow(item, enabled ? 1 : 0);
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetDialogInfo(REVModelPlayerPlugin* s, IAudioPlugin.eDialog in_eDialog, uint* out_uiDialogID, PopulateTableItem** out_pTable)
    {
        // Only the settings and contents-editor dialogs have resources, with IDs 10 and 9, and
        // neither uses a populate table.
        switch (in_eDialog)
        {
            case IAudioPlugin.eDialog.SettingsDialog:
                *out_uiDialogID = 10u;
                *out_pTable = null;
                return true;
            case IAudioPlugin.eDialog.ContentsEditorDialog:
                *out_uiDialogID = 9u;
                *out_pTable = null;
                return true;
        }
        // For any other dialog the out parameters are left unwritten, so the caller must check the
        // return value before reading them.
        return false;
    }

    /// <summary>
    /// Unlike FreeManagedHandles, this method also clears the pending-reset fields, releases the
    /// view target and destroys the delegate handler. The handle slots themselves are not freed
    /// here.
    /// </summary>
    internal static unsafe void DisposePlugin(REVModelPlayerPlugin* s)
    {
        byte* p = (byte*)s;
        *(p + PendingResetOffset) = 0;
        *(int*)(p + PendingResetValueOffset) = 0;
        *(p + StateFlagOffset) = 0;
        SetEngineSimControl((EngineSimHandle*)(p + EngineSimOffset), null);
        SetAccelDecelControl((AccelDecelHandle*)(p + AccelDecelOffset), null);
        SetModel((ModelHandle*)(p + ModelOffset), null);
        SetHandleTarget((ViewHandle*)(p + ViewOffset), null);
        PluginHandle* player = (PluginHandle*)(p + ModelPlayerOffset);
        if (GetModelPlayer(player) != null)
        {
            GetModelPlayerUnchecked(player).GetModelControl().EngineSimulationControl.Close();
            GetModelPlayerUnchecked(player).GetModelControl().GranularDataControl.Close();
        }
        // The delegate handler slot must still hold a target at this point, because Destroy is
        // called on whatever GetDelegateHandler returns.
        GetDelegateHandler((DelegateHandleStore*)(p + DelegateHandlerOffset)).Destroy();
    }

    internal static unsafe void SetEngineState(REVModelPlayerPlugin* s, float RPM, float load)
    {
        // The playback method is switched before the values are pushed, so RPM and load are
        // applied under the RPM/load mode.
        SetPlaybackMethod(ePlaybackMethod.SAMPLETOTRACKRPMLOAD);
        SetRpmLoad(RPM, load);
    }

    internal static unsafe void SetPlaybackEnabled(REVModelPlayerPlugin* s, [MarshalAs(UnmanagedType.U1)] bool enabled)
    {
        // Passing true does nothing, so the playback method stays as it was until SetEngineState
        // or SetThrottleBrake chooses one.
        if (!enabled)
        {
            SetPlaybackMethod(ePlaybackMethod.NONE);
        }
    }

    internal static unsafe void SetThrottleBrake(REVModelPlayerPlugin* s, float throttle, float brake)
    {
        SetPlaybackMethod(ePlaybackMethod.SAMPLETOTRACKACCELDECEL);
        // Throttle and brake are applied under the accel/decel mode that was just selected.
        SetThrottleLoad(throttle, brake);
    }

    internal static unsafe AK.Hash32* ComputeHash(REVModelPlayerPlugin* s, AK.Hash32* result)
    {
        // Uses the 32-bit FNV offset basis and prime, multiplying before XOR-ing each byte, over
        // the engine control block.
        uint hash = 2166136261u;
        // The engine-sim slot must hold a wrapper whose This pointer addresses at least
        // EngineControlDataSize readable bytes.
        IntPtr controlData = GetEngineSimControlUnchecked((EngineSimHandle*)((byte*)s + EngineSimOffset)).This;
        byte* data = (byte*)controlData.ToPointer();
        byte* end = data + EngineControlDataSize;
        for (; data < end; data++)
        {
            // The multiplication wraps modulo 2^32 because the hash is a uint. For example, a
            // first byte of 0 gives 2166136261*16777619 mod 2^32.
            hash = (hash * 16777619u) ^ *data;
        }
        *(uint*)result = hash;
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetPropertyDisplayName(REVModelPlayerPlugin* s, char* in_szPropertyName, char* out_szDisplayName, uint in_unCharCount)
    {
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetPropertyValuesName(REVModelPlayerPlugin* s, char* in_szPropertyName, char* out_szValuesName, uint in_unCharCount)
    {
        return false;
    }

    internal static unsafe void SetPropertyBlob(REVModelPlayerPlugin* s, void* in_pData, uint in_uDataSize, [MarshalAs(UnmanagedType.U1)] bool in_bNeedsByteSwap)
    {
    }

    internal static unsafe IPluginMediaConverter* GetMediaConverter(REVModelPlayerPlugin* s)
    {
        // Returns the address of the slot inside the plugin block, unlike GetPluginMedia, which
        // dereferences its slot.
        return (IPluginMediaConverter*)((byte*)s + MediaConverterOffset);
    }

    /// <summary>
    /// Allocates a Normal GCHandle with a null target and stores it in the native slot. Its target
    /// stays reachable even though the GC never scans that unmanaged memory.
    /// </summary>
    private static unsafe void AllocGcHandle(void* handle)
    {
        *(IntPtr*)handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
    }

    private static unsafe void FreeGcHandle(void* handle)
    {
        // The slot is zeroed after Free. A later FromIntPtr on the zero value throws instead of
        // reaching a freed handle.
        GCHandle.FromIntPtr(*(IntPtr*)handle).Free();
        *(IntPtr*)handle = IntPtr.Zero;
    }

    private static unsafe void SetGcTarget(void* handle, object target)
    {
        // GCHandle is a struct, but its Target setter writes into the runtime handle table, so
        // setting it on this local copy updates the shared handle.
        GCHandle gcHandle = GCHandle.FromIntPtr(*(IntPtr*)handle);
        gcHandle.Target = target;
    }

    private static unsafe object GetGcTarget(void* handle)
    {
        return GCHandle.FromIntPtr(*(IntPtr*)handle).Target;
    }

    internal static unsafe ViewHandle* AllocHandle(ViewHandle* s)
    {
        AllocGcHandle(s);
        return s;
    }

    internal static unsafe void FreeHandle(ViewHandle* s)
    {
        FreeGcHandle(s);
    }

    internal static unsafe ViewHandle* SetHandleTarget(ViewHandle* s, System.Windows.Interop.HwndSource target)
    {
        SetGcTarget(s, target);
        return s;
    }

    internal static unsafe System.Windows.Interop.HwndSource GetHandleTarget(ViewHandle* s)
    {
        return (System.Windows.Interop.HwndSource)GetGcTarget(s);
    }

    internal static unsafe PluginHandle* AllocPluginHandle(PluginHandle* s)
    {
        AllocGcHandle(s);
        return s;
    }

    internal static unsafe void FreePluginHandle(PluginHandle* s)
    {
        FreeGcHandle(s);
    }

    internal static unsafe PluginHandle* SetPluginTarget(PluginHandle* s, REVModelPlayerWWise target)
    {
        SetGcTarget(s, target);
        return s;
    }

    internal static unsafe REVModelPlayerWWise GetModelPlayer(PluginHandle* s)
    {
        return (REVModelPlayerWWise)GetGcTarget(s);
    }

    internal static unsafe REVModelPlayerWWise GetModelPlayerUnchecked(PluginHandle* s)
    {
        return (REVModelPlayerWWise)GetGcTarget(s);
    }

    internal static unsafe EngineSimHandle* AllocEngineSimHandle(EngineSimHandle* s)
    {
        AllocGcHandle(s);
        return s;
    }

    internal static unsafe void FreeEngineSimHandle(EngineSimHandle* s)
    {
        FreeGcHandle(s);
    }

    internal static unsafe EngineSimHandle* SetEngineSimControl(EngineSimHandle* s, SolvoTra.Wrappers.EngineSimulationControlData target)
    {
        SetGcTarget(s, target);
        return s;
    }

    internal static unsafe SolvoTra.Wrappers.EngineSimulationControlData GetEngineSimControl(EngineSimHandle* s)
    {
        return (SolvoTra.Wrappers.EngineSimulationControlData)GetGcTarget(s);
    }

    internal static unsafe SolvoTra.Wrappers.EngineSimulationControlData GetEngineSimControlUnchecked(EngineSimHandle* s)
    {
        return (SolvoTra.Wrappers.EngineSimulationControlData)GetGcTarget(s);
    }

    internal static unsafe AccelDecelHandle* AllocAccelDecelHandle(AccelDecelHandle* s)
    {
        AllocGcHandle(s);
        return s;
    }

    internal static unsafe void FreeAccelDecelHandle(AccelDecelHandle* s)
    {
        FreeGcHandle(s);
    }

    internal static unsafe AccelDecelHandle* SetAccelDecelControl(AccelDecelHandle* s, SolvoTra.Wrappers.AccelDecelModelControlData target)
    {
        SetGcTarget(s, target);
        return s;
    }

    internal static unsafe SolvoTra.Wrappers.AccelDecelModelControlData GetAccelDecelControl(AccelDecelHandle* s)
    {
        return (SolvoTra.Wrappers.AccelDecelModelControlData)GetGcTarget(s);
    }

    internal static unsafe SolvoTra.Wrappers.AccelDecelModelControlData GetAccelDecelControlUnchecked(AccelDecelHandle* s)
    {
        return (SolvoTra.Wrappers.AccelDecelModelControlData)GetGcTarget(s);
    }

    internal static unsafe ModelHandle* AllocModelHandle(ModelHandle* s)
    {
        AllocGcHandle(s);
        return s;
    }

    internal static unsafe void FreeModelHandle(ModelHandle* s)
    {
        FreeGcHandle(s);
    }

    internal static unsafe ModelHandle* SetModel(ModelHandle* s, SolvoTra.Core.Data.Model target)
    {
        SetGcTarget(s, target);
        return s;
    }

    internal static unsafe SolvoTra.Core.Data.Model GetModel(ModelHandle* s)
    {
        return (SolvoTra.Core.Data.Model)GetGcTarget(s);
    }

    internal static unsafe SolvoTra.Core.Data.Model GetModelUnchecked(ModelHandle* s)
    {
        return (SolvoTra.Core.Data.Model)GetGcTarget(s);
    }

    internal static unsafe DelegateHandleStore* AllocDelegateHandle(DelegateHandleStore* s)
    {
        AllocGcHandle(s);
        return s;
    }

    internal static unsafe void FreeDelegateHandle(DelegateHandleStore* s)
    {
        FreeGcHandle(s);
    }

    internal static unsafe DelegateHandleStore* SetDelegateHandler(DelegateHandleStore* s, DelegateHandler target)
    {
        SetGcTarget(s, target);
        return s;
    }

    internal static unsafe DelegateHandler GetDelegateHandler(DelegateHandleStore* s)
    {
        return (DelegateHandler)GetGcTarget(s);
    }

    internal static unsafe ConversionResult ConvertMediaFile(REVModelMediaConverter* s, _GUID* in_guidPlatform, char* in_szSourceFile, char* in_szDestFile, uint in_uSampleRate, uint in_uBlockLength, IProgress* in_pProgress, IWriteString* io_pError)
    {
        // Both paths are read as null-terminated UTF-16 strings.
        string sourceFile = new string(in_szSourceFile);
        string destFile = new string(in_szDestFile);
        if (in_uSampleRate == 0u)
        {
            in_uSampleRate = DefaultSampleRate;
        }
        // The first argument is fixed at 0 and the rate is cast to int. Success is reported unless
        // Convert throws.
        GetMediaConverter((MediaConverterHandle*)((byte*)s + ConverterHandleOffset)).Convert(0, sourceFile, destFile, (int)in_uSampleRate);
        return ConversionResult.ConversionSuccess;
    }

    internal static unsafe void FreeMediaConverterHandle(MediaConverterHandle* s)
    {
        FreeGcHandle(s);
    }

    internal static unsafe MediaConverter GetMediaConverter(MediaConverterHandle* s)
    {
        return (MediaConverter)GetGcTarget(s);
    }

    /// <summary>
    /// Assigning the object already held does nothing, so it is never disposed while still in use.
    /// Assigning a different object, or null, disposes the old one first if it is IDisposable.
    /// </summary>
    internal static unsafe void SetMediaConverter(msclr.MediaConverterAutoHandle* s, MediaConverter newConverter)
    {
        MediaConverterHandle* handle = (MediaConverterHandle*)s;
        if (!ReferenceEquals(GetMediaConverter(handle), newConverter))
        {
            if (GetMediaConverter(handle) != null)
            {
                IDisposable disposable = GetMediaConverter(handle) as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            // The new target, which may be null, is stored only after any previous converter has
            // been disposed.
            SetMediaConverterTarget(handle, newConverter);
        }
    }

    internal static unsafe MediaConverterHandle* SetMediaConverterTarget(MediaConverterHandle* s, MediaConverter target)
    {
        SetGcTarget(s, target);
        return s;
    }
}
