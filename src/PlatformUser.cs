/*
 * Holds a user on a platform in serializable form. Two users are equal when UserId and UserNick
 * both match; Platform, Connected and Avatar are ignored. The hash code combines the same two
 * fields, so it agrees with Equals.
 */
using System;
using UnityEngine;
using Biped.Multiplayer.Photon;

[Serializable]
public class PlatformUser
{
    public string UserNick;
    public string UserId;
    public Platform Platform;
    public bool Connected;
    public Sprite Avatar;

    public override bool Equals(object obj)
    {
        if (!(obj is PlatformUser))
        {
            return false;
        }

        PlatformUser user = (PlatformUser)obj;
        return user.UserId.Equals(this.UserId) && user.UserNick.Equals(this.UserNick);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(this.UserNick, this.UserId);
    }
}
