// Stand-in for the authoring tool's plug-in interfaces (the host that loads the plug-in and calls
// Module1.CreatePlugin). Plain declarations with only what Module1 uses: the host hands the plug-in
// pointers to these, and the plug-in stores them or writes into them.

internal struct IPluginBase { }

internal struct IAudioPlugin
{
    internal enum eDialog { SettingsDialog, ContentsEditorDialog }

    internal enum NotifyInnerObjectOperation { InnerObjectAdded, InnerObjectRemoved }
}

internal struct IPluginPropertySet { }

internal struct IPluginObjectMedia { }

internal struct IPluginObjectStore { }

internal struct IPluginMediaConverter { }

internal struct PopulateTableItem { }

internal enum ConversionResult { ConversionSuccess }

internal struct IWriteString { }

internal struct IProgress { }

internal struct _GUID { }

internal struct WindowHandle { }

namespace AK
{
    internal struct IXmlTextReader { }

    internal struct IXmlTextWriter { }

    internal struct Hash32
    {
        internal uint Value;
    }
}
