/*
 * Drives a floating coin label. Each enable replays the ShowCoin animation at 15x scale. Every
 * physics step, the label turns its forward axis away from the main camera and, once SetCoin gives
 * it a target, sits 4 units above the target and 1 unit along z.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinEarn : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Text text;

    private Transform target;

    private Vector3 offset;

    private float scale = 15f;



    void Awake()
    {
        offset = new Vector3(0, 4, 1);
    }

    void OnEnable()
    {
        animator.SetTrigger("ShowCoin");
        transform.localScale = Vector3.one * scale;
    }

    void FixedUpdate()
    {
        transform.forward = Vector3.Normalize(transform.position - Camera.main.transform.position);
        if (target != null)
        {
            transform.position = target.position + offset;
        }
    }

    public void SetCoin(int value, Transform target)
    {
        this.target = target;
        text.text = value.ToString();
    }

}
