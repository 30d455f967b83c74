/*
 * Adds a CoopMode of Single and a LevelIndex of 31 to a level's metadata whenever the level editor
 * collects metadata before saving. It subscribes while enabled and unsubscribes on disable or
 * destroy.
 */
using LevelEditor;
using LevelEditor.Events;
using UnityEngine;

public class MetaDataCollector : MonoBehaviour
{
    private void OnEnable()
    {
        LE_EventInterface.OnCollectMetaDataBeforeSave += OnCollectMetaDataBeforeSave;
    }

    private void OnDisable()
    {
        LE_EventInterface.OnCollectMetaDataBeforeSave -= OnCollectMetaDataBeforeSave;
    }

    private void OnDestroy()
    {
        LE_EventInterface.OnCollectMetaDataBeforeSave -= OnCollectMetaDataBeforeSave;
    }

    private void OnCollectMetaDataBeforeSave(object p_sender, LE_CollectMetaDataEvent p_args)
    {
        p_args.LevelMetaData.Add("CoopMode", ECoopMode.Single.ToString());
        p_args.LevelMetaData.Add("LevelIndex", 31.ToString());
    }
}
