/*
 * Keeps the camera trailing the bee by an offset taken when following starts, easing toward it
 * every physics step. BeeController events switch following on at load and revival and off at
 * death. Zone entry and exit, or the Z and X keys, start a swing of the offset onto a raised arc
 * or back to the start. Move then blends offset and rotation until close enough. The time counter
 * spaces these swings by movingDelay, and a trigger that comes too soon is deferred by a
 * coroutine.
 */
using UnityEngine;
using System.Collections;

public class CameraFollow : MonoBehaviour {
    public Transform target;
    public float smoothing = 5f;
    private bool isTargeted;

    #region offset
    private Vector3 initialOffset;
    private float movingError = 0.1f;
    private float maxRayLength = 30f;
    private float moveUpAngle =  105f;

    private Vector3 currentOffset;
    private Vector3 destinationOffset;
    #endregion offset

    #region rotation
    private Quaternion initialRotation;
    private Quaternion currentRotation;
    private Quaternion destinationRotation;
    #endregion rotation

    #region radius
    private float radius;
    #endregion radius

    #region state
    private bool isMovingUp;
    private bool isMovingDown;
    #endregion state

    #region time
    private float time;
    private float movingDelay = 1f;
    #endregion time

    #region mask and Debug
    [SerializeField]
    private LayerMask mask;

    [SerializeField]
    private string tag;

    private RaycastHit debugHit;
    #endregion mask and debug

    #region zone properties
    [SerializeField]
    private string zoneTag = "CameraZone";
    #endregion zone properties

    private void Awake()
    {
        BeeController.OnPlayerLoaded += StartFollow;
        BeeController.OnPlayerDied += StopFollow;
        BeeController.OnPlayerRevived += StartFollow;

        BeeController.OnZoneEnter += OnZoneEnterHandler;
        BeeController.OnZoneExit += OnZoneExitHandler;
    }

    /// <summary>
    /// Zone and revive handlers are dropped on disable, while the load and death handlers are only
    /// dropped when the object is destroyed.
    /// </summary>
    void OnDisable()
    {
        BeeController.OnZoneEnter -= OnZoneEnterHandler;
        BeeController.OnZoneExit -= OnZoneExitHandler;
        BeeController.OnPlayerRevived -= StartFollow;
    }

    void OnDestroy()
    {
        BeeController.OnPlayerLoaded -= StartFollow;
        BeeController.OnPlayerDied -= StopFollow;
    }

    void FixedUpdate()
    {
        if (isTargeted)
        {
            // Counts seconds since the last zone-triggered move, which the zone handlers reset to
            // zero and compare with movingDelay.
            time += Time.deltaTime;

            Vector3 positionOffset = target.position + currentOffset;
            // The blend factor is smoothing times the frame time; with 5 and 0.02 the camera
            // covers 10% of the remaining gap each step.
            transform.position = Vector3.Lerp(transform.position, positionOffset, smoothing * Time.deltaTime);

            if (isMovingUp || isMovingDown)
            {
                Move();
            }

            if (Input.GetKeyDown(KeyCode.Z))
            {
                StartMoveUp();
            }

            if (Input.GetKeyDown(KeyCode.X))
            {
                StartMoveDown();
            }
        }
    }

    private void StartFollow()
    {
        Debug.Log("StartFollow");
        isTargeted = true;
        // The target is read from BeeController.Instance before the null check, so the check tests
        // that transform.
        target = BeeController.Instance.transform;

        if (target != null)
        {
            target = BeeController.Instance.transform;
            // The offset comes from wherever the camera sits when the event fires, so its scene
            // placement decides the follow distance.
            initialOffset = transform.position - target.position;
            currentOffset = initialOffset;
            initialRotation = transform.rotation;
        }

        // Only the first load sets up following; revival still re-runs this method and recaptures
        // the offset. Each start listens for the next death again.
        BeeController.OnPlayerLoaded -= StartFollow;
        // Removing before adding keeps StopFollow subscribed once, even when revival runs this
        // method again.
        BeeController.OnPlayerDied -= StopFollow;
        BeeController.OnPlayerDied += StopFollow;
    }
    private void StopFollow()
    {
        isTargeted = false;
        BeeController.OnPlayerDied -= StopFollow;
    }

