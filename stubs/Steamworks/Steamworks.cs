// Stand-in for the Steamworks API (namespace Steamworks): there is no Steam client here, so no user is signed in and every Steam
// ID is invalid (0).
using System.Globalization;

namespace Steamworks
{
	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong id) { m_SteamID = id; }

		public bool IsValid() { return m_SteamID != 0; }

		public override string ToString() { return m_SteamID.ToString(CultureInfo.InvariantCulture); }
	}

	public static class SteamUser
	{
		// The signed-in user; without a Steam client, none (an invalid ID).
		public static CSteamID GetSteamID() { return new CSteamID(0); }
	}
}
