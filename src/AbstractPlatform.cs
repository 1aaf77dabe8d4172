/*
 * Keeps the first platform component created as a static singleton that reports an ID string; the
 * PC variant returns the device identifier's ASCII bytes as Base64.
 */
using UnityEngine;
using System;
using System.Text;

public abstract class AbstractPlatform : MonoBehaviour
{
    public static AbstractPlatform Instance { get; private set; }

    internal virtual void Awake()
    {
        if (ReferenceEquals(Instance, null))
        {
            Instance = this;
        }
        else
        {
            // Removes only this duplicate component, not its GameObject.
            Destroy(this);
            Debug.LogWarning("Tried to create multiple instances of a singleton.");
        }
    }
    public abstract string GetUniqueID();
}

public class BasePCPlatform : AbstractPlatform
{
    public override string GetUniqueID()
    {
        return Convert.ToBase64String(Encoding.ASCII.GetBytes(SystemInfo.deviceUniqueIdentifier));
    }
}
