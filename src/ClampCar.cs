/*
 * Drives the clamp car and runs its three-part arm and paw. Finger presses set a speed that
 * FixedUpdate applies while the player controls the car, and a release schedules an inertia stop.
 * Clicked items call GetTargetObjectPosition and discard targets call SetTargetParentPosition;
 * both store a paw goal and a car goal, set _clampState and switch to SystemControl. SystemMove
 * then drives to the car goal and starts the grab or drop coroutine, and each coroutine ends by
 * clearing the target and giving control back to the player.
 */
using UnityEngine;
using System.Collections;

public class ClampCar : BaseCar
{
    /// <summary>
    /// Signed speed along local x used by CarDynamic. Its sign comes from the side tapped or, under
    /// system control, from which side of the car goal the car is on.
    /// </summary>
    private float driveSpeed;
    public GameObject wheelParticleTrigger;
    public ParticleSystem _wheelParticle;
    public GameObject arm_A;
    public GameObject arm_B;
    public GameObject arm_C;
    private HingeJoint2D armaHj;
    private HingeJoint2D armbHj;
    private HingeJoint2D armcHj;
    public Transform armcPoint;
    public Transform pawPoint;
    public GameObject pawUp;
    public GameObject pawDown;

    [HideInInspector]
    public ClampObject _targetClampObj = new ClampObject();
    [HideInInspector]
    public GameObject targetObj;
    private int ClampObjOrder;
    private Transform targetParent;
    /// <summary>
    /// Decides what SystemMove starts once the car reaches its goal: Gain grabs, Discard drops,
    /// None starts nothing.
    /// </summary>
    enum ClampState
    {
        None,Gain,Discard
    }
    /// <summary>
    /// The paw goal is the world position of the item or drop point. The car goal is that point
    /// shifted left by the item distance, and only its x is used.
    /// </summary>
    private Vector2 pawTgPos;
    private Vector2 carTgPos;
    private ClampState _clampState = ClampState.None;
    void Start()
    {
        EngineAudioPlay();
        BorderEvent();
        CarEvent();
        rigidbody2D.centerOfMass = cOMofCar.transform.localPosition;

        armaHj = arm_A.GetComponent<HingeJoint2D>();
        armbHj = arm_B.GetComponent<HingeJoint2D>();
        armcHj = arm_C.GetComponent<HingeJoint2D>();
    }

    void CarEvent()
    {
        // Wheel dust emits at 30 only while the trigger stays on terrain. Touching anything else,
        // or leaving terrain, sets it to zero.
        Collider2DEvent.Get(wheelParticleTrigger).Event_TriggerStay2D += delegate(GameObject go, Collider2D other)
        {
            if (other.tag == "Terrain")
            {
                _wheelParticle.emissionRate = 30;
            }else
            {
                _wheelParticle.emissionRate = 0;
            }
        };

        Collider2DEvent.Get(wheelParticleTrigger).Event_TriggerExit2D += delegate(GameObject go, Collider2D other)
        {
            if (other.tag == "Terrain")
            {
                _wheelParticle.emissionRate = 0;
            }
        };
    }

    void FixedUpdate()
    {
        RotationLimit();
        CarControlState();
    }

    void CarControlState()
    {
        switch (_ControlState)
        {
            case ControlState.PlayerControl:
                if (_CarState == CarState.Moving)
                {
                    audioEngine.volume = 1f;
                    CarDynamic();
                }else
                {
                    audioEngine.volume = 0.5f;
                }
                break;
            case ControlState.SystemControl:
                audioEngine.volume = 1f;
                // With isDestination set, the car rolls right at speed 5 instead of seeking the
                // car goal.
                if (isDestination)
                {
                    SystemCarDynamic(5);
                }else
                {
                    SystemMove();
                }
                break;
            case ControlState.LoseControl:
                audioEngine.volume = 0.5f;
                break;
        }
    }

    /// <summary>
    /// 外置的  脚本 调用 汽车失去控制，  外面 使用 这个。
    /// </summary>
    public void  CarLoseControl()
    {
        // Cancelling first keeps a pending delayed CarInertia from a finger release from running
        // again after this direct call.
        CancelInvoke("CarInertia");
        _ControlState = ControlState.LoseControl;
        CarInertia();
    }

