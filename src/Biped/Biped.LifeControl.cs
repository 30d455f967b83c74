/*
 * Switches a list of GameObjects on or off as a networked entity component. Authority-side calls
 * and received states only set a pending target flag. Each Tick copies target into isActive and
 * applies it to every listed object. CaptureState sends isActive, not target, as 1 or 0.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Biped
{
    [StatusComponent(EntityComponentType.ECT_LifeControl,StatusType.SimpleInt)]
    public class LifeControl : EntityComponent, INetComponent
    {
        public List<GameObject> controlList;
        public bool isActive = true;
        public bool target;

        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_LifeControl;}
        }

        public void Awake()
        {
            // Starting target equal to the inspector-set isActive keeps the first Tick from
            // flipping the objects.
            target = isActive;
        }

        public override void Tick(int tickID)
        {
            // Requested changes land here, so a change made between ticks reaches CaptureState
            // only after this Tick has run.
            if (target != isActive)
                isActive = target;

            if (isActive)
            {
                for (int i = 0; i < controlList.Count; i++)
                {
                    controlList[i].SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < controlList.Count; i++)
                {
                    controlList[i].SetActive(false);
                }
            }
        }

        public void Active()
        {
            if (gameAuthority)
            {
                target = true;
            }
        }

        public void DisAcitve()
        {
            if (gameAuthority)
            {
                target = false;
            }
        }

        public override void RecvState(INetState state, int remoteTickID)
        {
            ApplyState(state, remoteTickID);
        }

        public void ApplyState(INetState state, int tickID)
        {
            SimpleIntState s = state as SimpleIntState;
            // Any value other than 1 means inactive.
            target = s.simpleValue == 1 ? true : false;
        }

        public INetState CaptureState(SnapShot shot)
        {
            SimpleIntState state = shot.AllocStatus(StatusType.SimpleInt) as SimpleIntState;
            state.simpleValue = isActive ? 1 : 0;
            return state;
        }
    }
}
