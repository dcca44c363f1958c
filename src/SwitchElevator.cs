/*
 * Moves an elevator platform between two heights using two on-screen switches. A click is taken
 * only while the state is None. It tilts the switch bars, takes control from the ClampCar and sets
 * Upward or Downward. FixedUpdate then steers the car to within 0.1 of targetPoint on x and starts
 * BoadMoveToTargetPos. That coroutine tweens the board, ropes and gears for 3 s, then returns
 * control and resets the state. upTrigger and downTrigger instead snap the platform, ropes and
 * switches to the high or low pose without using the state.
 */
using UnityEngine;
using System.Collections;

public class SwitchElevator : MonoBehaviour
{
    private enum SwitchElevatorState
    {
        None,
        Upward,
        Downward,
        Stop,
    }

    public GameObject m_Board;      //平台对象
    public GameObject[] m_Gear;     //齿轮对象
    public GameObject[] m_Rope;     //绳子对象
    public Vector2 ropeLength;      //绳子长度 x:高处时，y:低处时

    /// <summary>
    /// x is the platform's local y when high and y is its local y when low.
    /// </summary>
    public Vector2 boardY = new Vector2(0, -13.7f);   //平台高度  x:高处时，y:低处时

    public GameObject upTrigger;    //上升触发器
    public GameObject downTrigger;  //下降触发器

    public GameObject leftSwitch, rightSwitch;  //两个升降机控制开关

    private GameObject leftSwitchBar, rightSwitchBar;   //开关棍子对象

    private ClampCar _clampCar;
    public Transform targetPoint;   //车辆精确位置点

    private SwitchElevatorState _switchElevatorState;
    /// <summary>
    /// The setter ignores writes equal to the current state and has no other effect.
    /// </summary>
    private SwitchElevatorState _SwitchElevatorState
    {
        get { return _switchElevatorState; }
        set
        {
            if (value == _switchElevatorState)
                return;
            _switchElevatorState = value;
        }
    }

    void Start()
    {
        // Found once at Start, so a Player-tagged object with a ClampCar must exist when the scene
        // starts.
        _clampCar = GameObject.FindGameObjectWithTag("Player").GetComponent<ClampCar>();

        leftSwitchBar = leftSwitch.transform.GetChild(0).gameObject;
        rightSwitchBar = rightSwitch.transform.GetChild(0).gameObject;       

        Collider2DEvent.Get(upTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            if (other.tag == "Player")
            {
                // An angle of 145 tilts the left bar to 145 and the right bar to 35 (180 - 145);
                // 35 gives the mirror pose.
                StartCoroutine(SwitchChange(145));
                m_Board.transform.localPosition = new Vector2(0, 0);

                for (int i = 0; i < m_Rope.Length; i++)
                {
                    m_Rope[i].transform.localScale = new Vector2(1, ropeLength.x);
                }
            }
        };

        Collider2DEvent.Get(downTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            if (other.tag == "Player")
            {
                StartCoroutine(SwitchChange(35));
                m_Board.transform.localPosition = new Vector2(0, -13.7f);

                for (int i = 0; i < m_Rope.Length; i++)
                {
                    m_Rope[i].transform.localScale = new Vector2(1, ropeLength.y);
                }
            }
        };

        // 两个升降机控制开关按下
        UIEventListener.Get(leftSwitch).onClick += (go) =>
        {
            // Clicks act only in None, and the state stays out of None until BoadMoveToTargetPos
            // finishes.
            if (_SwitchElevatorState == SwitchElevatorState.None)
            {
                App.MgrTool.TweenPress(leftSwitch, 0.2f, 1.2f);
                App.MgrAudio.Play("touch_blinking", false, 1, 1);
                App.MgrAudio.MultPlay("slider_3", 1, 1);

                StartCoroutine(SwitchChange(35));
                _SwitchElevatorState = SwitchElevatorState.Downward;
                _clampCar._ControlState = BaseCar.ControlState.LoseControl;
            }
        };
        UIEventListener.Get(rightSwitch).onClick += (go) =>
        {
            if (_SwitchElevatorState == SwitchElevatorState.None)
            {
                App.MgrTool.TweenPress(rightSwitch, 0.2f, 1.2f);
                App.MgrAudio.Play("touch_blinking", false, 1, 1);
                App.MgrAudio.MultPlay("slider_3", 1, 1);

                StartCoroutine(SwitchChange(145));
                _SwitchElevatorState = SwitchElevatorState.Upward;
                _clampCar._ControlState = BaseCar.ControlState.LoseControl;
            }
        };
    }

