/*
 * Swings the camera around a target at a fixed horizontal radius and a fixed height of 3.8,
 * staying behind the direction the target faces. SetTarget captures the radius and turns following
 * on, and Follow runs each physics step while it is on. Awake publishes the camera as the static
 * Instance.
 */
using UnityEngine;

public class ThirdPersonCameraFollow : MonoBehaviour {

    public static ThirdPersonCameraFollow Instance;
    private Transform target;

    private bool isTargeted;
    [SerializeField]
    private float smoothTime;

    private Vector3 offsetPosition;

    private Vector3 velocityMoving;
    private Vector3 velocityRotation;

    private float radius;

    private Camera camera;

    void Awake()
    {
        Instance = this;
        camera = GetComponent<Camera>();
    }

    void Start()
    {
    }

    void FixedUpdate()
    {
        if (isTargeted)
        {
            Follow();
        }
    }

    void Update()
    {
    }

    public void SetTarget(Transform target)
    {
        this.target = target;

        offsetPosition = target.position - transform.position;
        // Only horizontal distance counts; an offset of (3, 2, 4) gives a radius of 5.
        radius = new Vector2(offsetPosition.x, offsetPosition.z).magnitude;
        isTargeted = true;
    }

    public void StopFollow()
    {
        isTargeted = false;
    }

    public void ResumeFollow()
    {
        isTargeted = true;
    }

    private void Follow()
    {
        Vector3 desiredForward = -target.transform.forward;

        Debug.DrawRay(target.position + Vector3.up, desiredForward * 10f, Color.yellow);

        float angle = Vector3.Angle(Vector3.right, desiredForward);
        // The sign works out to the sign of desiredForward's z, so together with the unsigned
        // angle from +x it forms a signed heading. For example, a target facing +x gives angle 180
        // and puts the camera at x minus the radius.
        float direction = Mathf.Sign(Vector3.Dot(Vector3.down, Vector3.Cross(Vector3.right, desiredForward)));

        Vector3 desiredPosition = new Vector3(Mathf.Cos(angle*Mathf.PI/180 * direction) * radius + target.position.x, 3.8f, Mathf.Sin(angle*Mathf.PI/180 * direction) * radius + target.position.z);

        // A factor of frame time times 20 covers 40% of the gap at 0.02 seconds.
        transform.position = Vector3.Slerp(transform.position, desiredPosition, Time.deltaTime* 20f);

        desiredForward = new Vector3(target.position.x - transform.position.x, transform.forward.y, target.position.z - transform.position.z);
        Vector3 newForward = desiredForward.normalized;
        // Putting back the camera's current forward y keeps its pitch while only the horizontal
        // heading turns toward the target.
        newForward.Set(newForward.x, transform.forward.y, newForward.z);

        transform.forward = Vector3.Slerp(transform.forward, newForward, Time.deltaTime*20f);
    }
}
