/*
 * Plays the attached particle system whenever the object is enabled and stops it when disabled, so
 * reused pooled effects restart.
 */
using UnityEngine;

public class PooledParticle : MonoBehaviour
{
    private ParticleSystem particle;
    void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }

    void OnEnable()
    {
        if (particle)
        {
            particle.Play();
        }
    }

    void OnDisable()
    {
        if (particle)
        {
            particle.Stop();
        }
    }
}
