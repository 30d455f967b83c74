/*
 * Moves an object each frame by a set velocity plus an accumulated gravity velocity, and destroys
 * it after lifeTime seconds. On a trigger contact it plays the explosion particles facing its own
 * forward and starts a remainTime countdown, after which it is destroyed. The object keeps moving
 * during that countdown, and whichever timer runs out first destroys it.
 */
using UnityEngine;

namespace Biped
{
    public class WaterspoutEffect : MonoBehaviour
    {
        public float remainTime = 0.5f;
        public float lifeTime = 2f;
        public ParticleSystem explosion;
        public Vector3 velocity = Vector3.zero;
        public float gravity = -20f;
        private Vector3 verticalVelocity = Vector3.zero;

        public float speed;
        public Transform bullet;

        public bool  inDeadTime = false;

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // Vertical speed grows by gravity each second; at -20, it is (0,-10,0) after 0.5 s.
            verticalVelocity += Vector3.up*gravity* Time.deltaTime;
            // Moves in world space, so the object's rotation does not bend its path.
            transform.Translate(velocity * Time.deltaTime + verticalVelocity * Time.deltaTime, Space.World);
            if (inDeadTime)
            {
                remainTime -= Time.deltaTime;
                if (remainTime < 0)
                {
                    Destroy(this.gameObject);
                   
                }
            }

            lifeTime -= Time.deltaTime;
            if (lifeTime < 0)
            {
                Destroy(this.gameObject);
            }
        }

        public void Launch(Vector3 v)
        {
            velocity = v;
        }

        /// <summary>
        /// Each contact replays the explosion; remainTime is not reset, so later contacts do not
        /// extend the countdown.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            explosion.transform.forward = transform.forward;
            
            explosion.Play();
            inDeadTime = true;

        }

    }
}