    /// <summary>
    /// 开关倾斜动画
    /// </summary>
    /// <param name="angle">倾斜角度</param>
    /// <returns></returns>
    private IEnumerator SwitchChange(int angle)
    {
        // Both switch colliders stay off for the 0.2 s tilt so neither switch can be pressed
        // mid-animation.
        leftSwitch.collider2D.enabled = false;
        rightSwitch.collider2D.enabled = false;

        MyTween.RotationPlay(leftSwitchBar, 0.2f, Quaternion.Euler(0, 0, angle), UITweener.Method.EaseInOut);
        MyTween.RotationPlay(rightSwitchBar, 0.20f, Quaternion.Euler(0, 0, 180 - angle), UITweener.Method.EaseInOut);

        yield return new WaitForSeconds(0.2f);

        leftSwitch.collider2D.enabled = true;
        rightSwitch.collider2D.enabled = true;
    }


    void FixedUpdate()
    {
        // Each physics step drives the car with -5 when it is more than 0.1 right of the target
        // and with 5 when it is more than 0.1 left, so it settles in a band 0.2 wide.
        if (_SwitchElevatorState == SwitchElevatorState.Upward || _SwitchElevatorState == SwitchElevatorState.Downward)
        {
            if (_clampCar.transform.position.x > targetPoint.position.x + 0.1f)
            {
                _clampCar.SystemCarDynamic(-5);
            }
            else if (_clampCar.transform.position.x < targetPoint.position.x - 0.1f)
            {
                _clampCar.SystemCarDynamic(5);
            }
            else
            {
                if (_SwitchElevatorState == SwitchElevatorState.Downward)
                {
                    // Going down uses the low heights and gear angle -359; going up uses the high
                    // ones and 359.
                    StartCoroutine(BoadMoveToTargetPos(boardY.y, ropeLength.y, -360 + 1));
                }
                else if (_SwitchElevatorState == SwitchElevatorState.Upward)
                {
                    StartCoroutine(BoadMoveToTargetPos(boardY.x, ropeLength.x, 360 - 1));
                }

                // Setting Stop at once keeps the next FixedUpdate from starting a second move
                // coroutine.
                _SwitchElevatorState = SwitchElevatorState.Stop;
            }
        }
    }

    private IEnumerator BoadMoveToTargetPos(float y, float length, int angle)
    {

        // The car follows targetPoint's transform for the whole move.
        _clampCar.transform.parent = targetPoint;

        // 平台垂直运动
        MyTween.PositionPlay(m_Board, 3f, new Vector2(0, y), UITweener.Method.EaseInOut);

        // 齿轮旋转，绳子长度变化
        for (int i = 0; i < m_Rope.Length; i++)
        {
            MyTween.ScalePlay(m_Rope[i], 3f, new Vector2(1, length), UITweener.Method.EaseInOut);
            MyTween.RotationPlay(m_Gear[i], 3f, Quaternion.Euler(0, 0, angle), UITweener.Method.EaseInOut);
        }

        App.MgrAudio.Play("small_gear_loop", true, 1, 1);

        // The gear sound stops at 2.5 s, before the 3 s tweens end; control and parent are
        // restored at 3 s.
        yield return new WaitForSeconds(2.5f);
        App.MgrAudio.Stop("small_gear_loop");
        App.MgrAudio.Play("bridge_end", false, 1, 1);

        yield return new WaitForSeconds(0.5f);
        _clampCar._ControlState = BaseCar.ControlState.PlayerControl;
        _clampCar.transform.parent = null;

        // Returning to None lets the switches take clicks again.
        _SwitchElevatorState = SwitchElevatorState.None;
    }
}
