/*
 * Lets a flower be picked up by a creature's foot. BePickedUp takes the first limb touching the
 * attach material and connects the flower body's ConfigurableJoint to that limb's footRig at a
 * zero anchor. It then turns off collisions between the flower's colliders and the creature's
 * legs, feet and core. Dispose detaches and hides the body, but only after a pickup.
 */
using UnityEngine;
using Biped;

public class Flower : MonoBehaviour
{
    public Rigidbody flowerBody;
    private CreatureAttachMaterial attachMaterial;

    bool pickedUp = false;

    // Start is called before the first frame update
    void Start()
    {
        attachMaterial = GetComponentInChildren<CreatureAttachMaterial>();

        ConfigurableJoint joint = flowerBody.GetComponent<ConfigurableJoint>();
        // With automatic configuration off, the zero connectedAnchor set in BePickedUp stays as
        // written.
        joint.autoConfigureConnectedAnchor = false;
    }

    public void Dispose()
    {
        if (pickedUp == true)
        {
            ConfigurableJoint joint = flowerBody.GetComponent<ConfigurableJoint>();
            joint.connectedBody = null;
            flowerBody.gameObject.SetActive(false);
        }
    }
    public void BePickedUp()
    {
        // If no limb touches the material, the flower stays where it is.
        if (attachMaterial.limbList.Count > 0)
        {
            pickedUp = true;
            ConfigurableJoint joint = flowerBody.GetComponent<ConfigurableJoint>();
            joint.connectedBody = attachMaterial.limbList[0].footRig;
            joint.connectedAnchor = Vector3.zero;

            Collider[] tmpcolliders = flowerBody.GetComponentsInChildren<Collider>();
            Biped.Creature creature = attachMaterial.limbList[0].creature;
            // Each flower collider is paired with every collider of the five ragdoll parts, so the
            // carried flower does not push against the creature's own body.
            for (int j = 0; j < tmpcolliders.Length; j++)
            {
                for (int i = 0; i < creature.ragdoll.leftLegPart.colliderList.Count; ++i)
                {
                    Physics.IgnoreCollision(tmpcolliders[j], creature.ragdoll.leftLegPart.colliderList[i], true);
                }
                for (int i = 0; i < creature.ragdoll.rightLegPart.colliderList.Count; ++i)
                {
                    Physics.IgnoreCollision(tmpcolliders[j], creature.ragdoll.rightLegPart.colliderList[i], true);
                }
                for (int i = 0; i < creature.ragdoll.leftFootPart.colliderList.Count; ++i)
                {
                    Physics.IgnoreCollision(tmpcolliders[j], creature.ragdoll.leftFootPart.colliderList[i], true);
                }
                for (int i = 0; i < creature.ragdoll.rightFootPart.colliderList.Count; ++i)
                {
                    Physics.IgnoreCollision(tmpcolliders[j], creature.ragdoll.rightFootPart.colliderList[i], true);
                }
                for (int i = 0; i < creature.ragdoll.corePart.colliderList.Count; ++i)
                {
                    Physics.IgnoreCollision(tmpcolliders[j], creature.ragdoll.corePart.colliderList[i], true);
                }
            }
        }
    }
}
