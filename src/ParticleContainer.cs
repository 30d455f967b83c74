/*
 * Plays the ParticleSystem on this object; PlayParticle does nothing until Init has found one.
 */
using UnityEngine;

/// <summary>
/// 保存着粒子系统
/// </summary>
public class ParticleContainer : MonoBehaviour
{ 
    ParticleSystem system;
    public void Init()
    {
        system = GetComponent<ParticleSystem>();
    }
    
    public void PlayParticle(bool withChildren=true)
    {
        if (system != null)
        {
            system.Play(withChildren);
        }
    }
}
