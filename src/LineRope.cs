/*
 * Each frame, draws a LineRenderer through the current world positions of the given transforms, in
 * array order, at the configured sorting order.
 */
using UnityEngine;

public class LineRope : MonoBehaviour {
    public int order = 40;
    LineRenderer lineRend;
    public Transform[] points;

    void Start()
    {
        lineRend = GetComponent<LineRenderer>();
        lineRend.sortingOrder = order;
        // The vertex count is fixed at Start, so the points array must not change length
        // afterwards.
        lineRend.SetVertexCount(points.Length);
    }
    void Update()
    {
        for (int i = 0; i < points.Length; i++)
        {
            lineRend.SetPosition(i, points[i].position);
        }
    }
}