    /// <summary>
    /// Leaving the Moving state means CarDynamic is no longer called under player control; the
    /// dinosaur idles and the brake sound plays.
    /// </summary>
    void CarInertia()
    {
        _CarState = CarState.Inertia;
        _CarDirection = CarDirection.None;
        DinosaurAnimation._instance.DinosaurIdle();
        BrakeAudioPlayOne();
    }
    void CarDynamic()//车子 行驶 用的，
    {
        transform.Translate(Vector2.right*driveSpeed*Time.fixedDeltaTime,Space.Self);
        for (int i = 0; i < wheels.Length; i++)
        {
            Transform ww = wheels[i].transform;
            // Each wheel turns by -driveSpeed divided by its x scale, in degrees per step, so a
            // wheel at scale 0.5 spins twice as far as one at scale 1.
            ww.localEulerAngles += new Vector3(0, 0, -driveSpeed * (1 / wheels[i].transform.localScale.x));
        }
    }

    public void SystemCarDynamic(int speed)//车子 向右 用的，，
    {
        transform.Translate(Vector2.right * speed * Time.fixedDeltaTime, Space.Self);
        for (int i = 0; i < wheels.Length; i++)
        {
            Transform ww = wheels[i].transform;
            ww.localEulerAngles += new Vector3(0, 0, -speed * (1 / wheels[i].transform.localScale.x));
        }
    }

    void OnFingerDown(FingerEvent fingerEvent)
    {
        
        // Presses on objects tagged UI or PressObj, or outside player control, are ignored, so
        // clicks on items do not also drive the car.
        if (UICamera.currentObject.CompareTag("UI") ||
            UICamera.currentObject.CompareTag("PressObj") ||
            _ControlState != ControlState.PlayerControl)
        {
            return;
        }
        Vector2 carPos = Camera.main.WorldToScreenPoint(gameObject.transform.position);
        // Cancelling the pending inertia lets a new press within 0.4 s of a release keep the car
        // moving.
        CancelInvoke("CarInertia");
        DinosaurAnimation._instance.DinosaurDriveIdle();
        // The side is decided in screen space: a press at or right of the car's screen x drives
        // forward, and one to its left drives back.
        if (fingerEvent.Position.x >= carPos.x)
        {
            if (_TravelLimit != TravelLimit.NoForward)
            {
                driveSpeed = drivePower;
                // On a change of direction the body gets a 1200 relative push against the new
                // travel direction and a particle burst. Repeated presses in the same direction
                // add neither.
                if (_CarDirection != CarDirection.Right)
                {
                    body.rigidbody2D.AddRelativeForce(Vector2.right * -1200);
                    psLeft.Play();
                }
                _CarDirection = CarDirection.Right;
                _CarState = CarState.Moving;
            }
        }else
        {
            if (_TravelLimit != TravelLimit.NoBackward)
            {
                driveSpeed = -drivePower;
                if (_CarDirection != CarDirection.Left)
                {
                    body.rigidbody2D.AddRelativeForce(Vector2.right * 1200);
                    psRight.Play();
                }
                _CarDirection = CarDirection.Left;
                _CarState = CarState.Moving;
            }
        }
    }
    void OnFingerUp(FingerEvent fingerEvent)
    {
        if (_ControlState != ControlState.PlayerControl)
        {
            return;
        }
        if (_CarState == CarState.Moving)
        {
            // Moving ends 0.4 s after release through CarInertia, unless a new press cancels it
            // first.
            Invoke("CarInertia", 0.4f);
        }
    }

    void RotationLimit()
    {
        // Euler z runs from 0 to 360, so angles above 180 are mapped to negative values; for
        // example 290 becomes -70.
        float rotationZ = gameObject.transform.rotation.eulerAngles.z;
        if (rotationZ > 180)
        {
            rotationZ -= 360;
        }
        // Beyond 80 degrees either way, a torque scaled by mass pushes the car back toward level.
        if (rotationZ > 80 || rotationZ < -80)
        {
            gameObject.rigidbody2D.AddTorque(-rotationZ * gameObject.rigidbody2D.mass);
        }
        if (rotationZ > 60 || rotationZ < -60)//解决 车子 +-60度 以上 修正用的
        {
            // Beyond 60 degrees the car is also rotated back directly; at -70 with a 0.02 s step
            // it turns 0.98 degrees per step.
            gameObject.transform.Rotate(0f, 0f, (-rotationZ * Time.fixedDeltaTime * .7f), Space.Self);
        }
    }

