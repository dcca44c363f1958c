/*
 * Runs a rail cart of board bodies that accelerates when the player boards, coasts, brakes and
 * opens its door bar, and a separate trigger can reset it. Start records each board's starting
 * position. SpeedChange drives moveSpeed and isMove, and FixedUpdate applies that speed to the
 * boards every physics step.
 */
using UnityEngine;
using System.Collections;

public class LongTransferCar : MonoBehaviour {
    public Rigidbody2D[] wheels;
    public Rigidbody2D[] boards;
    public GameObject doorBar;
    public GameObject m_Trigger;
    private bool isMove;
    private float moveSpeed;
    public int m_Time;
    public GameObject border;
    private Vector3[] transPos;
    public GameObject recoverTrigger;

    void Start() {
        // Saved positions are matched to boards by index so the recover trigger can put the cart
        // back.
        transPos = new Vector3[boards.Length];
        for (int i = 0; i < transPos.Length; i++) {
            transPos[i] = boards[i].transform.position;
        }
        Collider2DEvent.Get(m_Trigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if (other.tag == "Player") {
                DinosaurAnimation._instance.DinosaurNervous();
                m_Trigger.SetActive(false);
                StartCoroutine(SpeedChange());
            }
        };
        Collider2DEvent.Get(recoverTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if (other.tag == "Player") {
                for (int i = 0; i < transPos.Length; i++) {
                    boards[i].transform.position = transPos[i];
                }
                m_Trigger.SetActive(true);
                // Resetting the door bar and border restores what SpeedChange changes at the end
                // of a run.
                doorBar.transform.localRotation = Quaternion.Euler(0, 0, -0.1f);
                border.transform.localPosition = new Vector3(1.45f, 0, 0);
                border.SetActive(true);
            }
        };
    }

    void FixedUpdate() {
        if (isMove) {
            for (int i = 0; i < boards.Length; i++) {
                // Only the horizontal velocity is overridden, so gravity still acts on each board.
                boards[i].velocity = new Vector2(moveSpeed, boards[i].rigidbody2D.velocity.y);
            }
        }
    }

    IEnumerator SpeedChange() {
        isMove = true;
        App.MgrAudio.Play("rail_truck_loop", true);
        for (int i = 0; i < wheels.Length; i++) {
            wheels[i].fixedAngle = false;
        }
        // Speed rises by 0.2 every 0.05 seconds, about 40 steps and at least two seconds to reach
        // 8. The slowdown below mirrors it.
        while (moveSpeed < 8) {
            moveSpeed += 0.2f;
            yield return new WaitForSeconds(0.05f);
        }
        //滑行时间
        yield return new WaitForSeconds(m_Time);
        while (moveSpeed > 0) {
            moveSpeed -= 0.2f;
            yield return new WaitForSeconds(0.05f);
        }
        isMove = false;
        App.MgrAudio.Stop("rail_truck_loop");
        App.MgrAudio.Play("digger_brakes");
        for (int i = 0; i < wheels.Length; i++) {
            wheels[i].fixedAngle = true;
        }
        yield return new WaitForSeconds(0.5f);
        TweenRotation.Begin(doorBar, 1, Quaternion.Euler(0, 0, -120));
        App.MgrAudio.Play("handle_turn");
        // The border is moved away before it is disabled, and the recover trigger later puts it
        // back at (1.45, 0, 0).
        border.transform.localPosition += new Vector3(10f, 0, 0);
        yield return new WaitForSeconds(0.1f);
        border.SetActive(false);
    }
}
