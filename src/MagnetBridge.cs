/*
 * Grabs a ClampCar with a magnetic board, carries it to a left or right limit and drops it.
 * Entering a side trigger records the car, closes both side triggers, sets _boardState and starts
 * CarUpward. CarUpward parents and freezes the car, then branches on _boardState into a move
 * coroutine. The side moves end in CarDownward, which releases the car, reopens the triggers and
 * resets the state. With isStrong, three more triggers run a chain sequence. ChainTakeIn pulls
 * links in and then slides left or right. ChainsTakeOut restores links from heights saved at
 * Start.
 */
using UnityEngine;
using System.Collections;

public class MagnetBridge : MonoBehaviour
{
    private enum BoardState//当前桥板状态
    {
        StopMove,
        ToRight,
        ToLeft,
        ToUpRight,
        ToUpLeft,
    }

    public GameObject magnetPoint;  //桥中心点
    public Vector2 leftPosition;    //桥中心点 左极限坐标
    public Vector2 rightPosition;   //桥中心点 右极限坐标
    public GameObject magnetBoard;  //桥板对象

    public GameObject[] wheelTween;     //桥板左右移动带动车轮

    public GameObject rightMoveTrigger; //向右移动触发器
    public GameObject leftMoveTrigger;  //向左移动触发器

    private GameObject m_Car;           //挂载对象
    private ClampCar _clampCar;
    /// <summary>
    /// Written by the trigger handlers before CarUpward or ChainTakeIn run, since both branch on
    /// it; CarDownward and BoardToLeft set it back to StopMove.
    /// </summary>
    private BoardState _boardState;     //当前桥板状态
    
    private bool isSee;      //磁铁桥是否已被点亮

    /// <summary>
    /// Used both as the tween length in seconds and as the count of one-second counter-pushes in
    /// the side moves; e.g. 4 gives four pushes of 1000.
    /// </summary>
    public int moveTime = 4;     //桥板左右移动时间

    public bool isStrong;   //是否为强磁桥

    //以下为内置强磁桥
    public GameObject upTrigger;        //上滑触发器
    public GameObject downTrigger;      //下滑触发器
    public GameObject upMoveTrigger;    //提升移动触发器

    public GameObject[] chains;        //所有链条对象
    /// <summary>
    /// Filled only for strong bridges; ChainsTakeOut reads it by the same index as chains.
    /// </summary>
    private float[] chainsInitialY;    //所有链条初始高度

    void Start()
    {
        // isSee only gates the start of the chain loop sound, so the loop starts only while the
        // board is on screen.
        VisibleEvent.Get(magnetBoard).Event_BecameVisible += () => { isSee = true; };
        VisibleEvent.Get(magnetBoard).Event_BecameInvisible += () => { isSee = false; };

        Collider2DEvent.Get(rightMoveTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            if (other.tag == "Player")
            {
                m_Car = other.gameObject;
                _clampCar = m_Car.GetComponent<ClampCar>();
                // Closing both side triggers stops another carry from starting until CarDownward
                // reopens them.
                rightMoveTrigger.collider2D.enabled = false;
                leftMoveTrigger.collider2D.enabled = false;
                _boardState = BoardState.ToRight;
                StartCoroutine(CarUpward());
                // A single push of 1200 in the travel direction swings the board as the car is
                // grabbed; the left trigger uses -1200.
                magnetBoard.rigidbody2D.AddForce(Vector2.right * 1200);
            }
        };
        Collider2DEvent.Get(leftMoveTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            if (other.tag == "Player")
            {
                m_Car = other.gameObject;
                _clampCar = m_Car.GetComponent<ClampCar>();
                leftMoveTrigger.collider2D.enabled = false;
                rightMoveTrigger.collider2D.enabled = false;
                _boardState = BoardState.ToLeft;
                StartCoroutine(CarUpward());
                magnetBoard.rigidbody2D.AddForce(Vector2.right * -1200);
            }
        };

        // Ordinary bridges stop here; the up and down triggers, upMoveTrigger and the chains are
        // wired only for strong bridges.
        if (!isStrong)
            return;

        GetChainsY();   //获取所有链条高度
        OtherEvent();
    }

