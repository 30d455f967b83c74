/*
 * Static helpers that read Steam avatar image size and RGBA pixels only while Steam is running,
 * logging any exception instead of throwing it.
 */
using System;
using UnityEngine;
using Steamworks;

namespace Biped
{
    public class LobbyUtils
    {
        public static bool GetImageSize(int avatarHandle, out uint nWidth, out uint nHeight)
        {
            try
            {
                if (SteamAPI.IsSteamRunning())
                {
                    return SteamUtils.GetImageSize(avatarHandle, out nWidth, out nHeight);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }

            // Reached when Steam is not running or the call threw: reports a 0 by 0 image and
            // false.
            nWidth = 0;
            nHeight = 0;
            return false;
        }

        public static void GetImageRGBA(int iImage, byte[] arrImage, int length)
        {
            try
            {
                if (SteamAPI.IsSteamRunning())
                {
                    // On any failure the buffer is left unchanged.
                    SteamUtils.GetImageRGBA(iImage, arrImage, length);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }
    }
}
