/*
 * Moves this object (used with Camera.main) toward a target each frame, either directly or with
 * per-axis SmoothDamp. It then optionally clamps the result to a rectangle, and draws the main
 * camera's view edges as debug lines.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour {

    public bool isFollow = true;
    public Transform target;
    /// <summary>
    /// Added to the target's X and Y. Z is used as an absolute Z, not an offset.
    /// </summary>
    public Vector3 deviation = new Vector3(0, 0, -10);
    [HideInInspector]
    public Vector3 targetPosition;
    public float smoothTime = 0.5f;
    public bool isSmooth;
    /// <summary>
    /// Holds the per-axis speeds that SmoothDamp carries from one frame to the next.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    public bool borderLimit;
    public Vector2 maxBorder;
    public Vector2 minBorder;

	void Update () {
        if (target != null)
            targetPosition = new Vector3(this.target.position.x + this.deviation.x, this.target.position.y + this.deviation.y, this.deviation.z);
        if (isFollow && target != null)
        {
            if (isSmooth)
            {
                    transform.position = new Vector3(Mathf.SmoothDamp(transform.position.x, targetPosition.x, ref velocity.x, smoothTime), Mathf.SmoothDamp(transform.position.y, targetPosition.y, ref velocity.y, smoothTime) ,Mathf.SmoothDamp(transform.position.z, targetPosition.z, ref velocity.z, smoothTime));
            }
            else
            {
                transform.position = targetPosition;
            }
        }
        // Clamping runs after following, so the border wins over the target. X and Y are clamped
        // independently.
        if (borderLimit)
        {
            if (transform.position.x <= minBorder.x)
            {
                transform.position = new Vector3(minBorder.x, transform.position.y, transform.position.z);
            }
            else if (transform.position.x >= maxBorder.x)
            {
                transform.position = new Vector3(maxBorder.x, transform.position.y, transform.position.z);
            }
            if(transform.position.y >= maxBorder.y)
            {
                transform.position = new Vector3(transform.position.x, maxBorder.y, transform.position.z);
            }
            else if (transform.position.y <= minBorder.y)
            {
                transform.position = new Vector3(transform.position.x, minBorder.y, transform.position.z);
            }
        }
        DrawLine();
	}
    /// <summary>
    /// Projects the four screen corners at depth 10 into world space and draws the rectangle
    /// between them, outlining what the main camera sees on the plane 10 units in front of it.
    /// </summary>
    void DrawLine()
    {
        Vector2 l_d = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 10));
        Vector2 l_u = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, 10));
        Vector2 r_d = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 10));
        Vector2 r_u = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 10));
        Debug.DrawLine(l_d, l_u);
        Debug.DrawLine(l_d, r_d);
        Debug.DrawLine(l_u, r_u);
        Debug.DrawLine(r_d, r_u);
    }
    void Start()
    {
    }
}
