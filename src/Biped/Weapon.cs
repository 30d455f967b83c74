/*
 * Pooled projectile launcher that fires at a fixed tick interval while its trigger reports a limb
 * count above zero. Init spawns up to maxBulletCount inactive bullets under the fire socket, and
 * Fire reuses them in round-robin order.
 */
using System.Collections.Generic;
using UnityEngine;

using Biped;

namespace Biped
{
    public class Weapon : EntityLogicComponent
    {
        public override EntityComponentType ComponentType
        {
            get
            {
                return EntityComponentType.ECT_Weapon;
            }
        }

        public GameObject bulletPrefab;
        public Transform fireSocket;
        public CreatureAttachMaterial fireTrigger;
        public int maxBulletCount = 5;
        public int fireRate = 30;
        public float fireForce = 10f;

        private List<GameObject> bulletPool = new List<GameObject>();
        private int bulletIndex = 0;

        private int fireTick = 0;

        #region net motion
        public override void Init(EntityID id, int tickID)
        {
            base.Init(id, tickID);

            for (int i = 0; i < this.maxBulletCount; ++i)
            {
                Entity e = EntitySpawnSystem.CreateEntity(this.bulletPrefab, this.fireSocket.transform);
                // Failed spawns are skipped, so the pool can hold fewer than maxBulletCount
                // bullets.
                if (e)
                {
                    e.gameObject.SetActive(false);
                    bulletPool.Add(e.gameObject);
                }
            }
        }

        public override void Tick(int tickID)
        {
            base.Tick(tickID);

            // Example: with fireRate 30 and fireTick starting at 0, the first shot comes at tick
            // 30 at the earliest, and later shots come no sooner than 30 ticks after the previous
            // one.
            if (this.fireTrigger.limbCount > 0 && this.fireTick + this.fireRate <= tickID)
            {
                this.fireTick = tickID;
                this.Fire();
            }
        }
        #endregion

        public void Fire()
        {
            if (this.bulletPool.Count == 0)
            {
                return;
            }
            // The index cycles through the pool: with 5 bullets, the sixth shot takes the first
            // bullet again, even if it is still active.
            var index = this.bulletIndex % this.bulletPool.Count;
            if (!this.bulletPool[index].activeInHierarchy)
            {
                this.bulletPool[index].gameObject.SetActive(true);
            }
            this.bulletPool[index].GetComponent<Rigidbody>().position = this.transform.position;
            this.bulletPool[index].GetComponent<Rigidbody>().rotation = this.transform.rotation;
            // Bullets take on the socket body's velocity and spin before the impulse of fireForce
            // is applied along the socket's forward axis.
            this.bulletPool[index].GetComponent<Rigidbody>().velocity = this.fireSocket.GetComponent<Rigidbody>().velocity;
            this.bulletPool[index].GetComponent<Rigidbody>().angularVelocity = this.fireSocket.GetComponent<Rigidbody>().angularVelocity;
            this.bulletPool[index].GetComponent<Rigidbody>().AddForce(this.fireSocket.transform.forward * this.fireForce, ForceMode.Impulse);
            this.bulletIndex++;
        }
    }
}
