/*
 * Uses the Steam user ID as the unique ID when Steam is initialized and the device-based ID
 * otherwise; Awake also attaches a SteamManager.
 */
using UnityEngine;
using Steamworks;

public class PCSteamPlatform : BasePCPlatform
{
    string uniqueID;

    SteamManager steamManager;

    internal override void Awake()
    {
        base.Awake();

        steamManager = gameObject.AddComponent<SteamManager>();
    }

    public override string GetUniqueID()
    {
        if (!SteamManager.Initialized)
        {
            Debug.LogWarning("Steam is not initialised.");
            return base.GetUniqueID();
        }
        // The ID is cached after the first valid lookup; an invalid ID leaves it null, so null is
        // returned and the next call tries again.
        if (uniqueID == null)
        {
            CSteamID steamID = SteamUser.GetSteamID();
            if (steamID.IsValid())
            {
                uniqueID = steamID.ToString();
            }
        }
        return uniqueID;
    }

    public SteamManager GetSteamManager()
    {
        return steamManager;
    }
}
