// Namespaces that files import but take no type from.
namespace SolvoTra.Core.Analysis { }
namespace SolvoTra.Core.Track { }
namespace SolvoTra.Core.Wave.AIFF { }
namespace SolvoTra.Core.Wave.WAV { }
namespace REV.Audio { }
namespace REV.Managed { }

// Imported from another assembly (006), where a namespace without a type is not seen.
namespace REV.Core.Diagnostics
{
    internal static class Placeholder { }
}
