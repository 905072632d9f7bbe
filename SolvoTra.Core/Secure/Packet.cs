/*
 * Pairs a metadata object with references whose handlers supply extra bytes once their write
 * positions are known.
 */
using System.Collections.Generic;

namespace SolvoTra.Core.Secure
{
	public class Packet<TDataType>
		where TDataType : class
	{
		public TDataType MetaData;

		public List<Reference> References = new List<Reference>();
	}
}
