/*
 * Loads the managed WWise assembly once and drives its Startup type by reflection. It builds a
 * Startup instance, calls SetupAssemblies, and calls Initialize only if setup returned zero,
 * passing whichever integer it reached back as the result. The static assembly field doubles as
 * the once-only guard.
 */
using System;
using System.Linq;

namespace SolvoTra.WWise
{
    partial class Assemblies
    {
        static public System.Reflection.Assembly REVManagedAssembly;

        public static int Resolve()
        {
            // Once the assembly is stored, later calls return 0 without running setup again, even
            // if the first setup returned an error.
            if( REVManagedAssembly == null )
            {
                // Hook up event shim from DLL that was created statically compiled
                System.AppDomain.CurrentDomain.AssemblyResolve += new System.ResolveEventHandler( Assemblies.MyResolveEventHandler );
                // The resolve handler is attached before this load so it can take part in
                // resolving it.
                REVManagedAssembly = System.Reflection.Assembly.Load( "REVManagedWWise.dll" );

                System.Type StartupClass = REVManagedAssembly.GetType( "REVManagedWWise.Startup" );
                object SetupReturnObject;
                object Instance = StartupClass.GetConstructor( System.Type.EmptyTypes ).Invoke( new object[0] );
                SetupReturnObject = StartupClass.GetMethod( "SetupAssemblies" ).Invoke( Instance, new object[0] );

                // Non-zero means error.
                if ( (int)SetupReturnObject != 0 )
                    return (int)SetupReturnObject;

                // No errors on assembly setup.  Init it all externally
                return (int)StartupClass.GetMethod( "Initialize" ).Invoke( Instance, new object[0] );
            }
            else
                return 0;
        }
    }
}
