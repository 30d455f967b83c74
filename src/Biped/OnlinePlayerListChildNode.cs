/*
 * Shows the two player slots of an online room, each with an icon, a name and a leader marker. On
 * enable the names and markers are hidden. Outside a net room or net game the whole root is
 * hidden; otherwise the game mode switches to online co-op, both cached slot sprites go back to
 * the default and each icon is refreshed. RefreshPlayerData shows or hides one icon from the
 * room's creature count and hands the icon and the creature's userID to GameMenuManager. The
 * coroutine GetTexture stores a downloaded avatar as a slot sprite and redraws that slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;

namespace Biped
{
public class OnlinePlayerListChildNode : GameUIChildNode
{
    public UnityEngine.GameObject Root;
    public UnityEngine.UI.Image iconPlayer01;
    public UnityEngine.UI.Image iconPlayer02;

    public TMPro.TMP_Text Player1Name;
    public TMPro.TMP_Text Player2Name;
    public UnityEngine.GameObject Player1Leader;
    public UnityEngine.GameObject Player2Leader;

    /// <summary>
    /// Both slot sprites are reset to this sprite on every enable in a net room or net game.
    /// </summary>
    public UnityEngine.Sprite _defaultSprite;

    /// <summary>
    /// These per-slot sprites are what RefreshPlayerData puts on the icons; GetTexture replaces
    /// them with downloaded avatars.
    /// </summary>
    private UnityEngine.Sprite player1Sprite_;
    private UnityEngine.Sprite player2Sprite_;

    public override ChildMenuType menuType
    {
        get { return ChildMenuType.ChildMenu_OnlinePlayerList; }
    }

    void OnEnable()
    {
        Player1Leader.SetActive(false);
        Player2Leader.SetActive(false);
        Player1Name.gameObject.SetActive(false);
        Player2Name.gameObject.SetActive(false);

        if (Game.inNetRoom || Game.isNetGame)
        {
            // Enabling this panel in a net room or net game also sets the current game mode to
            // online co-op.
            MonoSingleton<Game>.Instance.CurrentGameMode = Game.GameMode.ONLINE_COOP;
            player1Sprite_ = _defaultSprite;
            player2Sprite_ = _defaultSprite;
            Root.SetActive(true);
        }
        else
        {
            Root.SetActive(false);
            // Returning here skips the icon refresh, so the icons keep their earlier state under
            // the hidden root.
            return;
        }

        RefreshPlayerData(iconPlayer01, 1);
        RefreshPlayerData(iconPlayer02, 2);
    }

    /// <summary>
    /// nIndex is 1-based: 1 uses player1Sprite_, any other value uses player2Sprite_. An index above the creature
    /// count hides the icon, so with one player listed the second icon is hidden.
    /// </summary>
    public void RefreshPlayerData(UnityEngine.UI.Image imgIcon, uint nIndex)
    {
        // With two creatures listed, index 2 passes this check; with one listed, index 2 fails and
        // the icon is hidden at the end of the method.
        if (imgIcon != null && nIndex <= SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count)
        {
            if (Game.inNetRoom || Game.isNetGame)
            {
                if (SimpleSingleton<GameRoomInfo>.Instance.creatureInfos.Count > 0)
                {
                    imgIcon.gameObject.SetActive(true);
                    imgIcon.sprite = nIndex == 1 ? player1Sprite_ : player2Sprite_;
                    CreatureInfo p = SimpleSingleton<GameRoomInfo>.Instance.GetCreatureByCreatureIdx(nIndex);
                    if (p != null)
                    {
                        string avatarUrl;
                        // The avatar url returned through avatarUrl is not used here.
                        GameMenuManager.GetInstance().RefreshPlayerData(imgIcon, out avatarUrl, p.userID);
                    }
                    return;
                }
                else
                {
                    imgIcon.gameObject.SetActive(false);
                    return;
                }
            }
        }
        // Reached when the index is above the creature count or the game is neither in a net room
        // nor a net game.
        if (imgIcon != null) imgIcon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Downloads an avatar and caches it as player1Sprite_ or player2Sprite_, then redraws that slot; an empty url or
    /// failed request leaves the current sprite.
    /// </summary>
    IEnumerator GetTexture(uint nIndex, string avatarUrl)
    {
        if (!string.IsNullOrEmpty(avatarUrl))
        {
            Debug.Log("#BZ# :: OnlinePlayerListChildNode :: GetTexture :: url: " + avatarUrl);
            UnityWebRequest www = UnityWebRequestTexture.GetTexture(avatarUrl);
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("#BZ# :: OnlinePlayerListChildNode :: GetTexture :: error " + www.error);
            }
            else
            {
                Texture2D reImg = ((DownloadHandlerTexture)www.downloadHandler).texture;
                // The sprite covers the whole texture and has its pivot at the centre.
                UnityEngine.Sprite reSpt = UnityEngine.Sprite.Create(reImg, new Rect(0, 0, reImg.width, reImg.height), new Vector2(0.5f, 0.5f));

                if (nIndex == 1)
                {
                    player1Sprite_ = reSpt;
                    RefreshPlayerData(iconPlayer01, 1);
                }
                else
                {
                    player2Sprite_ = reSpt;
                    RefreshPlayerData(iconPlayer02, 2);
                }
            }
        }
    }
}
}
