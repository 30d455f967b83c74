/*
 * Invokes hitEvent with 1 when an object accepted by the matcher hits this rigidbody hard enough
 * on a chosen collider. OnCollisionEnter rejects non-matching objects first, then slow impacts. It
 * then counts contacts whose own collider is in filterCollider, and an empty list accepts every
 * contact.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Biped
{
	[RequireComponent(typeof(Rigidbody))]
	public class CollisionCollectorSwitch:Switch
	{
		#region Public
		// 衝撃速度力
		public float hitVelocityThrelhold=0.6f;
		//　对象のフィルター
		public List<Collider> filterCollider=new List<Collider>();
		
        // イベント
		public SwitchEvent hitEvent=new SwitchEvent();

        //このスイチに対応するオブジェクト
        public GameObjectMatcher matcher = new GameObjectMatcher();
		#endregion
		
		#region システム
        //　コンポーネントタイプ
        public override EntityComponentType ComponentType
        {
            get { return EntityComponentType.ECT_CollisionCollectorSwitch; }
        }
		#endregion
		
		#region Runtime

		// 衝撃
		private void OnCollisionEnter(Collision collision)
		{
            if ( matcher.IsMatching(collision.gameObject) == false )
            {
                return;
            }

            // Relative speed below the threshold is ignored. With the default, 0.5 is rejected
            // while 0.6 or more passes.
            if (collision.relativeVelocity.magnitude < hitVelocityThrelhold)
            {
                return;
            }

			int filteredContactCount=0;
			for(int i=0;i<collision.contacts.Length;++i)
			{
				// An empty filter list skips this test, so every contact counts.
				if(filterCollider.Count>0)
				{
					if(filterCollider.Contains(collision.contacts[i].thisCollider)==false)
					{
						continue;
					}
				}
				
				++filteredContactCount;
			}

			// The event fires once per collision, however many contacts passed the filter.
			if(filteredContactCount>=1)
			{
				hitEvent.Invoke(1);
			}

		}
		#endregion
	}
}
