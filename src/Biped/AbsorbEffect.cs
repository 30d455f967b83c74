/*
 * Moves this object toward a target every frame. It speeds up along a curve sampled by elapsed
 * time and resizes along a curve sampled by the share of distance still left. Once closer than
 * threshold, it spawns absorbFX and destroys itself and the linked source object. Initialize must
 * run first to record the target, the starting distance and the starting scale. Until a target is
 * set, Update returns at once.
 */
using UnityEngine;

namespace Biped
{
    public class AbsorbEffect : MonoBehaviour {

        public Transform target;
        public AnimationCurve speed;
        public AnimationCurve scale;

        [ReadOnly]
        public float distance;
        public float threshold;
        public GameObject absorbFX;
        [ReadOnly]
        public float time;

        float startScale;
        public GameObject source;

        // Use this for initialization
        void Start () {
            time = 0;
        }

        public bool Initialize(Transform obsorbTarget,GameObject source)
        {
            target = obsorbTarget;
            // The starting distance is the divisor for the scale curve's input, so at half this
            // distance the curve is sampled at 0.5.
            distance = Vector3.Distance (target.position, transform.position);
            startScale = transform.localScale.x;
            this.source = source;

            return true;
        }
	
        // Update is called once per frame
        void Update () 
        {
            if (target == null)
                return;
		
            // Threshold
            float dis = Vector3.Distance (target.position, transform.position);
            if (dis < this.threshold) 
            {
                Instantiate (this.absorbFX, transform.position,Quaternion.identity);
                // Destroy takes effect at the end of the frame, so the movement code below still
                // runs during this frame.
                GameObject.Destroy (this.gameObject);  // Destroy the particle itself.
                GameObject.Destroy(source);            // Also destroy the source.
            }

            // Pathway
            Vector3 dir = target.position - transform.position;
            // The input runs from 1 at the start toward 0 on arrival. Only the starting x scale is
            // kept, so the result is always uniform.
            transform.localScale = Vector3.one * scale.Evaluate(dir.magnitude / distance) * startScale;
            // The speed curve is sampled at elapsed seconds and gives units per second.
            transform.position += dir.normalized * speed.Evaluate (time) * Time.deltaTime;

            // Progress
            time += Time.deltaTime;

        }
    }
}
