/*
 * Numbers global component kinds from GCT_CameraConfig at 0. GCT_ComponenNone is -1 and GCT_COUNT
 * is 12, the number of real kinds.
 */
namespace Biped
{
    public enum GlobalComponentType
    {
        GCT_ComponenNone = -1,
        GCT_CameraConfig,
        GCT_CreatureRegister,
        GCT_CreatureLogic,
        GCT_ECSDebugContext,
        GCT_EntityDynamic,
        GCT_PhysicsContext,
        GCT_SectionAOIMgr,
        GCT_DynamicAOIMgr,
        GCT_SubLevel,
        GCT_CollectItem,
        GCT_BGMController,
        GCT_SyncUI,
        GCT_COUNT
    }
}
