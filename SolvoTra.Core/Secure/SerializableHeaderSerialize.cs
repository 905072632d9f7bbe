using System.IO;
using System.Linq;
using SolvoTra.Wrappers;

namespace SolvoTra.Core.Secure
{
	public abstract partial class SerializableHeader
	{
		/// <summary>
		/// Writes the header, then the data of each reference in priority order (stable), giving
		/// each handler the byte position at which its data starts. Offsets the handlers store
		/// in the header are only written by the next call, so callers serialize twice.
		/// </summary>
		protected byte[] Serialize<T>(Packet<T> packet, CreateProperties properties)
			where T : class, ISerialableWrapper
		{
			using (var stream = new MemoryStream())
			{
				var header = packet.MetaData.Serialize();
				stream.Write(header, 0, header.Length);

				foreach (var reference in packet.References.OrderBy(GetPriority<T>).ToList())
				{
					var data = reference.Handler((uint)stream.Position);
					stream.Write(data, 0, data.Length);
				}

				return stream.ToArray();
			}
		}
	}
}
