/*
 * Destroys its own GameObject delay seconds after Start.
 */
using UnityEngine;

public class WaitAndDestroy : MonoBehaviour
{
    public float delay;

    private void Start()
    {
        Invoke("DestroyGO", delay);
    }

    private void DestroyGO()
    {
        GameObject.Destroy(gameObject);
    }
}
