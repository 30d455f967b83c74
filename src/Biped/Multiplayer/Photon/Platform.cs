namespace Biped.Multiplayer.Photon
{
	/// <summary>
	/// The player's platform, published in the room (C3) and as the player property "Platform";
	/// it chooses the platform icon shown beside a name.
	/// </summary>
	public enum Platform
	{
		PC,
		PS,
		XBOX,
		Switch
	}
}
