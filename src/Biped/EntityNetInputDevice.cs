/*
 * Supplies network-received input for one entity: until a packet is recorded (lastRecvSeq above 0)
 * GetFrameInput returns the default with this entity's ID, and afterwards the last received input
 * as it is.
 */
using UnityEngine;
namespace Biped
{
    public class EntityNetInputDevice : EntityLogicComponent
    {
        public Creature creature;

        public int lastQuickTick;
        public int lastInputTick;
        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_NetInputDevice; } }

        public EntityFrameInput LastRecv;
        public NetHost host;
        public int lastRecvSeq;
        public int lastUseSeq;

        public EntityFrameInput frameInput;
        public EntityFrameInput GetFrameInput( )
        {
            frameInput = EntityFrameInput.def;
            frameInput.entityID = entityID.id;
            if (lastRecvSeq > 0)
            {
                frameInput = this.LastRecv;
            }

            return frameInput;
        }
        public bool isVaild { get { return lastRecvSeq > 0; } }
    }
}
