/*
 * Deactivates its object disableDelay seconds after each enable. When a particle system is present
 * and enableDelay is shorter, the particles stop and restart after enableDelay. Pending invokes
 * are cancelled first, so re-enabling restarts both timers.
 */
using UnityEngine;

public class WaitAndDisable : MonoBehaviour
{
    public float disableDelay;
    public float enableDelay;
    ParticleSystem particles;

    void Awake()
    {
        particles = GetComponent<ParticleSystem>();
    }

    void OnEnable()
    {
        CancelInvoke("OnDisable");
        CancelInvoke("EnableParticle");
        if (particles != null && enableDelay < disableDelay)
        {
            particles.Stop();
            Invoke("EnableParticle", enableDelay);
        }
        Invoke("OnDisable", disableDelay);
    }

    private void OnDisable()
    {
        gameObject.SetActive(false);
    }

    private void EnableParticle()
    {
        particles.Play();
    }
}
