/*
 * Registers one local creature per entry of the current level's bornPoint list in the shared
 * GameRoomInfo. Once that many local creatures exist, it configures how controller input reaches
 * them. Update watches the local creature count and calls RefreshInputMode when the count first
 * equals playerCount. The static unitTestcontrollerMode then chooses between all creatures taking
 * input, one creature at a time, or splitting the left and right sticks between creatures.
 */
using UnityEngine;
using Biped;

public class UnitTestRoot : MonoBehaviour
{
    private int playerCount;
    private int creatureCnt;
    public static bool isSingleInput;
    public static UnitTestControllerMode unitTestcontrollerMode;
    public bool joystickDebugOpen = false;

    public void Init()
    {
        SimpleSingleton<Biped.GameRoomInfo>.Instance.Clear();
        for (int i = 0; i < Level.CurLevel.bornPoint.Count; ++i)
        {
            // IDs start at 1 and names at Player_1, so three entries yield IDs 1 to 3 named
            // Player_1 to Player_3.
            CreatureInfo creatureInfo = new CreatureInfo((ulong)(1+i), "Player_"+(i+1),-1);
            creatureInfo.isLocal = true;
            SimpleSingleton<Biped.GameRoomInfo>.Instance.AppendCreature(creatureInfo);
        }
        playerCount = Level.CurLevel.bornPoint.Count;

        SimpleSingleton<EventManager>.Instance.RegisterEvent(EEvent.ELevelStart, OnLevelStart, false);
    }

    public Entity GetEntityByIdx(int idx)
    {
        // The index follows the order GetComponentsInChildren returns, which includes this object
        // itself; an index outside that array throws.
        return gameObject.GetComponentsInChildren<Entity>()[idx];
    }

    void OnLevelStart(object ev)
    {
        
    }

    public void Update()
    {
        // Only UTC_1_N and UTC_1_NS count as multi-input; every other mode sets isSingleInput to
        // true.
        isSingleInput = unitTestcontrollerMode != UnitTestControllerMode.UTC_1_N && unitTestcontrollerMode != UnitTestControllerMode.UTC_1_NS;
        // Once the counts match, polling stops, so later changes to the creature list do not
        // trigger another refresh.
        if (creatureCnt != playerCount)
        {
            creatureCnt = Level.CurLevel.localCreatures.Count;
            if (creatureCnt == playerCount)
            {
                RefreshInputMode();
            }
        }
        
    }

    private int currentCreatureIndex = 0;
    private void RefreshInputMode()
    {
        
        switch (unitTestcontrollerMode)
        {
            case UnitTestControllerMode.UTC_1_1:
                
                // Visits every entity that has an input device component and enables its sibling
                // creature input, with both stick mappings off. UTC_1_N below applies the same
                // settings.
                var iter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_InputDevice);
                while (iter.MoveNext())
                {
                    var input = (EntityInputDevice)iter.Current;
                    var crtInput = iter.GetSibling(EntityComponentType.ECT_CreatureInput) as CreatureInput;
                    input.mapedLeftStick = false;
                    input.mapedRightStick = false;
                    crtInput.inputEnable = true;
                }
                break;
            case UnitTestControllerMode.UTC_1_N:
                var iter1 = ECS.Current.GetComponentIterator(EntityComponentType.ECT_InputDevice);
                while (iter1.MoveNext())
                {
                    var input = (EntityInputDevice)iter1.Current;
                    var crtInput = iter1.GetSibling(EntityComponentType.ECT_CreatureInput) as CreatureInput;
                    input.mapedLeftStick = false;
                    input.mapedRightStick = false;
                    crtInput.inputEnable = true;
                }
                break;
            case UnitTestControllerMode.UTC_1_SWITCH:
                // The index is advanced before switching, so the first refresh selects creature 1,
                // or wraps to 0 when there is only one creature.
                currentCreatureIndex ++;
                SwitchInputController();
                break;
            case UnitTestControllerMode.UTC_1_SPLIT:
                SplitInputController();
                break;
            case UnitTestControllerMode.UTC_1_NS:
                NS_InputController();
                break;
        }
    }

    private void SwitchInputController()
    {
        // Wrapping keeps the index inside the current list; with 3 creatures, an index of 3
        // selects creature 0.
        currentCreatureIndex %= Level.CurLevel.localCreatures.Count;
        var creature = Level.CurLevel.localCreatures[currentCreatureIndex];
        var iter = ECS.Current.GetComponentIterator(EntityComponentType.ECT_InputDevice);
        while (iter.MoveNext())
        {
            var input = (EntityInputDevice)iter.Current;
            var crtInput = iter.GetSibling(EntityComponentType.ECT_CreatureInput) as CreatureInput;
            input.mapedLeftStick = false;
            input.mapedRightStick = false;
            // Only the creature at the current index keeps input enabled; all others are disabled.
            if(crtInput.entityID == creature.entityID)
            {
                crtInput.inputEnable = true;
            }
            else
            {
                crtInput.inputEnable = false;
            }
        }
    }

    private void NS_InputController()
    {
        for (int i = 0; i < Level.CurLevel.localCreatures.Count; ++i)
        {
            var creature = Level.CurLevel.localCreatures[i];
            // Creature input is looked up through the ECS by entity ID, while the device component
            // comes from the creature's own GetComponent.
            var crtInput = (CreatureInput)ECS.Current.GetEntityComponent(creature.entityID, EntityComponentType.ECT_CreatureInput);
            if(crtInput)
            {
                crtInput.inputEnable = true;
            }

            var input = creature.GetComponent<EntityInputDevice>();
            input.mapedLeftStick = false;
            input.mapedRightStick = false;
            crtInput.inputEnable = true;
        }
    }

    private void SplitInputController()
    {
        Debug.Log("Enter Split Contoller Mode");
        for (int i = 0; i < Level.CurLevel.localCreatures.Count; ++i)
        {
            var creature = Level.CurLevel.localCreatures[i];
            var crtInput = (CreatureInput)ECS.Current.GetEntityComponent(creature.entityID, EntityComponentType.ECT_CreatureInput);
            if(crtInput)
            {
                crtInput.inputEnable = true;
            }

            var input = creature.GetComponent<EntityInputDevice>();
            input.mapedLeftStick = false;
            input.mapedRightStick = false;
            // Creature 0 is driven by the left stick and every other creature by the right stick;
            // with 3 creatures, creatures 1 and 2 share the right stick.
            if (i == 0)
            {
                input.mapedLeftStick = true;
            }
            else
            {
                input.mapedRightStick = true;
            }
            
        }
    }

}
