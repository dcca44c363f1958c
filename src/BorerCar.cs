/*
 * Drives a digger car that either runs along the surface or tunnels underground. Finger events set
 * the heading and the moving state, and FixedUpdate moves the car on each physics step according
 * to the control state and the drive mode. Trigger callbacks registered in CarEvent switch between
 * surface and underground. They start coroutines that take system control, play animations,
 * particles and audio, then return control to the player and restore any still-held finger input.
 * The coroutines and FixedUpdate share several fields: carScaleX (the facing sign), clonDelay,
 * sysVratio, crownPs, isFingerDown and _WorkState.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// 打洞车
/// </summary>
public class BorerCar : BaseCar
{
    /// <summary>
    /// 打洞车驾驶模式
    /// </summary>
    public enum DriveMode
    {
        /// <summary>
        /// Normal runs under gravity with rotation limiting. Underground has gravity off and steers
        /// toward the finger; ChangeStateUnderground and ChangerStateNormal switch between the two.
        /// </summary>
        Normal,//普通状态
        Underground//地下行驶状态
    }
    /// <summary>
    /// 打洞车地下翻转状态
    /// </summary>
    private enum UnderDirection
    {
        /// <summary>
        /// None is the surface value. Setting Left or Right through _UnderDirection starts the flip
        /// transition.
        /// </summary>
        None,
        Left,//地下左旋转
        Right//地下右旋转
    }
    /// <summary>
    /// 打洞车系统控制工作状态
    /// </summary>
    public enum WorkState
    {
        /// <summary>
        /// The trigger handlers only start a new automatic sequence while this is None. Each
        /// sequence sets its own value and puts None back when control returns to the player.
        /// </summary>
        None,//打洞车系统控制无状态 默认无状态
        DrillDown,//钻地下
        DrillUp,//从地下出来
        SysDrillOut,//系统控制让打洞车出洞穴
        SysDrillIn,//系统控制让打洞车入洞穴
        DrillGroundOut//在地面钻出洞穴
    }
    /// <summary>
    /// 上部气泡
    /// </summary>
    public Transform carBody;
    /// <summary>
    /// 底部气泡
    /// </summary>
    public Transform skeletonBody;
    public SkeletonAnimation _SA;
    /// <summary>
    /// Entering or leaving objects named TerrainTrigger and CaveMaskTrigger through this trigger
    /// switches the car between the surface and underground modes.
    /// </summary>
    public GameObject carStateTrigger;
    public Animator crownAnim;
    /// <summary>
    /// 控制粒子
    /// </summary>
    public GameObject psTrigger;
    /// <summary>
    /// 当前Ps 存储ps 默认状态为mud状态
    /// </summary>
    private ParticleSystem crownPs;
    /// <summary>
    /// 泥土样子
    /// </summary>
    public ParticleSystem mudPs;
    /// <summary>
    /// 火花
    /// </summary>
    public ParticleSystem sparkPs;
    /// <summary>
    /// 实例生成穿越隧道
    /// </summary>
    public Transform caveSpawn;
    /// <summary>
    /// 生成的穿越隧道
    /// </summary>
    public GameObject clonCaveGround;
    /// <summary>
    /// Prefab for the hole drawn at a tunnel mouth. It is spawned small and then tweened larger.
    /// </summary>
    public GameObject clonCaveMouth;
    /// <summary>
    /// 地下隧道背景
    /// </summary>
    public GameObject caveBackground;

    /// <summary>
    /// Set to +1 when facing right and -1 when facing left, copied from transform.localScale.x at
    /// each transition. Speeds, offsets and rotations are multiplied by it so the same math works
    /// in both directions.
    /// </summary>
    private float carScaleX;
    /// <summary>
    /// Signed speed in units per second for CarDynamic. The same value, as degrees per physics
    /// step, also spins the wheels.
    /// </summary>
    private float driveSpeed;
    private float bodyAngle;
    /// <summary>
    /// False while UnderRotProcess is running, so the _UnderDirection setter drops direction
    /// changes made during a flip.
    /// </summary>
    private bool canRot;

    private WorkState m_WorkState;
    /// <summary>
    /// Camera follower whose deviation is set to z -12 after entering the ground and back to -10 on
    /// leaving it.
    /// </summary>
    private FollowTarget _followTarget;
    /// <summary>
    /// 打洞车驾驶模式
    /// </summary>
    private DriveMode m_DriveMode;
    /// <summary>
    /// 地下行驶的方向,只能旋转90度到270度，要不然龙的头就不会超过上边
    /// </summary>
    private UnderDirection m_UnderDirection;

    private Vector3 mypoint;//屏幕计算出来的世界坐标点
    private Vector3 fingerWorldPos;//触摸点的世界坐标点
    private Vector2 direction;//向量
    private float _Angle;//角度
    /// <summary>
    /// 钻地下轮廓图 和 系统自动钻时时间变量
    /// </summary>
    private float clonDelay;
    /// <summary>
    /// 是否按下手指
    /// </summary>
    private bool isFingerDown = false;
    /// <summary>
    /// 系统移动时小车的工作位置变量
    /// </summary>
    private float workPosX;
    /// <summary>
    /// 系统移动进洞穴状态
    /// </summary>
    private bool isToTargetSystemMove = false;
    /// <summary>
    /// 钻地下和从钻地下出来判定变量
    /// </summary>
    public GameObject wheelTrigger;
    /// <summary>
    /// Kept up to date by wheelTrigger. Surface steering in OnFingerDown is ignored while it is
    /// false, and ChangeStateUnderground clears it.
    /// </summary>
    [System.NonSerialized] public bool onTerrainGround;
    /// <summary>
    /// 车是否在洞穴里控制变量
    /// </summary>
    private bool isCaveMask;
    /// <summary>
    /// When this trigger leaves OutTerrainTrigger during DrillGroundOut, a cave mouth is spawned at
    /// the exit point.
    /// </summary>
    public GameObject outPointTrigger;
    /// <summary>
    /// Length in seconds of the turning tween in DrillOutGround, used as its first wait.
    /// </summary>
    private float rotTime;
    /// <summary>
    /// Speed multiplier for system-driven underground movement. It is 0.85 normally and raised to
    /// 1.6 only during DrillOutGround. It also divides the tunnel spawn interval, so faster
    /// movement spawns segments more often.
    /// </summary>
    private float sysVratio = 0.85f;

    public DriveMode _DriveMode
    {
        get { return m_DriveMode; }
        set
        {
            if (value == m_DriveMode) return;

            m_DriveMode = value;
        }
    }
 
    /// <summary>
    /// A value equal to the current one, or any value while canRot is false, is ignored. Left flips
    /// the body with scale -1 and Right restores +1. ChangeStateUnderground writes m_UnderDirection
    /// directly so that no flip animation plays.
    /// </summary>
    private UnderDirection _UnderDirection
    {
        get { return m_UnderDirection; }
        set
        {
            if (value == m_UnderDirection) return;
            if (!canRot) return;
           
            m_UnderDirection = value;
            switch (_UnderDirection)
            {
                case UnderDirection.Left:
                    StartCoroutine(UnderRotProcess(-1));
                    break;
                case UnderDirection.Right:
                    StartCoroutine(UnderRotProcess(1));
                    break;
            }
        }
   }
    /// <summary>
    /// crownPs must be set to mudPs before ChangerStateNormal, because that method stops and
    /// rotates crownPs. The centre of mass is taken from cOMofCar so the body tips around that
    /// point.
    /// </summary>
    void Start ()
    {
        EngineAudioPlay();
        BorderEvent();
        _followTarget = Camera.main.GetComponent<FollowTarget>();
        rigidbody2D.centerOfMass = cOMofCar.transform.localPosition;
        crownPs = mudPs;
        ChangerStateNormal();
        CarEvent();
    }

    /// <summary>
    /// Rotation limiting applies only on the surface, since underground the heading is steered
    /// freely. Movement runs after it on every step.
    /// </summary>
    void FixedUpdate ()
    {
        switch (_DriveMode)
        {
            case DriveMode.Normal:
                RotationLimit();
                break;
            default:
                break;
        }
       
        CarControlState();
    }

    /// <summary>
    /// 基础车控制状态
    /// </summary>
    private void CarControlState()
    {
        // Under player control the car moves only while the state is Moving. Under system control
        // on the surface it either drives to a work position or keeps the current driveSpeed.
        // Underground it drives at a fixed scaled speed and lays tunnel segments.
        switch (_ControlState)
        {
            case ControlState.PlayerControl:
                if (_CarState == CarState.Moving)
                {
                    audioEngine.volume = 1f;
                    switch (_DriveMode)
                    {
                        case DriveMode.Normal:
                            CarDynamic();
                            break;
                        case DriveMode.Underground:
                            UndergroundControl();
                            break;
                    }
                }
                else
                {
                    audioEngine.volume = 0.5f;
                }

                break;
            // In the Normal branch, isToTargetSystemMove is true only after CarToDrillPosWork.
            // Otherwise NormalSystemMove has set driveSpeed and CarDynamic simply keeps it.
            case ControlState.SystemControl:
                switch (_DriveMode)
                {
                    case DriveMode.Normal:
                        if (isToTargetSystemMove)
                        {
                            audioEngine.volume = 1f;
                            SystemMoveToTagetPos();
                        }
                        else
                        {
                            audioEngine.volume = 1f;
                            CarDynamic();
                        }
                        break;
                   default:
                        // Any non-Normal mode falls here, which covers the timed underground runs
                        // in DrillInSystemMove, DrillOutSystemMove and DrillOutGround.
                        CarSystemDynamic(drivePower * carScaleX * sysVratio);
                        // Example: with sysVratio 0.85 a segment spawns every 0.34/0.85 = 0.4 s,
                        // and with 1.6 every 0.2125 s. Speed times interval is 0.34 × drivePower
                        // in both cases, so the segments stay evenly spaced.
                        if (clonDelay > 0.34f/sysVratio)
                        {
                            Instantiate(clonCaveGround, caveSpawn.position,caveSpawn.rotation);
                            clonDelay = 0;
                        }
                        else
                        {
                            clonDelay += Time.fixedDeltaTime;
                        }
                        break;
                }
                break;
            case ControlState.LoseControl:
                audioEngine.volume = 0.5f;
                break;
        }
    }
    /// <summary>
    /// The pending CarInertia from OnFingerUp is cancelled first, so inertia does not run a second
    /// time 0.3 s later.
    /// </summary>
    public void CarLoseControl()
    {
        CancelInvoke("CarInertia");
        _ControlState = ControlState.LoseControl;
        CarInertia();
    }
    /// <summary>
    /// 钻车惯性状态控制
    /// </summary>
    private void CarInertia()
    {
        _CarState = CarState.Inertia;
        _CarDirection = CarDirection.None;
        // Stopping always returns the driver animation to idle, but the brake sound plays only on
        // the surface.
        DinosaurAnimation._instance.DinosaurIdle();
        switch (_DriveMode)
        {
            case DriveMode.Normal:
                BrakeAudioPlayOne();
                break;
        }
    }

    void CarDynamic()
    {
        // Movement is along the car's own right axis, so underground it follows the heading that
        // UndergroundControl turned toward.
        transform.Translate(Vector2.right * driveSpeed*Time.fixedDeltaTime, Space.Self);
        foreach (var wheel in wheels)
        {
            // Multiplying by localScale.x keeps the wheel spin the same on screen for both
            // facings. Example: drivePower 5 facing left gives driveSpeed -5, and -(-5)(-1) = -5
            // degrees per step, the same as facing right.
            wheel.transform.localEulerAngles += new Vector3(0, 0, -driveSpeed * transform.localScale.x);
        }
    }
    private void CarSystemDynamic(float speed)
    {
        transform.Translate(Vector2.right * speed * Time.fixedDeltaTime, Space.Self);
        foreach (var wheel in wheels)
        {
            wheel.transform.localEulerAngles += new Vector3(0, 0, -speed * transform.localScale.x);
        }
    }

    /// <summary>
    /// 钻车地下控制处理
    /// </summary>
    private void UndergroundControl()
    {
        crownAnim.SetBool("isWork", true);
        // The screen point is given a z equal to the negative of the camera's z, which is the
        // distance to the z = 0 plane for a camera behind it, so ScreenToWorldPoint lands on the
        // plane the car moves in.
        mypoint = new Vector3(FingerGestures.GetFinger(0).Position.x, FingerGestures.GetFinger(0).Position.y, -Camera.main.transform.position.z);
        //通过相机将这个实际的射线位置转换为世界位置距离
        fingerWorldPos = Camera.main.ScreenToWorldPoint(mypoint);
        // Multiplying by carScaleX mirrors the vector for a left-facing car, whose forward axis is
        // flipped. Example: car facing left at the origin with the finger at (-3, 0) gives (3, 0)
        // and angle 0, and the negative driveSpeed then moves the car left toward the finger.
        direction = (fingerWorldPos - transform.position)*carScaleX;//获得触摸点
        direction.Normalize();//归一化
        _Angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;//获得角度
        // The Slerp factor is 0.6 × fixedDeltaTime, about 0.012 at 0.02 s steps, so the car turns
        // slowly and follows the finger with lag rather than snapping.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, _Angle), 0.6f * Time.fixedDeltaTime);
        driveSpeed = drivePower*carScaleX*0.7f;
        CarDynamic();

        // One tunnel segment spawns about every 0.3 s of player-driven digging.
        if (clonDelay > 0.3f)
        {
            Instantiate(clonCaveGround, caveSpawn.position, caveSpawn.rotation);
            clonDelay = 0;
        }
        else
        {
            clonDelay += Time.fixedDeltaTime;
        }

        // Headings from 95 to 265 count as Left (upside down) and 275 to 85 as Right. The
        // 10-degree gaps around straight up and straight down stop the flip from toggling near
        // vertical.
        bodyAngle = transform.localEulerAngles.z;//得到在地下用手指控制小车行驶的旋转角度
        if (bodyAngle >= 95f && bodyAngle <= 265f)
        {
            _UnderDirection = UnderDirection.Left;
        }
        if (bodyAngle >= 275f || bodyAngle <= 85f)
        {
            _UnderDirection = UnderDirection.Right;
        }
    }
    /// <summary>
    /// 钻地下旋转过渡
    /// </summary>
    /// <returns>The rot process.</returns>
    /// <param name="d">D.</param>
    private IEnumerator UnderRotProcess(int d)
    {
        // The car sprite is hidden and the skeleton shows "animation2" for 0.467 s. The sprite and
        // skeleton are then scaled by d in y, so a left-heading car is drawn flipped and stays
        // upright on screen.
        canRot = false;
        carBody.gameObject.SetActive(false);
        skeletonBody.gameObject.SetActive(true);
        _SA.state.SetAnimation(0, "animation2", false);
        yield return new WaitForSeconds(0.467f);
        carBody.localScale = new Vector3(1, d, 0);
        skeletonBody.localScale = new Vector3(1, d, 0);
        carBody.gameObject.SetActive(true);
        skeletonBody.gameObject.SetActive(false);
        canRot = true;
    }
    /// <summary>
    /// 手势按下事件
    /// </summary>
    void OnFingerDown(FingerEvent fingerEvent)
    {
        // This is set before the early return, so later coroutines see a held finger even when
        // this touch was rejected.
        isFingerDown = true;
        // Touches on objects tagged UI or PressObj, or made while the system or physics has
        // control, do not steer.
        if (UICamera.currentObject.CompareTag("UI") || UICamera.currentObject.CompareTag("PressObj") || _ControlState != ControlState.PlayerControl)
        {
            return;
        }
        CancelInvoke("CarInertia");
        DinosaurAnimation._instance.DinosaurDriveIdle();
        switch (_DriveMode)
        {
            case DriveMode.Normal:
                if (!onTerrainGround)
                {
                    return;
                }
                // The car's screen position splits the screen: a touch to its right drives right
                // and a touch to its left drives left, unless _TravelLimit blocks that way.
                Vector2 touchScreenCarPos = Camera.main.WorldToScreenPoint(gameObject.transform.position);
                if (fingerEvent.Position.x >= touchScreenCarPos.x)
                {
                    if (_TravelLimit != TravelLimit.NoForward)
                    {
                        transform.localScale = new Vector2(1, 1);
                        carScaleX = 1f;
                        // The dust effect plays only when the direction actually changes, not on
                        // every press.
                        if (_CarDirection != CarDirection.Right) psLeft.Play();
                        _CarDirection = CarDirection.Right;
                        _CarState = CarState.Moving;
                    }
                }
                else
                {
                    if (_TravelLimit != TravelLimit.NoBackward)
                    {
                        transform.localScale = new Vector2(-1, 1);
                        carScaleX = -1f;
                        if (_CarDirection != CarDirection.Left) psLeft.Play();
                        _CarDirection = CarDirection.Left;
                        _CarState = CarState.Moving;
                    }
                }
                // Signed by carScaleX, so a left-facing car gets a negative speed. If both
                // directions are blocked, the previous carScaleX is kept.
                driveSpeed = drivePower * carScaleX;
                break;
            case DriveMode.Underground:
                // Underground, a press only starts digging. The heading comes from
                // UndergroundControl following the finger.
                _CarState = CarState.Moving;
                crownAnim.SetBool("isWork", true);
                crownPs.Play();
                App.MgrAudio.Play("digger_begin", false, 1f, 1f);
                App.MgrAudio.Play("digger_loop", true, 1f, 1f);
                App.MgrAudio.Stop("digger_over");
                // The rock loop sound plays only while the spark effect is active, that is, while
                // touching StoneTerrain.
                if (crownPs == sparkPs) App.MgrAudio.Play("digger_loop_rock", true, 1f, 1f);
                break;
        }
    }
    /// <summary>
    /// 手势弹起事件
    /// </summary>
    /// <param name="fingerEvent">Finger event.</param>
    void OnFingerUp(FingerEvent fingerEvent)
    {
        isFingerDown = false;
        if (_ControlState != ControlState.PlayerControl)
        {
            return;
        }
        if (_CarState != CarState.Moving)
        {
            return;
        }
        switch (_DriveMode)
        {
            case DriveMode.Normal:
                // The car coasts for 0.3 s before inertia. A new press within that time cancels
                // the invoke and keeps it moving.
                Invoke("CarInertia", 0.3f);
                break;
            case DriveMode.Underground://如果是地下的时候
               
                audioEngine.volume = 0.5f;
                // Underground the car stops at once. Effects and sounds end here, matching their
                // start in OnFingerDown.
                _CarState = CarState.Inertia;
                crownAnim.SetBool("isWork",false);
                crownPs.Stop();
                App.MgrAudio.Stop("digger_begin");
                App.MgrAudio.Stop("digger_loop");
                App.MgrAudio.Play("digger_over", false, 1f, 1f);
                if (crownPs == sparkPs) App.MgrAudio.Stop("digger_loop_rock");
                DinosaurAnimation._instance.DinosaurIdle();
                break;
        }
    }

    /// <summary>
    /// 限制小车的旋转
    /// </summary>
    void RotationLimit()
    {
        //限制旋转  
        float angle = gameObject.transform.rotation.eulerAngles.z;//得到此时的角度  
        // Converts 0..360 to -180..180, so 350 becomes -10 and leaning either way gives a signed
        // angle.
        if (angle > 180) angle -= 360;
        // Beyond ±80 degrees, torque scaled by mass pushes the body back toward level.
        if (angle > 80 || angle < -80)//角度控制于80度以内  
        {
            gameObject.rigidbody2D.AddTorque(-angle * gameObject.rigidbody2D.mass);//往相反的方向施加旋转力  
        }
        if (angle > 15 || angle < -15)//15度  
        {
            // Beyond ±15 degrees the car is also turned back at 0.7 × angle per second. Example:
            // at 30 degrees with 0.02 s steps it turns back 0.42 degrees per step.
            gameObject.transform.Rotate(0, 0, -angle * Time.fixedDeltaTime*0.7f, Space.Self);
        }
    }
    /// <summary>
    /// 打洞车工作状态
    /// </summary>
    public WorkState _WorkState
    {
        get { return m_WorkState; }
        set
        {
            if (value == m_WorkState) return;

            m_WorkState = value;
        }
    }
    /// <summary>
    /// 车的状态处理变量
    /// </summary>
    private void ChangerStateNormal()
    {
        // Returns to the surface mode. A car flipped for a left heading is mirrored horizontally
        // and turned 180 degrees, so it keeps the same direction on screen but is no longer upside
        // down. Example: facing right at 150 degrees becomes scale -1 at -30, which is 330.
        bumpTrigger.collider2D.enabled = true;
        if (_UnderDirection == UnderDirection.Left)
        {
            if (carScaleX > 0)
            {
                transform.localScale = new Vector3(-1, 1, 1);
                transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z - 180);
                carBody.localScale = new Vector3(1, 1, 1);
                skeletonBody.localScale = new Vector3(1, 1, 1);
            }
            else if (carScaleX < 0)
            {
                transform.localScale = new Vector3(1, 1, 1);
                transform.localRotation = Quaternion.Euler(0, 0, transform.localEulerAngles.z + 180);
                carBody.localScale = new Vector3(1, 1, 1);
                skeletonBody.localScale = new Vector3(1, 1, 1);
            }
        }
        rigidbody2D.gravityScale = 1.5f;
        caveBackground.SetActive(false);
        crownAnim.SetBool("isWork", false);
        crownPs.Stop();
        // The particle emitter is turned -90 degrees about y times the facing, so the debris
        // sprays behind the car in either direction.
        crownPs.transform.localRotation = Quaternion.Euler(0, -90 * transform.localScale.x, 0);
        _DriveMode = DriveMode.Normal;
        _UnderDirection = UnderDirection.None;
        _CarState = CarState.Inertia;
        _CarDirection = CarDirection.None;
        DinosaurAnimation._instance.DinosaurIdle();
        // Refreshed last, because the mirroring above may have changed the facing.
        carScaleX = transform.localScale.x;
    }
    private void ChangeStateUnderground()
    {
        // Gravity is off, the bump trigger is disabled, and the body part is made kinematic and
        // reset to no rotation, so the car is moved only by code underground.
        bumpTrigger.collider2D.enabled = false;
        rigidbody2D.gravityScale = 0;
        rigidbody2D.isKinematic = true;
        rigidbody2D.isKinematic = false;
        body.rigidbody2D.isKinematic = true;
        body.transform.localRotation = Quaternion.Euler(0, 0, 0);
        caveBackground.SetActive(true);
        crownPs.transform.localRotation = Quaternion.Euler(0, -90*transform.localScale.x, 0);
        _DriveMode = DriveMode.Underground;
        // Starts unflipped. Assigning the field directly skips the property, so no flip animation
        // runs.
        m_UnderDirection = UnderDirection.Right;
        canRot = true;
        carScaleX = transform.localScale.x;
        // Cleared so that a stale surface contact cannot allow surface steering after returning to
        // Normal.
        onTerrainGround = false;
    }
    /// <summary>
    /// 小车到钻洞门前工作
    /// </summary>
    /// <param name="posx">Posx.</param>
    /// <param name="ws">Ws.</param>
    public void CarToDrillPosWork(float posx, WorkState ws)
    {
        // Picks a point 6 units from posx on the side the car is on and faces it toward posx.
        // Example: posx 20 and the car at 10 give workPosX 14 facing right. Within ±6 the current
        // facing decides the side.
        _WorkState = ws;
        float carPosx = transform.position.x;
        if (carPosx < posx-6)
        {
            workPosX = posx-6;
            transform.localScale = new Vector3(1, 1, 1);
        }
        else if (carPosx > posx+6)
        {
            workPosX = posx+6;
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            if (transform.localScale.x > 0 ) workPosX = posx-6;
            else workPosX = posx+6;
        }
       isToTargetSystemMove = true;
        _ControlState = ControlState.SystemControl;
        DinosaurAnimation._instance.DinosaurSystemIdle();
    }
    /// <summary>
    /// 移动到可进入洞穴控制
    /// </summary>
    private void SystemMoveToTagetPos()
    {
        // Drives at a fixed 6 units per second toward workPosX and stops within ±0.1. It then
        // starts the drill sequence for DrillDown or DrillUp; any other work state just stops the
        // approach.
        if (!isToTargetSystemMove) return;
        if (transform.position.x >= workPosX+0.1f)
        {
            CarSystemDynamic(-6);
        }
        else if (transform.position.x <= workPosX-0.1f)
        {
            CarSystemDynamic(6);
        }
        else
        {
            isToTargetSystemMove = false;
            if (_WorkState == WorkState.DrillDown)
            {
                StartCoroutine(DrillDownGround());
            }
            else if (_WorkState == WorkState.DrillUp)
            {
                StartCoroutine(DrillUpGround());
            }
        }
    }
    /// <summary>
    /// 打洞车下钻地面
    /// </summary>
    /// <returns>The drill down ground.</returns>
    private IEnumerator DrillDownGround()
    {
        while (transform.localRotation.z > 1 || transform.localRotation.z < -1)
        {
            yield return new WaitForSeconds(0.2f);
        }
        // DrillBegin switches to the underground mode before the tween. The car then moves 4.1
        // units forward and 2.61 up over 1.166 s, in step with "animation4". After that it is
        // turned -76.9 degrees times the facing to point into the ground.
        DrillBegin();
        _SA.state.SetAnimation(0, "animation4",false);
        App.MgrAudio.Play("machine_up",false,1f,1f);
        // Started here so the mouth appears 1.166 s later, as the tween finishes, at a position
        // based on the car's position before the tween.
        StartCoroutine(CloneMouthCave());
        yield return new WaitForSeconds(0);
        TweenPosition.Begin(gameObject, 1.166f, transform.position + new Vector3(carScaleX * 4.1f, 2.61f, 0));
        yield return new WaitForSeconds(1.166f);
        App.MgrAudio.Play("machine_start", false, 1f, 1f);
        transform.eulerAngles += new Vector3(0,0,-76.9f*carScaleX);
        DrillFinish();
    }
    private IEnumerator DrillUpGround()
    {
        while (transform.localRotation.z > 1 || transform.localRotation.z < -1)
        {
            yield return new WaitForSeconds(0.2f);
        }
        DrillBegin();
        // Same pattern as DrillDownGround but shorter: 2.5 forward and 1.875 up over 0.5 s with
        // "animation8", then a turn of 44.7 degrees times the facing.
        _SA.state.SetAnimation(0, "animation8", false);
        App.MgrAudio.Play("machine_up", false, 1f, 1f);
        yield return new WaitForSeconds(0);
        TweenPosition.Begin(gameObject, 0.5f, transform.position + new Vector3(carScaleX * 2.5f, 1.875f, 0));
        yield return new WaitForSeconds(0.5f);
        App.MgrAudio.Play("machine_start", false, 1f, 1f);
        transform.eulerAngles += new Vector3(0, 0, 44.7f * carScaleX);
        DrillFinish();
    }

    private IEnumerator CloneMouthCave()
    {
        // The position is captured before the wait, because the car is moving during it.
        Vector3 carpos = transform.position;
        yield return new WaitForSeconds(1.166f);
        GameObject cm = (GameObject)Instantiate(clonCaveMouth, carpos + new Vector3(4.8f * carScaleX, -2.6f, 0), Quaternion.Euler(0, 0, 0));
        cm.transform.SetParent(null);
        // x is negated and multiplied by the facing, so the mouth is mirrored to match the
        // direction of travel. It grows from 0.45 to about 1.18 × 1.1 over 0.55 s.
        cm.transform.localScale = new Vector3(-0.45f*carScaleX, 0.45f, 1);
        TweenScale.Begin(cm, 0.55f, new Vector3(-1.18f*carScaleX, 1.1f, 1));
    }
    private void DrillBegin()
    {
        // Control is lost, so no finger input or FixedUpdate movement interferes while the tween
        // runs with physics frozen.
        _ControlState = ControlState.LoseControl;
        DinosaurAnimation._instance.DinosaurSystemIdle();
        ChangeStateUnderground();
        rigidbody2D.isKinematic = true;
        carBody.gameObject.SetActive(false);
        // The skeleton is detached so its animation plays in world space while the car tweens. Its
        // y scale of -1 and x of carScaleX orient it for the drill clip.
        skeletonBody.SetParent(null);
        skeletonBody.localScale = new Vector2(carScaleX, -1);
        skeletonBody.gameObject.SetActive(true);
    }
    private void DrillFinish()
    {
        carBody.gameObject.SetActive(true);
        // The skeleton is reattached and reset to the default local scale, position and rotation,
        // ready for UnderRotProcess later. A 2-second system-driven dig into the ground follows.
        skeletonBody.SetParent(transform);
        skeletonBody.localScale = new Vector2(1,1);
        skeletonBody.gameObject.SetActive(false);
        skeletonBody.transform.localPosition = Vector2.zero;
        skeletonBody.transform.localRotation = Quaternion.Euler(0,0,0);
        StartCoroutine(DrillInSystemMove(2f));
    }
    /// <summary>
    /// 系统控制打洞车进洞穴
    /// </summary>
    /// <param name="time">Time.</param>
    private IEnumerator DrillInSystemMove(float time)
    {
        // For `time` seconds CarControlState's underground system branch drives the car forward
        // and lays tunnel segments. The camera is then pulled back to z -12, digging effects stop,
        // and the car waits as inertia.
        _WorkState = WorkState.SysDrillIn;
        _ControlState = ControlState.SystemControl;
        crownAnim.SetBool("isWork", true);
        crownAnim.speed = 1.5f;
        crownPs.Play();
        crownPs.transform.localRotation = Quaternion.Euler(0,-90*transform.localScale.x,0);
        App.MgrAudio.Play("digger_begin", false, 1f, 1f);
        App.MgrAudio.Play("digger_loop", true, 1f, 1f);
        App.MgrAudio.Stop("digger_over");
        carScaleX = transform.localScale.x;
        yield return new WaitForSeconds(time);
        _followTarget.deviation = new Vector3(0, 0, -12);
        crownAnim.SetBool("isWork", false);
        crownAnim.speed = 1f;
        crownPs.Stop();
        App.MgrAudio.Stop("digger_begin");
        App.MgrAudio.Stop("digger_loop");
        App.MgrAudio.Play("digger_over", false, 1f, 1f);
        DinosaurAnimation._instance.DinosaurIdle();
        _CarState = CarState.Inertia;
        rigidbody2D.isKinematic = false;
        // A zero-second wait defers the hand-back to a later frame, after physics has been turned
        // back on.
        yield return new WaitForSeconds(0);
        _ControlState = ControlState.PlayerControl;
        _WorkState = WorkState.None;
        // If the finger stayed down through the sequence, digging resumes at once without a new
        // press.
        if (isFingerDown)
        {
            _CarState = CarState.Moving;
            crownAnim.SetBool("isWork", true);
            crownPs.Play();
            App.MgrAudio.Play("digger_begin", false, 1f, 1f);
            App.MgrAudio.Play("digger_loop", true, 1f, 1f);
            App.MgrAudio.Stop("digger_over");
            DinosaurAnimation._instance.DinosaurDriveIdle();
        }  
    }
    /// <summary>
    /// 系统控制打洞车出洞穴
    /// </summary>
    /// <param name="time">Time.</param>
    private IEnumerator DrillOutSystemMove(float time)
    {
        // The mode stays Underground during the wait, so the car keeps being driven by the system
        // branch. Gravity is set to 1 in preparation for the surface.
        _WorkState = WorkState.SysDrillOut;
        _ControlState = ControlState.SystemControl;
        rigidbody2D.gravityScale = 1;
        crownAnim.SetBool("isWork", true);
        crownAnim.speed = 1.5f;
        App.MgrAudio.Play("digger_begin", false, 1f, 1f);
        App.MgrAudio.Play("digger_loop", true, 1f, 1f);
        App.MgrAudio.Stop("digger_over");
        // A copy of the cave background stays behind at the exit, mirrored by the facing sign held
        // before the refresh below, and gets a CaveGround component.
        GameObject cbg = (GameObject)Instantiate(caveBackground, caveBackground.transform.position, transform.localRotation);
        cbg.transform.localScale = new Vector3(carScaleX, 1, 1);
        cbg.AddComponent<CaveGround>();
        carScaleX = transform.localScale.x;
        yield return new WaitForSeconds(time);
        _followTarget.deviation = new Vector3(0, 0, -10);
        // If the car re-entered terrain during the wait, the TerrainTrigger handler has already
        // set SysDrillIn and started a new dig-in, so this return to the surface is skipped.
        if (_WorkState != WorkState.SysDrillIn)
        {
            crownAnim.SetBool("isWork", false);
            crownAnim.speed = 1f;
            crownPs.Stop();
            App.MgrAudio.Stop("digger_begin");
            App.MgrAudio.Stop("digger_loop");
            App.MgrAudio.Play("digger_over", false, 1f, 1f); 
            ChangerStateNormal();
            DinosaurAnimation._instance.DinosaurIdle();
            yield return new WaitForSeconds(0);
            _ControlState = ControlState.PlayerControl;
            _WorkState = WorkState.None;
            // A held finger immediately drives on the surface in the facing direction at full
            // drivePower.
            if (isFingerDown)
            {
                _CarState = CarState.Moving;
                DinosaurAnimation._instance.DinosaurDriveIdle();
                if (carScaleX > 0)
                {
                    driveSpeed = drivePower;
                    _CarDirection = BaseCar.CarDirection.Right;
                }
                else
                {
                    driveSpeed = -drivePower;
                    _CarDirection = BaseCar.CarDirection.Left;
                }
            }
        }
    }
    /// <summary>
    /// 车事件
    /// </summary>
    private void CarEvent()
    {
        //粒子触发器
        Collider2DEvent.Get(psTrigger).Event_TriggerStay2D += (go, other) =>
        {
            // Mud sprays at 40 particles per second while the emitter trigger is inside terrain
            // and stops on exit. This rate is independent of the Play and Stop calls.
            if (other.name == "TerrainTrigger" || other.name == "CaveMaskTrigger")
            {
                mudPs.emissionRate = 40;
            }
            // The switch to sparks happens only while the finger is held. Without a finger,
            // crownPs stays as mud and the switch is tried again on the next stay callback.
            if (other.tag == "StoneTerrain" && crownPs != sparkPs)
            {
                if (!isFingerDown)
                {
                    return;
                }
                crownPs.Stop();
                crownPs = sparkPs;
                crownPs.Play();
                crownPs.transform.localRotation = Quaternion.Euler(0,-90*transform.localScale.x,0);
                App.MgrAudio.Play("digger_loop_rock", true, 1f, 1f);
            }
        };
        Collider2DEvent.Get(psTrigger).Event_TriggerExit2D += (go, other) =>
        {
            if (other.name == "TerrainTrigger" || other.name == "CaveMaskTrigger")
            {
                mudPs.emissionRate = 0;
            }
            // Leaving stone swaps back to mud under the same held-finger condition and stops the
            // rock loop sound.
            if (other.tag == "StoneTerrain" && crownPs != mudPs)
            {
                if (!isFingerDown)
                {
                    return;
                }
                crownPs.Stop();
                crownPs = mudPs;
                crownPs.Play();
                crownPs.transform.localRotation = Quaternion.Euler(0, -90 * transform.localScale.x, 0);
                App.MgrAudio.Stop("digger_loop_rock");
            } 
        };

        //车事件处理
        Collider2DEvent.Get(carStateTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            // While inside a CaveMaskTrigger every terrain transition is ignored. The flag is set
            // before the check so the entering mask itself counts.
            if (other.name == "CaveMaskTrigger")
            {
                isCaveMask = true;
            }
            if (isCaveMask)
            {
                return;
            }
            // In None, touching terrain puts the car underground for a 0.8 s system dig. In
            // SysDrillOut it means the car turned back into the ground while leaving: a flipped
            // car is first unflipped, as in ChangerStateNormal, then sent underground again.
            if (other.name == "TerrainTrigger")
            {
                switch (_WorkState)
                {
                    case WorkState.None:
                        ChangeStateUnderground();
                        StartCoroutine(DrillInSystemMove(0.8f));
                        break;
                    case WorkState.SysDrillOut://当前系统移动从洞穴出来时
                        if (_UnderDirection == UnderDirection.Left)
                        {
                            print("left");
                            if (carScaleX > 0)
                            {
                                transform.localScale = new Vector3(-1, 1, 1);
                                transform.localRotation = Quaternion.Euler(0, 0,transform.localEulerAngles.z - 180);
                                carBody.localScale = new Vector3(1, 1, 1);
                                skeletonBody.localScale = new Vector3(1, 1, 1);
                            }
                            else if (carScaleX < 0)
                            {
                                transform.localScale = new Vector3(1, 1, 1);
                                transform.localRotation = Quaternion.Euler(0, 0,transform.localEulerAngles.z + 180);
                                carBody.localScale = new Vector3(1, 1, 1);
                                skeletonBody.localScale = new Vector3(1, 1, 1);
                            }
                        }
                        ChangeStateUnderground();
                        StartCoroutine(DrillInSystemMove(0.8f));
                        break;
                }
            }
        };

        Collider2DEvent.Get(carStateTrigger).Event_TriggerExit2D += (go, other) =>
        {
            if (other.name == "CaveMaskTrigger")
            {
                isCaveMask = false;
            }
            if (isCaveMask)
            {
                return;
            }
            // Leaving terrain starts the exit only when the player is in control, underground and
            // not already in a sequence, so exits started by the system are not doubled.
            if (_ControlState != ControlState.PlayerControl)
            {
                return;
            }
            if (other.name == "TerrainTrigger" && _DriveMode == DriveMode.Underground && _WorkState == WorkState.None)
            {
                StartCoroutine(DrillOutSystemMove(0.8f));
            }
        };
        //地面触发器
        Collider2DEvent.Get(wheelTrigger).Event_TriggerStay2D += (go, other) =>
        {
            // Both plain and stone terrain count as ground for steering.
            if (other.tag == "Terrain" || other.tag == "StoneTerrain")
            {
                onTerrainGround = true;
            }
        };
        Collider2DEvent.Get(wheelTrigger).Event_TriggerExit2D += (go, other) =>
        {
            if (other.tag == "Terrain" || other.tag == "StoneTerrain")
            {
                onTerrainGround = false;
            }
        };

        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += (go, other) =>
        {
            if (_ControlState != ControlState.PlayerControl)
            {
                return;
            }
            // Reaching a cliff on the surface hands over to NormalSystemMove, which keeps driving
            // in the current direction for 0.8 s.
            if (other.name == "Cliff" && _DriveMode == DriveMode.Normal)
            {
                StartCoroutine(NormalSystemMove(0.8f));
            }
            // Reaching the exit trigger underground starts DrillOutGround. The work state check
            // prevents this from restarting while a sequence is already running.
            if (other.name == "OutTerrainTrigger" && _WorkState == WorkState.None)
            {
                StartCoroutine(DrillOutGround());
            }
        };
        Collider2DEvent.Get(outPointTrigger).Event_TriggerExit2D += (go, other) =>
        {
            if (other.name == "OutTerrainTrigger" && _WorkState == WorkState.DrillGroundOut)
            {
                float rotationval = transform.localEulerAngles.z;
                Vector3 mouthpos = outPointTrigger.transform.position;
                GameObject cm = (GameObject)Instantiate(clonCaveMouth, mouthpos + new Vector3(-carScaleX * 0.9f, 0.1f), Quaternion.Euler(0, 0, 0));
                cm.transform.SetParent(null);
                cm.transform.localScale = new Vector3(-0.45f * carScaleX, 0.45f, 1);
                // The mouth's final width shrinks as the exit gets steeper: 2.3 - |sin z|.
                // Example: at 45 degrees the width is 2.3 - 0.707 ≈ 1.59, and at 90 degrees it is
                // 1.3. Its height is fixed at 1.3.
                TweenScale.Begin(cm, 0.5f, new Vector3(-(2.3f - Mathf.Abs(Mathf.Sin(rotationval * Mathf.Deg2Rad))) * carScaleX, 1.3f, 1));

            }
        };
    }
    /// <summary>
    /// 穿越隧道系统移动触发
    /// </summary>
    public void AfterCaveShow()
    {
        // Public entry point that stops the mud spray and runs a short 0.4 s system exit.
        mudPs.emissionRate = 0;
        StartCoroutine(DrillOutSystemMove(0.4f));
    }
    /// <summary>
    /// 系统控制打洞车普通系统移动
    /// </summary>
    /// <param name="time">Time.</param>
    private IEnumerator NormalSystemMove(float time)
    {
        // Sets driveSpeed from the current facing so the system's Normal branch, with
        // isToTargetSystemMove false, keeps moving through CarDynamic. After `time` seconds the
        // car goes back to inertia under player control.
        carScaleX = transform.localScale.x;
        driveSpeed = carScaleX * drivePower;
        _ControlState = ControlState.SystemControl;
        yield return new WaitForSeconds(time);
        _CarState = CarState.Inertia;
        _CarDirection = CarDirection.None;
        _ControlState = ControlState.PlayerControl;
    }
    /// <summary>
    /// 打洞车在地面挖洞穴
    /// </summary>
    /// <returns>The drill out ground.</returns>
    private IEnumerator DrillOutGround()
    {
        // Turns the car toward a fixed exit heading and then digs out. Facing right, the target is
        // 45 degrees, or 135 when flipped Left; facing left, it is 315, or 225 when flipped. The
        // turn runs at 50 degrees per second. Example: facing right, Right, at 10 degrees gives
        // |10 - 45| / 50 = 0.7 s to reach 45.
        _ControlState = ControlState.LoseControl;
        _WorkState = WorkState.DrillGroundOut;
        rigidbody2D.isKinematic = true;
        int rotV = 50;
        rotTime = 0;
        float rotZ = transform.localEulerAngles.z;
        if (carScaleX > 0)
        {
            if (rotZ > 135 || rotZ < 45)
            {
                if (_UnderDirection == UnderDirection.Right)
                {
                    rotTime = Mathf.Abs((rotZ - 45) / rotV);
                    TweenRotation.Begin(gameObject, rotTime, Quaternion.Euler(0, 0, 45));
                }
                else if (_UnderDirection == UnderDirection.Left)
                {
                    rotTime = Mathf.Abs((rotZ - 135) / rotV);
                    TweenRotation.Begin(gameObject, rotTime, Quaternion.Euler(0, 0, 135));
                }
            }
        }
        else
        {
            if (rotZ > 315 || rotZ < 225)
            {
                if (_UnderDirection == UnderDirection.Right)
                {
                    rotTime = Mathf.Abs((rotZ - 315) / rotV);
                    TweenRotation.Begin(gameObject, rotTime, Quaternion.Euler(0, 0, 315));
                }
                else if (_UnderDirection == UnderDirection.Left)
                {
                    rotTime = Mathf.Abs((rotZ - 225) / rotV);
                    TweenRotation.Begin(gameObject, rotTime, Quaternion.Euler(0, 0, 225));
                }
            }
        }
        // If no turn was needed, rotTime is 0 and the exit goes on at once.
        yield return new WaitForSeconds(rotTime);
        App.MgrAudio.MultPlay("engine_rev_short", 1f, 1f);
        crownAnim.SetBool("isWork", true);
        crownAnim.speed = 2;
        crownPs.Play();
        crownPs.transform.localRotation = Quaternion.Euler(0, -90*transform.localScale.x, 0);
        App.MgrAudio.Play("digger_begin", false, 1f, 1f);
        App.MgrAudio.Play("digger_loop", true, 1f, 2f);
        App.MgrAudio.Stop("digger_over");
        // The mode is still Underground, so system control drives the car for 1.4 s at the raised
        // sysVratio of 1.6, with faster crown animation and tunnel spawning.
        _ControlState = ControlState.SystemControl;
        sysVratio = 1.6f;
        yield return new WaitForSeconds(1.4f);
        _followTarget.deviation = new Vector3(0, 0, -10);
        crownAnim.SetBool("isWork", false);
        crownAnim.speed = 1f;
        crownPs.Stop();
        App.MgrAudio.Stop("digger_begin");
        App.MgrAudio.Stop("digger_loop");
        App.MgrAudio.Play("digger_over", false, 1f, 1f); 
        // The car returns to surface mode before physics is restored. The multiplier is reset, and
        // a forward push of 10000 times the facing sign throws it out of the hole.
        ChangerStateNormal();
        rigidbody2D.isKinematic = false;
        sysVratio = 0.85f;
        rigidbody2D.AddRelativeForce(Vector2.right * carScaleX * 10000);
        // A 0.1 s wait lets the push act before the player can steer. A held finger then drives on
        // in the facing direction.
        yield return new WaitForSeconds(0.1f);
        _ControlState = ControlState.PlayerControl;
        _WorkState = WorkState.None;
        if (isFingerDown)
        {
            _CarState = CarState.Moving;
            DinosaurAnimation._instance.DinosaurDriveIdle();
            if (carScaleX > 0)
            {
                driveSpeed = drivePower;
                _CarDirection = BaseCar.CarDirection.Right;
            }
            else
            {
                driveSpeed = -drivePower;
                _CarDirection = BaseCar.CarDirection.Left;
            }
        }
    }
    /// <summary>
    /// Same as CloneMouthCave but ends at an x scale of 1.15 instead of 1.18: it spawns a mouth 4.8
    /// units ahead and 2.6 below the captured position after 1.166 s.
    /// </summary>
    private IEnumerator CloneOutMouthCave()
    {
        Vector3 carpos = transform.position;
        yield return new WaitForSeconds(1.166f);
        GameObject cm = (GameObject)Instantiate(clonCaveMouth, carpos + new Vector3(4.8f * carScaleX, -2.6f, 0), Quaternion.Euler(0, 0, 0));
        cm.transform.SetParent(null);
        cm.transform.localScale = new Vector3(-0.45f * carScaleX, 0.45f, 1);
        TweenScale.Begin(cm, 0.55f, new Vector3(-1.15f * carScaleX, 1.1f, 1));
    }
    
}
