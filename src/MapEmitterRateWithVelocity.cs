/*
 * Emits single particles at a capped rate while a rigidbody moves fast, and restarts the particle
 * system after a large jump in position.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class MapEmitterRateWithVelocity : MonoBehaviour
{
    public float mapVelocityFrom;
    public float mapVelocityTo = 1.0f;
    public float minRate = 0.1f;
    float timer = 0;
    public Rigidbody mapBody;

    ParticleSystem particleSys;
    Vector3 lastPos;
    private void Awake()
    {
        particleSys = GetComponent<ParticleSystem>();
        lastPos = transform.position;
    }

    private void Update()
    {
        if (mapBody != null) 
        {
            // alpha reaches 1 once speed is at least mapVelocityTo, given mapVelocityTo above
            // mapVelocityFrom; then one particle per minRate seconds.
            float alpha = Mathf.Clamp01((mapBody.velocity.magnitude - mapVelocityFrom) / 
                (mapVelocityTo - mapVelocityFrom));

            //發射粒子
            if (alpha >= 1.0f && timer <= 0.0f)
            {
                particleSys.Emit(1);
                timer = minRate;
            }
            timer -= Time.deltaTime;
        }

        // A move of 10 units or more in one frame clears all particles, children's included, and
        // replays the system.
        if ( (transform.position - lastPos).magnitude >= 10.0f )
        {
            particleSys.Stop();
            particleSys.Clear(true);
            particleSys.Play(true);
        }

        lastPos = transform.position;
    }
}
