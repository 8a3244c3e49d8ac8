using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;

namespace Orbitron
{
	/// <summary>
	/// Contract for an object whose local data goes out and remote data comes in through XNA
	/// network packets.
	/// </summary>
	public interface IOnlineSyncTarget
	{
		// if the synchronization was successfully started then return "true"
		bool startSynchronization();
		/// <summary>
		/// Unlike the other members this returns nothing, so ending cannot report failure.
		/// </summary>
		void endSynchronization();
		
		// the target should write any parameters needed before transfer
		void prepareForSending();
		
		// the target must write its local data
		// if data was written then return "true"
		bool writeTransferRecord(PacketWriter writer);
		
		// the target must read its remote data
		// if data was read then return "true"
		bool readTransferRecord(PacketReader reader);
	}
}