    /// <summary>
    /// 车辆上升动画
    /// </summary>
    /// <returns></returns>
    private IEnumerator CarUpward()
    {
        DinosaurAnimation._instance.DinosaurNervous();
        // Drag is zero while the car is carried so the pushes swing the board freely; CarDownward
        // restores it to 3.
        magnetBoard.rigidbody2D.drag = 0f;

        _clampCar.CarLoseControl();
        yield return new WaitForSeconds(0.1f);

        // Parenting to the board and making the car and its body kinematic lets the car follow the
        // board without simulating; the body collider is off while attached.
        m_Car.transform.SetParent(magnetBoard.transform);
        m_Car.rigidbody2D.isKinematic = true;

        _clampCar.body.rigidbody2D.isKinematic = true;
        _clampCar.body.collider2D.enabled = false;
        _clampCar.body.transform.localPosition = Vector2.zero;

        // The integer Random.Range(3, 6) excludes 6, so the local x is 0.3, 0.4 or 0.5, and y is
        // always -4.14 below the board.
        MyTween.PositionPlay(m_Car, 0.3f, new Vector2(Random.Range(3, 6) * 0.1f, -4.14f), UITweener.Method.EaseIn);

        yield return new WaitForSeconds(0.2f);
        string[] names = new string[] { "metal_impact_1", "metal_impact_2", "metal_impact_3" };
        App.MgrAudio.RandomPlay(names, false);

        yield return new WaitForSeconds(0.1f);
        m_Car.transform.localEulerAngles = Vector3.zero;
        _clampCar.body.transform.localEulerAngles = Vector3.zero;
        CarArmFixed(true);

        // ToUpRight goes to ChainTakeIn first, and that coroutine then runs BoardToRight.
        if (_boardState == BoardState.ToRight)
        {
            StartCoroutine(MagnetRightMove());
        }
        else if (_boardState == BoardState.ToLeft)
        {
            StartCoroutine(MagnetLeftMove());
        }
        else if (_boardState == BoardState.ToUpRight)
        {
            StartCoroutine(ChainTakeIn());
        }
    }

    /// <summary>
    /// 车辆下降动画
    /// </summary>
    /// <returns></returns>
    private IEnumerator CarDownward()
    {
        DinosaurAnimation._instance.DinosaurHappy();
        yield return new WaitForSeconds(0.4f);

        // Unparenting and restoring dynamic bodies drops the car under physics again.
        m_Car.transform.SetParent(null);
        m_Car.rigidbody2D.isKinematic = false;

        _clampCar.body.rigidbody2D.isKinematic = false;
        _clampCar.body.collider2D.enabled = true;
        CarArmFixed(false);

        yield return new WaitForSeconds(0.3f);
        // The side triggers reopen 0.3 s after the car is released.
        leftMoveTrigger.collider2D.enabled = true;
        rightMoveTrigger.collider2D.enabled = true;
        magnetBoard.rigidbody2D.drag = 3;
        _boardState = BoardState.StopMove;

        App.MgrAudio.Play("car_falldown_hit", false, 1, 1);
        _clampCar._ControlState = BaseCar.ControlState.PlayerControl;
    }

    /// <summary>
    /// 桥板向右移动表现
    /// </summary>
    /// <returns></returns>
    private IEnumerator MagnetRightMove()
    {
        yield return new WaitForSeconds(1.1f);
        for (int i = 0; i < wheelTween.Length; i++)
        {
            // Starting at -0.1 and tweening to -359.9 in a 1 s loop spins each wheel continuously
            // until its TweenRotation is disabled; MagnetLeftMove uses the opposite signs.
            wheelTween[i].transform.localRotation = Quaternion.Euler(0, 0, -0.1f);
            MyTween.RotationPlay(wheelTween[i], 1f, Quaternion.Euler(0, 0, -359.9f), UITweener.Method.Linear, UITweener.Style.Loop, 0);
        }
        MyTween.PositionPlay(magnetPoint, moveTime, rightPosition, UITweener.Method.EaseInOut);

        App.MgrAudio.Play("gears_loop", true, 1, 1);
        // One push of 1000 against the travel direction each second; with moveTime 4 these land at
        // 0, 1, 2 and 3 s while the 4 s tween runs.
        for (int i = 0; i < moveTime; i++)
        {
            magnetBoard.rigidbody2D.AddForce(Vector2.right * -1000);
            yield return new WaitForSeconds(1f);
        }

        for (int i = 0; i < wheelTween.Length; i++)
            wheelTween[i].GetComponent<TweenRotation>().enabled = false;

        App.MgrAudio.Stop("gears_loop");
        App.MgrAudio.Play("bridge_end", false, 1, 1);

        StartCoroutine(CarDownward());
    }

