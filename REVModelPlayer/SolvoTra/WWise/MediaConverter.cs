using System.IO;
using SolvoTra.Core.Data;
using SolvoTra.Core.Secure;

namespace SolvoTra.WWise
{
    /// <summary>
    /// Converts the REV model the host holds as media (.model) into the compiled model file the
    /// sound runtime plays (.mod), as REV.Utility's compilemodel does.
    /// </summary>
    public class MediaConverter
    {
        /// <summary>
        /// A non-zero metaDataOnly leaves the sample data out, as compilemodel's metaDataOnly=true.
        /// </summary>
        public void Convert( int metaDataOnly, string sourceFile, string destFile, int sampleRate )
        {
            Model model = Model.LoadSessionFromFile( sourceFile );
            CreateProperties properties = CreateProperties.Default();
            properties.MetaDataOnly = metaDataOnly != 0;
            properties.SamplingRate = sampleRate;
            properties.WindowSize = model.WindowSize;
            File.WriteAllBytes( destFile, new AccelDecelModelSerialization().Serialize( model, properties ) );
        }
    }
}
