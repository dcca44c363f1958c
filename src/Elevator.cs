/*
 * Runs a board-and-rope elevator that reacts when a Player-tagged collider enters its trigger
 * objects. Start registers one handler per trigger. Depending on the elevator kind, a handler
 * either snaps the board to a stop at once or starts a coroutine that carries the player there.
 * Each ride tweens the board, the rope scales and the gear rotations, plays a looping sound, and
 * then returns control and re-arms the opposite trigger. The triggers enable and disable each
 * other's colliders, and this is what keeps the rides alternating.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 电梯
/// </summary>
public class Elevator : MonoBehaviour {
    /// <summary>
    /// oneway: the down trigger snaps the board to the bottom, and only the up trigger carries the
    /// player. twoway: both triggers carry the player. threeway: the up and down triggers snap the
    /// board, and threeTrigger carries the player to the middle stop.
    /// </summary>
    public enum ElevatorKind
    {
        oneway,
        twoway,
        threeway,
    }
    public ElevatorKind _elevatorKind;
    public GameObject upTrigger;
    public GameObject downTrigger;
    public GameObject threeTrigger;
    public GameObject middleTrigger;
    public GameObject m_Board;

    /// <summary>
    /// Local positions of m_Board at the two ends. The middle stop is always the local origin.
    /// </summary>
    public Vector2 boardUpPos;
    public Vector2 boardDownPos;
    /// <summary>
    /// m_gear is read with the same index as m_Rope in the end-stop code, so it needs at least as
    /// many entries as m_Rope.
    /// </summary>
    public GameObject[] m_gear;
    public GameObject[] m_Rope;
    /// <summary>
    /// Rope Y scales for the top and bottom stops. The middle stop uses a fixed 70.
    /// </summary>
    public int ropeUpLength;
    public int ropeDownLength;
    /// <summary>
    /// Ride length in whole seconds. The loop sound is swapped for the end sound 0.5 s before the
    /// ride finishes.
    /// </summary>
    public int time;
    public string audioName = "small_gear_loop";

	void Start () {
        // Each handler disables its own collider on entry, so one pass fires it once. Other
        // triggers are re-armed either at once (the snap cases) or when a ride coroutine finishes.
        Collider2DEvent.Get(downTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.tag == "Player")
            {
                downTrigger.collider2D.enabled = false;

                if (_elevatorKind == ElevatorKind.oneway)
                {
                    upTrigger.collider2D.enabled = true;
                    BoardDownward();
                }
                else if(_elevatorKind == ElevatorKind.twoway)
                {
                    // The car loses player control and is set coasting before the ride. The ride
                    // coroutine gives control back at the end.
                    other.GetComponent<BaseCar>()._ControlState = BaseCar.ControlState.LoseControl;
                    DinosaurAnimation._instance.DinosaurIdle();
                    other.GetComponent<BaseCar>()._CarState = BaseCar.CarState.Inertia;
                    StartCoroutine(BoadMoveToDownPos(other.gameObject));
                }
                else if(_elevatorKind == ElevatorKind.threeway)
                {
                    ToBoardDownPos();
                    upTrigger.collider2D.enabled = true;
                    middleTrigger.collider2D.enabled = true;
                }
            }
        };
        // Returning here leaves the later triggers unwired. Without upTrigger only downTrigger
        // reacts, and threeTrigger and middleTrigger are wired only when every earlier trigger is
        // assigned.
        if (upTrigger == null) return;
        Collider2DEvent.Get(upTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.tag == "Player")
            {
                upTrigger.collider2D.enabled = false;

                if (_elevatorKind == ElevatorKind.oneway || _elevatorKind == ElevatorKind.twoway)
                {
                    other.GetComponent<BaseCar>()._ControlState = BaseCar.ControlState.LoseControl;
                    DinosaurAnimation._instance.DinosaurIdle();
                    other.GetComponent<BaseCar>()._CarState = BaseCar.CarState.Inertia;
                    // Only a car that also has a ShearsCar component gets braked on the way up.
                    if (other.GetComponent<ShearsCar>() != null)
                    {
                        other.GetComponent<ShearsCar>().OnBrake();
                    }
                    StartCoroutine(BoadMoveToUpPos(other.gameObject));
                }
                else if (_elevatorKind == ElevatorKind.threeway)
                {
                    ToBoardUpPos();
                    middleTrigger.collider2D.enabled = true;
                    downTrigger.collider2D.enabled = true;
                }
            }
        };
        if (threeTrigger == null) return;
        Collider2DEvent.Get(threeTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.tag == "Player")
            {
                threeTrigger.collider2D.enabled = false;
                other.GetComponent<BaseCar>()._ControlState = BaseCar.ControlState.LoseControl;
                other.GetComponent<BaseCar>()._CarState = BaseCar.CarState.Inertia;
                DinosaurAnimation._instance.DinosaurIdle();
                // The middle ride starts from whichever end the board is currently at.
                StartCoroutine(BoadMoveToMiddlePos(other.gameObject));
            }
        };
        if (middleTrigger == null) return;
        Collider2DEvent.Get(middleTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if(other.tag == "Player")
            {
                middleTrigger.collider2D.enabled = false;
                ToBoardMiddlePos();
            }
        };
	}
    /// <summary>
    /// Snaps board, ropes and gears to the bottom state with no animation. Used by a oneway
    /// elevator, whose only animated ride is upward.
    /// </summary>
    void BoardDownward()
    {
        m_Board.transform.localPosition = boardDownPos;
        if(m_Rope.Length > 0)
        {
            for(int i = 0; i < m_Rope.Length; i++)
            {
                m_Rope[i].transform.localScale = new Vector3(1, ropeDownLength, 1);
                m_gear[i].transform.localRotation = Quaternion.Euler(0, 0, 0);
            }
        }
    }
    /// <summary>
    /// Parents the player to the board so it travels with it, then tweens everything toward the top
    /// over time seconds. Example: with time = 3, the loop sound stops and the end sound plays at
    /// 2.5 s; at 3 s control returns, the player is unparented and downTrigger is re-armed.
    /// </summary>
    IEnumerator BoadMoveToUpPos(GameObject other)
    {
        other.transform.parent = m_Board.transform;
        MyTween.PositionPlay(m_Board, time, boardUpPos, UITweener.Method.EaseInOut);
        App.MgrAudio.Play(audioName, true, 1, 1);
        if(m_Rope.Length > 0)
        {
            for(int i = 0 ; i < m_Rope.Length ; i++)
            {
                MyTween.ScalePlay(m_Rope[i], time, new Vector3(1, ropeUpLength, 1), UITweener.Method.EaseInOut);
                // Gears turn toward 359 degrees while going up. The down ride turns them the other
                // way.
                MyTween.RotationPlay(m_gear[i], time, Quaternion.Euler(0,0,359), UITweener.Method.EaseInOut);
            }
        }
        yield return new WaitForSeconds(time - 0.5f);
        App.MgrAudio.Stop(audioName);
        App.MgrAudio.Play("bridge_end", false, 1, 1);
        yield return new WaitForSeconds(0.5f);
        other.GetComponent<BaseCar>()._ControlState = BaseCar.ControlState.PlayerControl;
        other.transform.parent = null;
        downTrigger.collider2D.enabled = true;
    }
    IEnumerator BoadMoveToDownPos(GameObject other)
    {
        other.transform.parent = m_Board.transform;
        MyTween.PositionPlay(m_Board, time, boardDownPos, UITweener.Method.EaseInOut);
        App.MgrAudio.Play(audioName, true, 1, 1);
        if (m_Rope.Length > 0)
        {
            for (int i = 0; i < m_Rope.Length; i++)
            {
                MyTween.ScalePlay(m_Rope[i], time, new Vector3(1, ropeDownLength, 1), UITweener.Method.EaseInOut);
                // RotationPlay starts from the current Euler angles, which Unity reports in 0–360.
                // Presetting -0.1 reads back as 359.9, and the target -359 reads back as 1. Start
                // and end are then about 359 degrees apart, mirroring the 0-to-359 sweep of the up
                // ride.
                m_gear[i].transform.localRotation = Quaternion.Euler(0, 0, -0.1f);
                MyTween.RotationPlay(m_gear[i], time, Quaternion.Euler(0, 0, -359), UITweener.Method.EaseInOut);
            }
        }
        yield return new WaitForSeconds(time - 0.5f);
        App.MgrAudio.Stop(audioName);
        App.MgrAudio.Play("bridge_end", false, 1, 1);
        yield return new WaitForSeconds(0.5f);
        other.GetComponent<BaseCar>()._ControlState = BaseCar.ControlState.PlayerControl;
        other.transform.parent = null;
        // After a down ride the up trigger is re-armed when it exists.
        if(upTrigger != null)
        upTrigger.collider2D.enabled = true;
    }
    /// <summary>
    /// ToBoardUpPos and ToBoardDownPos snap a threeway elevator to an end and re-arm threeTrigger
    /// so a middle ride can start again. ToBoardMiddlePos snaps to the origin with ropes at 70 and
    /// disarms threeTrigger.
    /// </summary>
    void ToBoardUpPos()
    {
        m_Board.transform.localPosition = boardUpPos;
        for (int i = 0; i < m_Rope.Length; i++)
        {
            m_Rope[i].transform.localScale = new Vector3(1, ropeUpLength, 1);
            m_gear[i].transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
        threeTrigger.collider2D.enabled = true;
    }
    void ToBoardDownPos()
    {
        m_Board.transform.localPosition = boardDownPos;
        for (int i = 0; i < m_Rope.Length; i++)
        {
            m_Rope[i].transform.localScale = new Vector3(1, ropeDownLength, 1);
            m_gear[i].transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
        threeTrigger.collider2D.enabled = true;
    }
    void ToBoardMiddlePos()
    {
        m_Board.transform.localPosition = Vector2.zero;
        for (int i = 0; i < m_Rope.Length; i++)
        {
            m_Rope[i].transform.localScale = new Vector3(1, 70, 1);
            m_gear[i].transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
        threeTrigger.collider2D.enabled = false;
    }
    /// <summary>
    /// Carries the player from either end to the local origin, stretching every rope to 70.
    /// </summary>
    IEnumerator BoadMoveToMiddlePos(GameObject other)
    {
        other.transform.parent = m_Board.transform;
        MyTween.PositionPlay(m_Board, time, Vector2.zero, UITweener.Method.EaseInOut);
        App.MgrAudio.Play(audioName, true, 1, 1);
        for (int i = 0; i < m_Rope.Length; i++)
        {
            MyTween.ScalePlay(m_Rope[i], time, new Vector3(1, 70, 1), UITweener.Method.EaseInOut);
        }
        // The position is read right after the tween begins, so it still shows the end being left.
        // Above the origin means descending, and the gears spin negative as on the down ride.
        // Below means ascending, with a positive spin. At exactly 0 the gears stay still.
        if (m_Board.transform.localPosition.y > 0)
        {
            for (var  i = 0;  i < m_gear.Length;  i++)
            {
                m_gear[i].transform.localRotation = Quaternion.Euler(0, 0, -0.1f);
                MyTween.RotationPlay(m_gear[i], time, Quaternion.Euler(0, 0, -359), UITweener.Method.EaseInOut);
            }
        }
        else if (m_Board.transform.localPosition.y < 0)
        {
            for (var i = 0; i < m_gear.Length; i++)
            {
                MyTween.RotationPlay(m_gear[i], time, Quaternion.Euler(0, 0, 359), UITweener.Method.EaseInOut);
            }
        }
        yield return new WaitForSeconds(time - 0.5f);
        App.MgrAudio.Stop(audioName);
        App.MgrAudio.Play("bridge_end", false, 1, 1);
        yield return new WaitForSeconds(0.5f);
        other.GetComponent<BaseCar>()._ControlState = BaseCar.ControlState.PlayerControl;
        other.transform.parent = null;
        // Both end triggers are re-armed after a middle ride, which needs upTrigger and
        // downTrigger to be assigned.
        upTrigger.collider2D.enabled = true;
        downTrigger.collider2D.enabled = true;
    }
}