    /// <summary>
    /// 桥板向左移动表现
    /// </summary>
    /// <returns></returns>
    private IEnumerator MagnetLeftMove()
    {
        yield return new WaitForSeconds(1.1f);
        for (int i = 0; i < wheelTween.Length; i++)
        {
            wheelTween[i].transform.localRotation = Quaternion.Euler(0, 0, 0.1f);
            MyTween.RotationPlay(wheelTween[i], 1f, Quaternion.Euler(0, 0, 359.9f), UITweener.Method.Linear, UITweener.Style.Loop, 0);
        }
        MyTween.PositionPlay(magnetPoint, moveTime, leftPosition, UITweener.Method.EaseInOut);

        App.MgrAudio.Play("gears_loop", true, 1, 1);
        for (int i = 0; i < moveTime; i++)
        {
            magnetBoard.rigidbody2D.AddForce(Vector2.right * 1000);
            yield return new WaitForSeconds(1f);
        }

        for (int i = 0; i < wheelTween.Length; i++)
            wheelTween[i].GetComponent<TweenRotation>().enabled = false;

        App.MgrAudio.Stop("gears_loop");
        App.MgrAudio.Play("bridge_end", false, 1, 1);

        StartCoroutine(CarDownward());
    }

    /// <summary>
    /// 车辆抓取器保持固定
    /// </summary>
    /// <param name="isFixed"></param>
    private void CarArmFixed(bool isFixed)
    {
        // Kinematic arms hold the grabber still while carried; passing false lets them simulate
        // again, and arm_A's local position is reset either way.
        _clampCar.arm_A.rigidbody2D.isKinematic = isFixed;
        _clampCar.arm_B.rigidbody2D.isKinematic = isFixed;
        _clampCar.arm_C.rigidbody2D.isKinematic = isFixed;
        _clampCar.arm_A.transform.localPosition = Vector2.zero;
    }

    private void OtherEvent()
    {
        Collider2DEvent.Get(upTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            if (other.tag == "Player")
            {
                // upTrigger and downTrigger enable each other, so the player alternates between
                // drawing chains in and letting them out.
                upTrigger.collider2D.enabled = false;
                downTrigger.collider2D.enabled = true;
                _boardState = BoardState.ToUpLeft;
                StartCoroutine(ChainTakeIn());
            }
        };

        Collider2DEvent.Get(downTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            if (other.tag == "Player")
            {
                upTrigger.collider2D.enabled = true;
                downTrigger.collider2D.enabled = false;
                // Links must be put back before upMoveTrigger is reopened for the next lift.
                ChainsTakeOut();

                upMoveTrigger.collider2D.enabled = true;
            }
        };
        Collider2DEvent.Get(upMoveTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            if (other.tag == "Player")
            {
                m_Car = other.gameObject;
                _clampCar = m_Car.GetComponent<ClampCar>();
                // Like the side triggers, but also closes upMoveTrigger and upTrigger; ToUpRight
                // makes CarUpward continue into ChainTakeIn.
                rightMoveTrigger.collider2D.enabled = false;
                leftMoveTrigger.collider2D.enabled = false;
                upMoveTrigger.collider2D.enabled = false;
                upTrigger.collider2D.enabled = false;
                _boardState = BoardState.ToUpRight;
                StartCoroutine(CarUpward());
                magnetBoard.rigidbody2D.AddForce(Vector2.right * 1200);
            }
        };
    }

    /// <summary>
    /// 获取所有链条初位置高度
    /// </summary>
    private void GetChainsY()
    {
        // Sized to match chains so ChainsTakeOut can index both arrays together.
        chainsInitialY = new float[chains.Length];
        for (int i = 0; i < chainsInitialY.Length; i++)
        {
            chainsInitialY[i] = chains[i].transform.localPosition.y;
        }
    }

