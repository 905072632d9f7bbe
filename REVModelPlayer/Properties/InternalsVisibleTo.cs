using System.Runtime.CompilerServices;

// The example host and the tests call Module1 as the authoring tool does.
[assembly: InternalsVisibleTo("HostExample")]
[assembly: InternalsVisibleTo("Plugin.Tests")]