    void SystemMove()
    {
        // There is a dead band of 0.1 around the goal. For example, at x 3 with a goal of 5 the
        // speed is +drivePower; anywhere from 4.9 to 5.1 the car stops and the clamp sequence
        // begins.
        if (transform.position.x > carTgPos.x+0.1f)
        {
            driveSpeed = -drivePower;
        } else if (transform.position.x < carTgPos.x-0.1f)
        {
            driveSpeed = drivePower;
        }
        else
        {
            // Switching to LoseControl here stops CarControlState from calling SystemMove on the
            // next step, so the coroutine starts only once.
            CarLoseControl();
            if (_clampState == ClampState.Gain)//钳子 抓起  物品来
            {
                StartCoroutine(GainTargetObject());
            }else if (_clampState == ClampState.Discard)//把物品 放下
            {
                StartCoroutine(DiscardTargetObject());
            }
        }
        CarDynamic();
    }

    /// <summary>
    /// Gives all three arm hinges limits of -n to n. Callers use 45 while arm_C is tweened to a
    /// goal and 4 once the sequence settles.
    /// </summary>
    void ArmHingeLimitChange(int n)
    {
        JointAngleLimits2D j2d = armaHj.limits;
        j2d.min = -n;
        j2d.max = n;
        armaHj.limits = j2d;

        JointAngleLimits2D j2db = armaHj.limits;
        j2db.min = -n;
        j2db.max = n;
        armbHj.limits = j2db;

        JointAngleLimits2D j2dc = armaHj.limits;
        j2dc.min = -n;
        j2dc.max = n;
        armcHj.limits = j2dc;
    }
    /// <summary>
    /// A clicked item runs this as a coroutine. It first stops the car; if an item is already held,
    /// it opens the paw, sets that item's order to 50, unparents it and gives back its collider and
    /// physics before taking the new target.
    /// </summary>
    public IEnumerator GetTargetObjectPosition(GameObject tgObj,int dis = 6)
    {
        CarLoseControl();
        if (targetObj != null)
        {
            TweenRotation.Begin(pawUp, 0.2f, Quaternion.Euler(0, 0, 93));
            TweenRotation.Begin(pawDown, 0.2f, Quaternion.Euler(0, 0, 87));
            yield return new WaitForSeconds(0.2f);
            _targetClampObj.ChangeObjectOrde(50);
            targetObj.transform.SetParent(null);
            targetObj.collider2D.enabled = true;
            targetObj.rigidbody2D.isKinematic = false;
        }
        yield return new WaitForSeconds(0.1f);
        // The state must be Gain before SystemControl is set, because SystemMove reads it on
        // arrival.
        _clampState = ClampState.Gain;
        targetObj = tgObj;
        _targetClampObj = tgObj.GetComponent<ClampObject>();
        pawTgPos = tgObj.transform.position;
        // Example: an item at (10, 2) with distance 6 gives a car goal of (4, 2).
        carTgPos = pawTgPos - new Vector2(dis,0);
        _ControlState = ControlState.SystemControl;
        DinosaurAnimation._instance.DinosaurSystemIdle();
    }
    IEnumerator GainTargetObject()
    {
        // Grab sequence: widen the hinges and tween arm_C to the item over 0.7 s while the paw
        // opens, then close it after 0.5 s and raise the item's sorting order to 57.
        ArmHingeLimitChange(45);
        TweenPosition tp = TweenPosition.Begin(arm_C, 0.7f, pawTgPos,true);
        tp.method = UITweener.Method.EaseInOut;
        App.MgrAudio.Play("machine_up", false, 1f, 1f);
        TweenRotation.Begin(pawUp, 0.2f, Quaternion.Euler(0, 0, 100));//爪子 打开
        TweenRotation.Begin(pawDown, 0.2f, Quaternion.Euler(0, 0, 80));//爪子 打开
        yield return new WaitForSeconds(0.5f);
        TweenRotation.Begin(pawUp, 0.2f, Quaternion.Euler(0, 0, 77));//爪子 抓住
        TweenRotation.Begin(pawDown, 0.2f, Quaternion.Euler(0, 0, 103));//爪子 抓住
        _targetClampObj.ChangeObjectOrde(57);
        DinosaurAnimation._instance.DinosaurHappy();//小恐龙 开心
        yield return new WaitForSeconds(0.2f);
        App.MgrAudio.Play("machine_start", false, 1f, 1f);
        // Disabling the collider and parenting the item to pawPoint makes it follow the arm back
        // to armcPoint without colliding.
        targetObj.collider2D.enabled = false;
        targetObj.transform.SetParent(pawPoint);
        TweenPosition.Begin(arm_C, 0.6f, armcPoint.position,true);//抓到 物品 、、
        TweenRotation.Begin(arm_C, 0.5f, Quaternion.Euler(0, 0, 90));//抓到 物品 、、
        // Hammers are thrown, snow heads are tossed over the arm and balloons are burst. Any other
        // label stays held while the player drives again.
        if (_targetClampObj._clampObjectLable == ClampObjectLable.Hammer)//Hammer 、、
        {
            StartCoroutine(ClampHammerMove());
        }else if (_targetClampObj._clampObjectLable == ClampObjectLable.SnowHead)//雪头、、 物品 
        {
            yield return new WaitForSeconds(0.6f);
            StartCoroutine(DiscardSnowHead());
        }else if (_targetClampObj._clampObjectLable == ClampObjectLable.Balloon)// 气球
        {
            yield return new WaitForSeconds(0.6f);
            ArmHingeLimitChange(4);
            StartCoroutine(ClampBrokenBalloon());
        }else//Boil 时 用、、
        {
            yield return new WaitForSeconds(0.6f);
            ArmHingeLimitChange(4);
            _ControlState = ControlState.PlayerControl;
            DinosaurAnimation._instance.DinosaurIdle();//恐龙 闲下来
        }
    }