    /// <summary>
    /// 上滑向上提升内中轴滑块表现
    /// </summary>
    /// <returns></returns>
    private IEnumerator ChainTakeIn()
    {
        if (isSee)
            App.MgrAudio.Play("chain_2_loop", true, 1, 1);

        // Needs at least five links, otherwise chains.Length - 5 is negative. Every link before
        // that index is straightened and drawn to the local origin, 0.3 s apart; e.g. 12 links
        // take 7 × 0.3 = 2.1 s. The last four links are left alone.
        for (int i = 0; i < chains.Length - 5; i++)
        {
            chains[i].rigidbody2D.isKinematic = true;
            chains[i].transform.localRotation = Quaternion.Euler(0, 0, 0);
            chains[i].transform.localPosition = new Vector2(0, chains[i].transform.localPosition.y);
            TweenPosition.Begin(chains[i], 0.3f, Vector2.zero);
            yield return new WaitForSeconds(0.3f);
        }

        App.MgrAudio.Stop("chain_2_loop");

        // The link at Length - 5 stops at y -0.5 instead of the origin, and the loop sound has
        // already stopped.
        chains[chains.Length - 5].rigidbody2D.isKinematic = true;
        chains[chains.Length - 5].transform.localRotation = Quaternion.Euler(0, 0, 0);
        chains[chains.Length - 5].transform.localPosition = new Vector2(0, chains[chains.Length - 5].transform.localPosition.y);
        TweenPosition.Begin(chains[chains.Length - 5], 0.3f, new Vector2(0 , -0.5f));

        // ToUpLeft comes from upTrigger and ToUpRight from upMoveTrigger; any other state ends
        // here with nothing more started.
        if (_boardState == BoardState.ToUpLeft)
            StartCoroutine(BoardToLeft());
        else if (_boardState == BoardState.ToUpRight)
            StartCoroutine(BoardToRight());
    }

    /// <summary>
    /// 强磁桥抓取滑块，滑块向左移动
    /// </summary>
    /// <returns></returns>
    private IEnumerator BoardToLeft()
    {
        // Slides to leftPosition over 2 s with one push of 2000. It plays no gear sound and starts
        // no CarDownward, and only stops the wheels and resets the state.
        MyTween.PositionPlay(magnetPoint, 2f, leftPosition, UITweener.Method.EaseInOut);
        magnetBoard.rigidbody2D.AddForce(Vector2.right * 2000);

        for (int i = 0; i < wheelTween.Length; i++)
        {
            wheelTween[i].transform.localRotation = Quaternion.Euler(0, 0, 0.1f);
            MyTween.RotationPlay(wheelTween[i], 1f, Quaternion.Euler(0, 0, 359.9f), UITweener.Method.Linear, UITweener.Style.Loop, 0);
        }

        yield return new WaitForSeconds(2);

        for (int i = 0; i < wheelTween.Length; i++)
            wheelTween[i].GetComponent<TweenRotation>().enabled = false;

        _boardState = BoardState.StopMove;
    }

    /// <summary>
    /// 强磁桥抓取滑块，滑块向右移动
    /// </summary>
    /// <returns></returns>
    private IEnumerator BoardToRight()
    {
        // The rightward slide ends in CarDownward, which releases the car carried since
        // upMoveTrigger.
        MyTween.PositionPlay(magnetPoint, 2f, rightPosition, UITweener.Method.EaseInOut);

        App.MgrAudio.Play("gears_loop", true, 1, 1);
        magnetBoard.rigidbody2D.AddForce(Vector2.right * -1000);

        for (int i = 0; i < wheelTween.Length; i++)
        {
            wheelTween[i].transform.localRotation = Quaternion.Euler(0, 0, -0.1f);
            MyTween.RotationPlay(wheelTween[i], 1f, Quaternion.Euler(0, 0, -359.9f), UITweener.Method.Linear, UITweener.Style.Loop, 0);
        }

        yield return new WaitForSeconds(2);
        App.MgrAudio.Stop("gears_loop");
        App.MgrAudio.Play("bridge_end", false, 1, 1);

        for (int i = 0; i < wheelTween.Length; i++)
            wheelTween[i].GetComponent<TweenRotation>().enabled = false;

        StartCoroutine(CarDownward());
    }

    /// <summary>
    /// 中轴与滑块链接断开
    /// </summary>
    private void ChainsTakeOut() 
    {
        // Resets the magnet point, puts each link back at x 0 and its saved y, and makes it
        // dynamic so it hangs freely again.
        magnetPoint.transform.localPosition = Vector2.zero;
        for (int i = 0; i < chains.Length; i++)
        {
            chains[i].transform.localPosition = new Vector2(0, chainsInitialY[i]);
            chains[i].rigidbody2D.isKinematic = false;
        }       
    }
}
