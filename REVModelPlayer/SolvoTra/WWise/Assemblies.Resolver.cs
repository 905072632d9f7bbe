using System.IO;
using System.Reflection;

namespace SolvoTra.WWise
{
    partial class Assemblies
    {
        /// <summary>
        /// The host probes only its own folder, so the plug-in's managed assemblies are looked up
        /// beside the plug-in. A name may come as a file name ("REVManagedWWise.dll") or as an
        /// assembly name; anything not found there is left to the runtime (null). CodeBase is where
        /// the plug-in was installed, also when the host runs a shadow copy of it.
        /// </summary>
        static Assembly MyResolveEventHandler( object sender, System.ResolveEventArgs args )
        {
            string name = args.Name.Split( ',' )[0];
            if( !name.EndsWith( ".dll" ) )
                name += ".dll";
            string path = Path.Combine( Path.GetDirectoryName( new System.Uri( typeof( Assemblies ).Assembly.CodeBase ).LocalPath ), name );
            return File.Exists( path ) ? Assembly.LoadFrom( path ) : null;
        }
    }
}
