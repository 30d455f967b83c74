/*
 * Compares message ids by enum value and hashes each id as its integer value, for use as keys in
 * hashed collections.
 */
using System.Collections.Generic;

namespace Biped
{
	public class NetMsgIdEqualityCompare : IEqualityComparer<NetMsgId>
	{
		public bool Equals(NetMsgId first, NetMsgId second)
		{
			return first == second;
		}

		public int GetHashCode(NetMsgId instance)
		{
			return (int)instance;
		}
	}
}
