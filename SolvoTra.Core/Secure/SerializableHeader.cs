/*
 * Base for the serializers; this part holds a protected constructor and a helper that reads a
 * reference's MetaDataPriority as an int.
 */
using SolvoTra.Wrappers;

namespace SolvoTra.Core.Secure
{
	public abstract partial class SerializableHeader
	{
		protected SerializableHeader()
		{
		}

		private static int GetPriority<TDataType>(Reference x)
			where TDataType : class, ISerialableWrapper
		{
			return (int) x.MetaDataPriority;
		}
	}
}
