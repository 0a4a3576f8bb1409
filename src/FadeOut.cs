/*
 * Fades the target object's mesh material to transparent over duration seconds, one step per
 * frame, then destroys the target object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class FadeOut : MonoBehaviour
{
    public GameObject objectToFade;

    private MeshRenderer fadeMeshRenderer;
    public float duration;
    Color start;
    Color end;
    // Start is called before the first frame update
    void Start()
    {
        fadeMeshRenderer = objectToFade.gameObject.GetComponent<MeshRenderer>();
        // The string must match the coroutine method's name.
        StartCoroutine("FadeObjectOut");
        print("started fade");
    }

    IEnumerator FadeObjectOut()
    {
        start = fadeMeshRenderer.material.color;
        // Keeps the starting RGB and drops only alpha to zero.
        end = new Color(fadeMeshRenderer.material.color.r, fadeMeshRenderer.material.color.g, fadeMeshRenderer.material.color.b, 0);
        float t = 0;
        while (t < duration)
        {
            // With duration 2 and t 0.5, the material is a quarter of the way to transparent; a
            // duration of zero skips the loop.
            var normalizedTime = t / duration;
            fadeMeshRenderer.material.color = Color.Lerp(start, end, normalizedTime);
            yield return null;
            t += Time.deltaTime;
        }
        // The loop stops before reaching normalizedTime 1, so the final fully transparent color is
        // set here.
        fadeMeshRenderer.material.color = end;
        Destroy(objectToFade);
    }
}