    private void CheckCameraMoving()
    {
        if (time > movingDelay)
        {
            // Casts from the camera's resting point back toward the bee, up to 30 units; a hit
            // whose tag matches raises the camera, anything else lowers it.
            if (Physics.Raycast(new Ray(target.position + initialOffset, -initialOffset), out debugHit, maxRayLength, mask.value) && debugHit.transform.tag == tag)
            {
                Debug.Log("Building on ray!");
                time = 0f;
                StartMoveUp();
            }
            else
            {
                Debug.Log("No building on ray!");
                time = 0f;
                StartMoveDown();
            }
        }
    }

    private void StartMoveUp()
    {
        Debug.Log("StartMoveUp");

        isMovingUp = true;
        isMovingDown = false;
        
        // The radius is taken only on the first move up; after that it stays nonzero, so later
        // recaptured offsets leave it unchanged.
        if (radius == 0f)
        {
            radius = initialOffset.magnitude;
        } 
            
        // Places the destination on a circle in the y-z plane with x always zero; at 105 degrees
        // and radius 10 this gives about (0, 9.66, -2.59), nearly overhead and slightly behind.
        destinationOffset = radius * new Vector3(0f, Mathf.Sin((Mathf.PI/180)*moveUpAngle), Mathf.Cos((Mathf.PI / 180) * moveUpAngle));
        // Looks along the negated offset so the camera faces back toward the bee.
        destinationRotation = Quaternion.LookRotation(-destinationOffset);

    }
    private void StartMoveDown()
    {
        Debug.Log("StartMoveDown");

        isMovingDown = true;
        isMovingUp = false;
        destinationOffset = initialOffset;
        destinationRotation = initialRotation;
    }

    private void Move()
    {
        // Ends the move once the offset is within movingError (0.1 units) of the destination,
        // clearing both flags so FixedUpdate stops calling Move.
        if ((currentOffset - destinationOffset).magnitude <= movingError)
        {
            isMovingDown = false;
            isMovingUp = false;
            Debug.Log("MoveStopped");
            return;
        }
        // Using the frame time as the blend factor eases the offset in both direction and length,
        // slowing as it nears the end.
        currentOffset = Vector3.Slerp(currentOffset, destinationOffset, Time.deltaTime);

        // Rotation blends at twice the offset's rate.
        transform.rotation = Quaternion.Slerp(transform.rotation, destinationRotation, Time.deltaTime * 2f);
        Debug.Log("Moving");
    }

    private void OnZoneEnterHandler(Collider obj)
    {
        Debug.Log("OnZoneEnter " + obj.name);
        // A zone entry while already moving up is ignored.
        if (obj.tag == zoneTag && !isMovingUp)
        {
            if (time >= movingDelay)
            {
                time = 0;
                StartMoveUp();
            } else
            {
                // With time at 0.3 the move up waits the remaining 0.7 seconds; time is reset
                // either way.
                StartCoroutine(MoveUpAfterDelay(movingDelay - time));
                time = 0;
            }
        }
    }

    private void OnZoneExitHandler(Collider obj)
    {
        Debug.Log("OnZoneEnter " + obj.name);
        // Mirrors the entry handler, lowering the camera unless it is already moving down.
        if (obj.tag == zoneTag && !isMovingDown)
        {
            if (time >= movingDelay)
            {
                time = 0;
                StartMoveDown();
            }
            else
            {
                StartCoroutine(MoveDownAfterDelay(movingDelay - time));
                time = 0;
            }
        }
    }

    private void OnDrawGizmos()
    {
        if (isTargeted)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(transform.position, 1f);

            Gizmos.color = Color.red;
            Gizmos.DrawRay(target.position + initialOffset, -initialOffset * 10f);

            if (isMovingUp)
            {
                Gizmos.color = Color.blue;
                // debugHit is only filled by the raycast in CheckCameraMoving.
                Gizmos.DrawSphere(debugHit.point, 0.1f);
            }
        }
    }
    IEnumerator MoveUpAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        StartMoveUp();
    }
    IEnumerator MoveDownAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        StartMoveDown();
    }
}
