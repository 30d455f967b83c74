/*
 * Builds and drives the list of blocked users in the social panel. Init takes the friend system
 * from the lobby and starts a coroutine that rebuilds the rows, platform-blocked users first and
 * then blocks stored in the archive. The coroutine then rebuilds again every 60 real-time seconds.
 * FireInputEvent moves a selection index through the rows with up and down, shifts the scrollbar
 * with it, and on submit removes an archived block. blockedUsersList holds the rows in display
 * order, and platformBlockedUsersList records which of them came from the platform.
 */
using Biped;
using LevelEditor;
using LevelEditor.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlockedUserdChildNode : MonoBehaviour, IManageInput
{
    private List<BlockedUserEntry> blockedUsersList = new List<BlockedUserEntry>();
    private List<PlatformUser> platformBlockedUsersList = new List<PlatformUser>();
    public BlockedUserEntry entryPrefab;
    public Transform parentList;
    /// <summary>
    /// The social panel reads this count to decide whether focus may move into this list.
    /// </summary>
    public int BlockedUsersCount => blockedUsersList.Count;

    private IFriendSystem friendSystem;
    private float lastTimeRequest;

    [SerializeField] private UnityEngine.UI.Scrollbar m_ScrollBar;

    [SerializeField]
    private GameObject m_Message;

    private int index;
    public void Init()
    {
        friendSystem = LobbySystem.Instance.platformInterface as IFriendSystem;
        StartCoroutine(GetBlockedUsersPS4());
    }

    public void Update()
    {
        // Every frame, this hides any sibling of parentList that carries a SimpleLobbyRoomItem, so
        // room entries beside the list stay hidden while this node updates.
        for (int i = 0; i < parentList.parent.childCount; i++)
        {
            if (parentList.parent.GetChild(i).GetComponent<SimpleLobbyRoomItem>() != null)
                parentList.parent.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void SetAsSelected()
    {
        if (index >= 0 && index < blockedUsersList.Count)
        {
            blockedUsersList[index].SetSelected();
        }
    }
    public void SetAsUnselected()
    {
        if (index >= 0 && index < blockedUsersList.Count)
        {
            blockedUsersList[index].SetUnselected();
        }
    }
    public bool FireInputEvent()
    {
        GameMenuManager.GetInstance().GetUINode(GameMenuType.Game_Menu_Facebook);

        if (BipedInputControl.isDown)
        {
            if (blockedUsersList.Count == 0)
                return true;

            // Each step moves the scrollbar by one row's share of its range; for example, 4 rows
            // shift it by 0.25 per step.
            float newValue = 1f / blockedUsersList.Count; ;
            m_ScrollBar.value -= newValue;

            blockedUsersList[index].SetUnselected();
            // The index is clamped, so it stops on the last row instead of wrapping.
            index = System.Math.Min(blockedUsersList.Count - 1, index + 1);
            blockedUsersList[index].SetSelected();

            return true;
        }
        else if (BipedInputControl.isUp)
        {
            if (blockedUsersList.Count == 0)
                return true;

            float newValue = 1f / blockedUsersList.Count; ;
            m_ScrollBar.value += newValue;

            blockedUsersList[index].SetUnselected();
            index = System.Math.Max(0, index - 1);
            blockedUsersList[index].SetSelected();

            return true;
        }
        else if (BipedInputControl.isSubmit)
        {
            MonoSingleton<SoundManager>.GetInstance().PlaySoundEffect("Play_UI_Confirm", gameObject);

            if (index >= 0 && index < blockedUsersList.Count)
            {
                PlatformUser entryData = blockedUsersList[index].userData;

                // Contains uses PlatformUser.Equals, which compares id and nick. Only rows that
                // did not come from the platform are removed from the archive and saved. The shown
                // rows change only at the next rebuild.
                if (!platformBlockedUsersList.Contains(entryData))
                {
                    Debug.Log("#ELDAVEL# :: BlockedUserdChildNode :: Selected photon user");
                    ArchiveManager.data.RemoveBlockedUser(entryData);
                    SimpleSingleton<ArchiveManager>.Instance.Save();
                }
            }

            return true;
        }
        else
        {
            return true;
        }
    }

    public void ResetScrollBar()
    {
        m_ScrollBar.value = 1f;
    }

    IEnumerator GetBlockedUsersPS4()
    {
        Debug.Log("#ELDAVEL# :: BlockedUserdChildNode :: GetBlockedUsers()");
        index = 0;

        // The previous rows are destroyed and the selection goes back to the top, so each repeated
        // rebuild starts from an empty list.
        blockedUsersList.ForEach(x =>
        {
            x.transform.parent = null;
            Destroy(x.gameObject);
        });
        blockedUsersList.Clear();

        platformBlockedUsersList.Clear();

        List<PlatformUser> localBlockUsers = ArchiveManager.data.BlockedUsers;
        List<PlatformUser> platformBlockedUsers = friendSystem.RequestBlockedUsers();

        // Platform users are added first, so indices below the platform count are platform rows
        // and the archived blocks follow them.
        platformBlockedUsers.ForEach(x =>
        {
            BlockedUserEntry instance = Instantiate(entryPrefab, parentList);
            instance.Setup(x, true);
            instance.gameObject.SetActive(true);
            blockedUsersList.Add(instance);
        });

        platformBlockedUsersList.AddRange(platformBlockedUsers);

        Debug.Log("#ELDAVEL# :: GetBlockedUsers :: platformblockedUsers: " + platformBlockedUsers.Count);

        localBlockUsers.ForEach(x =>
        {
            BlockedUserEntry instance = Instantiate(entryPrefab, parentList);
            instance.Setup(x);
            instance.gameObject.SetActive(true);
            blockedUsersList.Add(instance);
        });

        Debug.Log("#ELDAVEL# :: GetBlockedUsers :: ArchiveManager.data.BlockedUsers count is: " + localBlockUsers.Count + ", blockedUsersList: " + blockedUsersList.Count);

        // The wait uses real time, so the 60-second refresh keeps running when the time scale
        // changes or is zero; afterwards the coroutine starts itself again.
        yield return new WaitForSecondsRealtime(60f);

        StartCoroutine(GetBlockedUsersPS4());
    }
}
