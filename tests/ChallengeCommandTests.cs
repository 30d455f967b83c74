using Biped;
using Biped.GameCmd;
using UnityEngine;
using Xunit;

// The console's challenge command, on a level scene that holds a challenge of group 7.
[Collection("Game")]
public class ChallengeCommandTests
{
    // What the level's dialog prefabs hold (the prefabs themselves are art data, not shipped).
    static void DialogPrefab<T>(string name) where T : Component
    {
        var prefab = Resources.Load<GameObject>("Prefab/UI/Dialog/" + name);
        if (!prefab.GetComponent<T>())
            prefab.AddComponent<T>();
    }

    static Challenge LevelWithAChallenge(int groupID)
    {
        DialogPrefab<OverlayBubbleDialogHandler>("DialogCanvas");
        DialogPrefab<HintBubbleDialogHandler>("DialogCanvas");
        DialogPrefab<IconBubbleDialog>("IconBubbleDialog");
        DialogPrefab<ObjectBubbleDialog>("ObjectBubbleDialog");
        DialogPrefab<ChatBubbleDialog>("ExpressBubbleDialog");
        DialogPrefab<LimbHintBubbleDialog>("LimbHintDialog");
        DialogPrefab<LimbCountBubbleDialog>("LimbCountBubbleDialog");
        DialogPrefab<CheckMarkBubbleDialog>("CheckMarkBubbleDialog");
        LevelLoadingState.targetState = EGameState.LocalGame; // as when the game loads a local level
        var shelf = new GameObject("scene");
        shelf.SetActive(false);
        var level = new GameObject("Biped.Level");
        level.transform.SetParent(shelf.transform);
        level.AddComponent<Level>();
        level.AddComponent<CreatureRegister>();
        var camera = new GameObject("PlayerCamera");
        camera.transform.SetParent(level.transform);
        camera.AddComponent<Camera>();
        camera.AddComponent<AllRoundCamera>();
        level.AddComponent<CameraConfig>().playerCameraPrefab = camera;
        var holder = new GameObject("challenge");
        holder.transform.SetParent(level.transform);
        holder.AddComponent<Entity>();
        var challenge = holder.AddComponent<Challenge>();
        challenge.groupID = groupID;
        level.transform.SetParent(null);
        shelf.SetActive(true);
        EngineHost.RunFrame(1f / 60f);
        EngineHost.RunFrame(1f / 60f);
        return challenge;
    }

    [Fact]
    public void ChallengeCommandStartsAndEndsTheChallengeOfItsGroup()
    {
        var challenge = LevelWithAChallenge(7);

        SimpleSingleton<GameCommandSystem>.Instance.ExecuteGameCommand("challenge 7 0");
        ChallengeState started = challenge.state;
        SimpleSingleton<GameCommandSystem>.Instance.ExecuteGameCommand("challenge 7 1");
        Object.Destroy(challenge.transform.parent.gameObject);
        EngineHost.RunFrame(1f / 60f);

        Assert.Equal(ChallengeState.CS_START, started);
        Assert.Equal(ChallengeState.CS_COMPLETE, challenge.state);
    }
}