    /// <summary>
    /// Sends the car to drop the held item under tgPar, using the same goal arithmetic as a grab
    /// and keeping tgOrder for the drop.
    /// </summary>
    public void SetTargetParentPosition(Transform tgPar,int tgOrder,int dis = 6)//更换 (物品  丢在)的 位置， 丢进去、、
    {
        CancelInvoke("CarInertia");
        _clampState = ClampState.Discard;
        
        targetParent = tgPar;
        pawTgPos = tgPar.transform.position;
        carTgPos = pawTgPos - new Vector2(dis, 0);
        ClampObjOrder = tgOrder;
        _ControlState = ControlState.SystemControl;
        DinosaurAnimation._instance.DinosaurSystemIdle();//恐龙 不动了
    }
    /// <summary>
    /// Drop sequence: reach to the drop point and open the paw, give the item its stored order and
    /// make it a pocket object, reparent it under the drop parent with physics back on, then
    /// retract and clear the target.
    /// </summary>
    IEnumerator DiscardTargetObject()
    {
        ArmHingeLimitChange(45);
        TweenPosition tp = TweenPosition.Begin(arm_C, 0.7f, pawTgPos, true);
        tp.method = UITweener.Method.EaseInOut;
        App.MgrAudio.Play("machine_up", false, 1f, 1f);//车子 上升 音效、、
        yield return new WaitForSeconds(0.5f);
        TweenRotation.Begin(pawUp, 0.2f, Quaternion.Euler(0, 0, 100));//爪子 打开
        TweenRotation.Begin(pawDown, 0.2f, Quaternion.Euler(0, 0, 80));//爪子 打开
        yield return new WaitForSeconds(0.2f);
        App.MgrAudio.Play("machine_start", false, 1f, 1f);
        _targetClampObj.ChangeObjectOrde(ClampObjOrder);
        _targetClampObj.BecomeToPocketObject();
        targetObj.transform.SetParent(targetParent);
        targetObj.collider2D.enabled = true;
        targetObj.rigidbody2D.isKinematic = false;
        TweenPosition.Begin(arm_C, 0.6f, armcPoint.position, true);
        TweenRotation.Begin(arm_C, 0.5f, Quaternion.Euler(0, 0, 90));
        yield return new WaitForSeconds(0.4f);
        TweenRotation.Begin(pawUp, 0.2f, Quaternion.Euler(0, 0, 90));//爪子 抓住
        TweenRotation.Begin(pawDown, 0.2f, Quaternion.Euler(0, 0, 90));//爪子 抓住
        yield return new WaitForSeconds(0.2f);
        _clampState = ClampState.None;
        targetObj = null;
        _targetClampObj = null;
        ArmHingeLimitChange(4);
        _ControlState = ControlState.PlayerControl;
        DinosaurAnimation._instance.DinosaurIdle();//恐龙  恢复 动画
    }
    /// <summary>
    /// Bursts the held balloon, flicks the paw open to 70 and 110 and back to 90, and clears the
    /// target without unparenting the balloon.
    /// </summary>
    IEnumerator ClampBrokenBalloon()
    {
        targetObj.GetComponent<ClampBalloon>().BalloonBroken();
        TweenRotation.Begin(pawUp, 0.1f, Quaternion.Euler(0, 0, 70));//、、、放开
        TweenRotation.Begin(pawDown, 0.1f, Quaternion.Euler(0, 0, 110));//、、、放开
        yield return new WaitForSeconds(0.3f);
        TweenRotation.Begin(pawUp, 0.2f, Quaternion.Euler(0, 0, 90));//爪子 抓住
        TweenRotation.Begin(pawDown, 0.2f, Quaternion.Euler(0, 0, 90));//爪子 抓住
        yield return new WaitForSeconds(0.2f);
        _clampState = ClampState.None;
        targetObj = null;
        _targetClampObj = null;
        _ControlState = ControlState.PlayerControl;
        DinosaurAnimation._instance.DinosaurIdle();//恐龙  恢复 动画
    }
    /// <summary>
    /// Releases the hammer 0.3 s into this coroutine with a rightward force of 600 at order 50. Its
    /// label is set to None, so clicking it again does nothing.
    /// </summary>
    IEnumerator ClampHammerMove()
    {
        yield return new WaitForSeconds(0.1f);
        TweenRotation.Begin(pawUp, 0.2f, Quaternion.Euler(0, 0, 90));//爪子 松开
        TweenRotation.Begin(pawDown, 0.2f, Quaternion.Euler(0, 0, 90));//爪子 松开
        targetObj.rigidbody2D.isKinematic = false;
        yield return new WaitForSeconds(0.2f);
        targetObj.collider2D.enabled = true;
        targetObj.rigidbody2D.AddForce(Vector2.right*600);
        targetObj.transform.SetParent(null);
        targetObj.GetComponent<SpriteRenderer>().sortingOrder = 50;
        _targetClampObj._clampObjectLable = ClampObjectLable.None;
        yield return new WaitForSeconds(0.3f);
        ArmHingeLimitChange(4);
        _clampState = ClampState.None;
        targetObj = null;
        _targetClampObj = null;
        _ControlState = ControlState.PlayerControl;
        DinosaurAnimation._instance.DinosaurIdle();//恐龙  恢复 动画
    }
    /// <summary>
    /// Swings arm_C below and then above armcPoint and opens the paw past the top. The snow head is
    /// let go there, becomes a pocket object and starts its own SnowHeadMove coroutine.
    /// </summary>
    IEnumerator DiscardSnowHead()
    {
        TweenPosition tp1 = TweenPosition.Begin(arm_C, 0.6f, armcPoint.position - new Vector3(1, 2, 0), true);
        tp1.method = UITweener.Method.EaseInOut;
        yield return new WaitForSeconds(0.6f);
        TweenPosition tp = TweenPosition.Begin(arm_C, 0.6f, armcPoint.position + new Vector3(.5f, 2, 0), true);//越过最高点  松开、、，、
        tp.method = UITweener.Method.EaseInOut;
        yield return new WaitForSeconds(0.2f);
        TweenRotation.Begin(pawUp, 0.2f, Quaternion.Euler(0, 0, 100));//爪子 打开
        TweenRotation.Begin(pawDown, 0.2f, Quaternion.Euler(0, 0, 80));//爪子 打开
        yield return new WaitForSeconds(0.2f);
        _targetClampObj.BecomeToPocketObject();
        StartCoroutine(targetObj.GetComponent<ClampSnowHead>().SnowHeadMove());//雪球 移动 开始
        yield return new WaitForSeconds(0.2f);
        TweenPosition.Begin(arm_C, 0.6f, armcPoint.position, true);
        TweenRotation.Begin(arm_C, 0.5f, Quaternion.Euler(0, 0, 90));
        yield return new WaitForSeconds(0.4f);
        TweenRotation.Begin(pawUp, 0.2f, Quaternion.Euler(0, 0, 90));//爪子 抓住
        TweenRotation.Begin(pawDown, 0.2f, Quaternion.Euler(0, 0, 90));//爪子 抓住
        yield return new WaitForSeconds(0.2f);
        _clampState = ClampState.None;
        targetObj = null;
        _targetClampObj = null;
        ArmHingeLimitChange(4);
        _ControlState = ControlState.PlayerControl;
        DinosaurAnimation._instance.DinosaurIdle();//恐龙  恢复 动画
    }
}
