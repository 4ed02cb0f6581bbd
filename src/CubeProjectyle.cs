/*
 * Flies its parent object along a timed arc from a start point toward a target that may be moving,
 * fading in and out on the way. Init sets the start point, the target, and how far into the
 * 3-second flight the cube begins. Update then recomputes position, height offset, rotation and
 * alpha each frame from the elapsed time. The cube sits on a child of the object it moves, and on
 * arrival that parent is destroyed and the cube is removed from CubePoolManager.
 */
using UnityEngine;
using System.Collections;

public class CubeProjectyle : MonoBehaviour
{

    [Tooltip("Position we want to hit")]
    public Transform targetTransform;
    /// <summary>
    /// Scale of the arc offset. Halfway between start and target it gives 40/3 ≈ 13.3 units.
    /// </summary>
    private float arcHeight = 40f;
    [Tooltip("Position we want to hit")]
    public Transform fromTransform;
    public float arcFactor = 6.0f;
    public Vector3 targetPos;
    [Tooltip("Position we want to start from")]
    public Vector3 startPos;
    private float initTime;
    /// <summary>
    /// Flight time in seconds for a cube that starts at progress 0.
    /// </summary>
    private float timeDuration = 3.0f;
    private bool initialized;

    private float completed;
    private float percentCompleted;
    private float dist;
    private float travelledDist;
    private float nextX;
    private float nextY;
    private float arc;
    private Vector3 nextPos;
    private float distFactor;
    private int firstPass;

    public void Init(Vector3 start, Transform end, float progress = 0)
    {
        targetTransform = end;
        startPos = start;
        targetPos = end.position;
        initTime = Time.time;

        if (progress <= 0)
        {
            progress = 0.001f;
        }
        // Moving initTime back starts the cube part-way through its flight. Progress 0.5 gives
        // initTime = now − 1.5, so the first Update sees percentCompleted ≈ 0.5. A zero or
        // negative progress is raised to 0.001 first.
        initTime -= timeDuration * progress;

        // for visualization only, how much the ball traveled
        completed = 0f;
        percentCompleted = 0f;
        initialized = true;

        StartCoroutine(ActivateRendererRoutine());
    }

    void Update()
    {
        // The target is read again every frame, so a moving target is followed.
        targetPos = targetTransform.position;

        // Only Vector 2
        Vector2 refStart = new Vector2(startPos.x, startPos.y);
        Vector2 refFrom = new Vector2(this.transform.parent.position.x, this.transform.parent.position.y);
        Vector2 refTarget = new Vector2(targetPos.x, targetPos.y);

        // Prevent getting all the way there
        dist = Vector2.Distance(refStart, refTarget);

        // For cosmetics
        completed = (initTime + timeDuration) - Time.time;
        percentCompleted = 1.0f - (completed / timeDuration);

        // Flight continues only while time remains and the start-to-target distance exceeds 10.5.
        // Otherwise the cube is treated as arrived and destroyed.
        if ((initialized) && (Time.time < initTime + timeDuration) && (dist > 10.5f))
        {
            SetAlpha(percentCompleted);

            // travel the distance
            travelledDist = Vector2.Distance(refStart, refFrom);

            nextX = Mathf.Lerp(startPos.x, targetPos.x, percentCompleted);
            nextY = Mathf.Lerp(startPos.y, targetPos.y, percentCompleted);
            // Parabola in travelled distance t that is zero at t = 0 and at t = dist. At t =
            // dist/2 it is 40·(−dist²/4)/(−0.75·dist²) ≈ 13.3, which is subtracted from the target
            // z.
            arc = arcHeight * (travelledDist * (travelledDist - dist)) / (-0.75f * (dist * dist));

            nextPos = new Vector3(nextX, nextY, targetPos.z - arc);


            if (this.transform.parent.position.AlmostEquals(targetPos, 1f))
            {
                Arrived();
            }

            if (this.transform.parent.position - nextPos != Vector3.zero)
            {
                Quaternion lookRotation = Quaternion.LookRotation(this.transform.position - nextPos, Vector3.back);
                // The first three frames set the rotation directly, and later frames Slerp toward
                // it at a rate of 8 × deltaTime to smooth the turning.
                if (firstPass >= 3)
                {
                    this.transform.parent.rotation = Quaternion.Slerp(this.transform.parent.rotation, lookRotation, Time.deltaTime * 8);
                }
                else
                {
                    this.transform.parent.rotation = lookRotation;
                }
            }

            // Set the position.
            try
            {
                this.transform.parent.position = nextPos;
                firstPass++;
            }
            catch (System.Exception e)
            {
                Debug.Log("Exception: " + e);
                Arrived();
            }
        }
        else if (initialized)
        {
            Arrived();
        }
    }

    /// <summary>
    /// The renderer is switched on 0.1 s after Init, by which time Update has already placed the
    /// parent.
    /// </summary>
    private IEnumerator ActivateRendererRoutine()
    {
        yield return new WaitForSeconds(0.1f);
        GetComponent<MeshRenderer>().enabled = true;
    }

    private void Arrived()
    {
        FindObjectOfType<CubePoolManager>().RemoveCube(this);
        Destroy(this.transform.parent.gameObject);
    }

    private void SetAlpha(float progress)
    {
        Color c = Color.white;
        float i_time = 1.25f;
        // Alpha rises and falls with progress: 0.25 at 0, 1.25 at 0.5, and 0.25 again at 1.
        float alpha = i_time - Mathf.Max(0f, Mathf.Abs(2f * progress - 1f));
        c.a = alpha;
        this.GetComponent<MeshRenderer>().material.color = c;
    }

    private Quaternion LookAt2D(Vector3 forward)
    {
        return Quaternion.Euler(
           Mathf.Atan2(forward.x,
                        forward.z) * Mathf.Rad2Deg,
            Mathf.Atan2(forward.y,
                        forward.z) * Mathf.Rad2Deg,
            Mathf.Atan2(forward.y,
                       forward.x) * Mathf.Rad2Deg);
    }
}
