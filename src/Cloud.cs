/*
 * Moves a cloud sideways every frame in one of two modes: a leftward scroll that wraps around, or
 * back-and-forth travel between bounds fixed at Start relative to the starting position.
 */
using UnityEngine;

public class Cloud : MonoBehaviour {
    public MoveMode _moveMode = MoveMode.Left;

    public float speed = 0.5f;
    public int leftPositionX;

    public int rightPositionX;


    private bool isLeftMove = true;
    private float LPos;
    private float RPos;

    public enum MoveMode {
        Left,
        LeftRight,
    }

    void Start () {
        // LPos and RPos are offsets from the start position. For example, a start x of 2 with left
        // 3 and right 4 gives bounds of -1 and 6. Left mode ignores them.
        LPos = transform.localPosition.x - leftPositionX;
        RPos = transform.localPosition.x + rightPositionX;
    }

    // Update is called once per frame
    void Update () {
        if(_moveMode == MoveMode.Left) {
            // In Left mode, leftPositionX and rightPositionX are absolute local x values. Once x
            // reaches the left one, the cloud jumps to the right one.
            if(transform.localPosition.x <= leftPositionX)
                transform.localPosition = new Vector3(rightPositionX, transform.localPosition.y, transform.localPosition.z);
            else
                transform.localPosition += new Vector3(-Time.deltaTime * speed, 0, 0);
        } else {
            if(isLeftMove) {
                // The bound is checked before the step, so the cloud passes the bound by one
                // frame's movement before it turns.
                if(transform.localPosition.x < LPos) {
                    isLeftMove = false;
                }
                transform.localPosition += new Vector3(-Time.deltaTime * speed, 0, 0);
            } else {
                if(transform.localPosition.x > RPos) {
                    isLeftMove = true;
                }
                transform.localPosition += new Vector3(Time.deltaTime * speed, 0, 0);
            }
        }
    }
}
