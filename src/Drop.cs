/*
 * Base for collectible pickups: it spins its first child around the drop, tracks ground contact to
 * show or hide a shadow object, plays a drop sound each time it is enabled if an AudioSource
 * exists, and raises a static pickup event that subclasses fire after applying their effect.
 * Spawners set value, parameter, type and isLocal through SetParameters and can launch the drop
 * upward with AddSomeForce. Awake needs a Rigidbody, an AudioSource and at least one child.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Drop : MonoBehaviour
{
    [SerializeField] protected float value = 10;
    [SerializeField] protected int parameter = 1;
    [SerializeField] protected bool isLocal;
    [SerializeField] protected DropType type;
    [SerializeField] protected AudioClip dropClip;
    [SerializeField] protected AudioClip pickUpClip;    //drop pickup
    [SerializeField] private GameObject shadow;
    [SerializeField] private float forcePower = 10;
    public static event Action OnDropPickedUp = delegate { };

    private float switchSmooth = 1;
    private bool isGrounded;
    private float time;
    private Rigidbody rigid;
    private Transform childTransform;
    protected AudioSource _audioSource;
    protected int minValue = 20;
    protected int maxValue = 50;

    void Awake()
    {
        rigid = GetComponent<Rigidbody>();
        childTransform = transform.GetChild(0).transform;
        _audioSource = GetComponent<AudioSource>();
        // Starting at switchSmooth lets the very first Update apply the shadow state without
        // waiting.
        time = switchSmooth;
    }

    void OnEnable()
    {
        if (_audioSource != null)
        {
            _audioSource.PlayOneShot(dropClip);
        }
    }

    void Update()
    {
        Rotate();
        // Leaving the ground resets time to 0, so with switchSmooth 1 the shadow keeps its state
        // for one second before hiding; landing after that second updates it at once.
        if (shadow && time >= switchSmooth)
            shadow.SetActive(isGrounded);
        time += Time.deltaTime;
    }

    void Rotate()
    {
        // 45 degrees per second, one full turn every 8 seconds.
        childTransform.RotateAround(transform.position, Vector3.up, 45 * Time.deltaTime);
    }

    void OnCollisionEnter(Collision other)
    {
        if (other.transform.tag == "Ground")
        {
            isGrounded = true;
        }
    }

   protected void OnTriggerEnter(Collider other)
    {
         if (other.tag == "Player" && OnDropPickedUp != null)
        {
            OnDropPickedUp();
        }
    }

    void OnCollisionExit(Collision other)
    {
        if (other.transform.tag == "Ground")
        {
            isGrounded = false;
            time = 0;
        }
    }

    public void SetParameters(float value, int parameter, DropType type, bool isLocal)
    {
        this.value = value;
        this.parameter = parameter;
        this.type = type;
        this.isLocal = isLocal;
    }

    public void SetParameter(int parameter)
    {
        this.parameter = parameter;
    }

    public void SetParameters(float value, DropType type, bool isLocal)
    {
        this.value = value;
        this.type = type;
        this.isLocal = isLocal;
    }

    public void AddSomeForce()
    {
        var randomVector = new Vector3(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f)).normalized;
        // VelocityChange ignores mass: each call adds forcePower (10 by default) units per second
        // of upward velocity.
        rigid.AddForce(Vector3.up * forcePower, ForceMode.VelocityChange);
    }
}
