/*
 * Keeps a creature's visible meshes separate from its physics ragdoll and moves them to follow it.
 * Init moves each ragdoll part's Graphics child into a shared RagdollGraphics node and records it
 * in parts, indexed by part ID. Each frame, Render places every recorded node by blending the
 * part's previous and current pose with mix. ChangeSkin swaps those nodes for copies taken from
 * the skin prefab and points parts at the replacements, so Render moves the new meshes.
 * DisableAvatar and EnableAvatar hide or show the separately listed GraphicsNode objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
    public class CreatureAvatar : CreatureBehaviourComponent
    {
        public GameObject skin;
        /// <summary>
        /// One graphics transform per ragdoll part ID, filled by Init and repointed by ChangeSkin;
        /// an entry stays null when that part has no Graphics child.
        /// </summary>
        private Transform[] parts = new Transform[Creature.COUNT_ID];
        [HideInInspector]
        public bool forceSyncTag = false;
        [HideInInspector]
        public bool syncRotationTag = true;
        [HideInInspector]
        public bool syncPositionTag = true;

        /// <summary>
        /// Paths of each part's Graphics child inside the skin prefab and the ragdoll; index i must
        /// match rigidPart[i], since ChangeSkin walks both arrays with the same index.
        /// </summary>
        private static string[] graphicPart = new string[]{
        Creature.NAME_CORE + "/Graphics"
        ,Creature.NAME_LEG_L + "/Graphics"
        ,Creature.NAME_FOOT_L + "/Graphics"
        ,Creature.NAME_LEG_R + "/Graphics"
        ,Creature.NAME_FOOT_R + "/Graphics"};
        private static string[] rigidPart = new string[]{
        Creature.NAME_CORE,
        Creature.NAME_LEG_L,
        Creature.NAME_FOOT_L,
        Creature.NAME_LEG_R,
        Creature.NAME_FOOT_R
    };
        /// <summary>
        /// Objects scaled by DisableAvatar and EnableAvatar; nothing in this class adds to the
        /// list.
        /// </summary>
        public List<GameObject> GraphicsNode = new List<GameObject>();
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);
            // The container's zeroed local transform makes it coincide with the creature root.
            GameObject pack = new GameObject("RagdollGraphics");
            pack.transform.parent = creature.transform;
            pack.transform.localPosition = Vector3.zero;
            pack.transform.localRotation = Quaternion.identity;
            pack.transform.localScale = Vector3.one;
            for (int i = 0; i < Creature.COUNT_ID; ++i)
            {
                RagdollPart part = creature.ragdoll.localRagdoll.GetPart(i);
                // A part without a Graphics child fails the assert and is skipped, leaving its
                // entry null.
                parts[i] = part.transform.Find("Graphics");
                Logger.Assert(parts[i] != null, "no graphics", part.rigidbody.gameObject);
                if (parts[i] != null)
                {
                    // Taking the mesh out from under the rigidbody means its pose comes only from
                    // Render; the rename to the part name plus "Graphics" is the path ChangeSkin's
                    // fallback lookup searches under RagdollGraphics.
                    parts[i].parent = pack.transform;
                    parts[i].name = part.transform.name + "Graphics";
                }
            }
        }

        /// <summary>
        /// 现仅支持没有层级结构
        /// </summary>
        public void ChangeSkin()
        {
            if (skin)
            {
                GameObject newSkin = GameObject.Instantiate(skin);
                for (int i = 0; i < graphicPart.Length; i++)
                {
                    // The first lookup finds a graphic still under its rigid part; after Init it
                    // has moved, so the second lookup uses the renamed path under RagdollGraphics.
                    Transform oldGraphic = transform.Find(Creature.NAME_RAGDOLL + "/" + graphicPart[i]);
                    if (!oldGraphic)
                    {
                        oldGraphic = creature.transform.Find("RagdollGraphics/" + rigidPart[i] + "Graphics");
                    }
                    if (oldGraphic)
                    {
                        Transform newGraphic = newSkin.transform.Find(graphicPart[i]);
                        newGraphic.parent = oldGraphic.parent;
                        newGraphic.localPosition = Vector3.zero;
                        newGraphic.localRotation = Quaternion.identity;
                        newGraphic.name = oldGraphic.name;
                        // Repoint parts so Render drives the new mesh instead of the one about to
                        // be destroyed.
                        for (int j = 0; j < parts.Length; ++j)
                        {
                            if (parts[j] == oldGraphic)
                            {
                                parts[j] = newGraphic;
                            }
                        }
                        MonoBehaviour.Destroy(oldGraphic.gameObject);
                    }
                    else
                    {
                        // With no existing graphic, the new one is attached directly under the
                        // rigid part and is not recorded in parts, so Render does not move it.
                        Transform oldRigid = transform.Find(Creature.NAME_RAGDOLL + "/" + rigidPart[i]);
                        Transform newGraphic = newSkin.transform.Find(graphicPart[i]);
                        newGraphic.parent = oldRigid;
                        newGraphic.localPosition = Vector3.zero;
                        newGraphic.localRotation = Quaternion.identity;
                    }
                }
                // The prefab copy is only a source; once its graphics are moved out, whatever else
                // it held is destroyed with it.
                MonoBehaviour.Destroy(newSkin);
            }
        }
        public override EntityComponentType ComponentType { get { return EntityComponentType.ECT_CreatureAvatar; } }

        /// <summary>
        /// mix blends the last two simulated poses: 0 gives the previous pose, 1 the current one.
        /// </summary>
        public override void Render(float deltaTime, float mix)
        {
            if (creature.aoiActive)
            {
                for (int i = 0; i < Creature.COUNT_ID; ++i)
                {
                    if (parts[i])
                    {
                        RagdollPart part = creature.ragdoll.localRagdoll.GetPart(i);
                        // Parts whose history lacks entry 1 are left untouched this frame.
                        if (part.history.HasValue(1))
                        {
                            Vector3 offset = part.position - part.prevPostion;
                            // A squared offset below 2 (about 1.41 units) counts as normal
                            // movement and is smoothed; a larger jump, e.g. offset (1,1,0) with
                            // squared length exactly 2, is treated as a teleport and snapped to
                            // the current pose.
                            if (offset.sqrMagnitude < 2f)
                            {
                                if (creature.IsPlayer)
                                {

                                    parts[i].transform.position = Vector3.Lerp(part.prevPostion, part.position, mix);
                                    parts[i].transform.rotation = Quaternion.Slerp(part.prevRotation, part.rotation, mix);
                                }
                                else if (creature.IsNPC)
                                {
                                    if (part.history.HasValue(0))
                                    {
                                        // For NPCs, clearing syncPositionTag or syncRotationTag
                                        // freezes the core part's position or rotation separately;
                                        // other parts always follow.
                                        if ((syncPositionTag || i != Creature.ID_CORE))
                                        {
                                            parts[i].transform.position = Vector3.Lerp(part.prevPostion, part.position, mix);
                                        }
                                        if ((syncRotationTag || i != Creature.ID_CORE))
                                        {
                                            parts[i].transform.rotation = Quaternion.Slerp(part.prevRotation, part.rotation, mix);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                parts[i].transform.position = part.position;
                                parts[i].transform.rotation = part.rotation;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the current graphics transform for a part ID from 0 to COUNT_ID-1, or null if
        /// Init found none.
        /// </summary>
        public Transform GetPart(int id)
        {
            return parts[id];
        }

        public void DisableAvatar()
        {
            // Hiding is done by scale, so the objects stay active while hidden.
            for (int i = 0; i < GraphicsNode.Count; ++i)
            {
                GraphicsNode[i].transform.localScale = Vector3.zero;//workaround : for skinned mesh render
            }
        }
        public void EnableAvatar()
        {
            for (int i = 0; i < GraphicsNode.Count; ++i)
            {
                GraphicsNode[i].transform.localScale = Vector3.one;//workaround : for skinned mesh render
            }
        }
    }
    
}
