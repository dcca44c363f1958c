/*
 * Hammer car controller. Each FixedUpdate first corrects excessive tilt (when rotLimit is set) and
 * then acts on _ControlState. Under player control, a touch to the right or left of the car's
 * screen position drives it that way, and lifting the finger lets it coast into inertia after 0.4
 * s. GetTargetStonePosition switches to system control and drives to within 0.1 of a point 6 units
 * left of the target. It then runs chain take-in followed by the hammer rush before returning
 * control to the player. The chain coroutines tween arms, screws and chains, and reset the chains
 * to their local y values recorded at Start.
 */
using UnityEngine;
using System.Collections;

public class HammerCar : BaseCar {
    [HideInInspector]
    public bool rotLimit = true;

    private float driveSpeed;
    /// <summary>
    /// Scales the player's drive speed and wheel spin. ChainsTakeIn sets it to 0.8; ChainsTakeOut
    /// and HammerRushingOut reset it to 1.
    /// </summary>
    private float wheelRatio = 1;
    public Animator lightAnim;
    public GameObject arm_A;
    public GameObject arm_B;
    public TweenRotation screwsTween;
    public GameObject chainPar;
    public GameObject[] chains;
    /// <summary>
    /// Each chain's starting local y. ChainsTakeOut and HammerRushingOut tween the chains back to
    /// these values.
    /// </summary>
    private float[] chainsInitialY;
    /// <summary>
    /// Where SystemMove stops: 6 units left of the x passed to GetTargetStonePosition.
    /// </summary>
    private float targetPosX;
    private int armRotZ;

    /// <summary>
    /// True only while SystemMove is heading to targetPosX.
    /// </summary>
    private bool isToTarget;

    // Use this for initialization
    void Start () {
        EngineAudioPlay();
        BorderEvent();

        // Uses cOMofCar's local position as the physics centre of mass.
        rigidbody2D.centerOfMass = cOMofCar.transform.localPosition;

        GetChainsY();
    }

    void FixedUpdate() {
        if(rotLimit)
            RotationLimit();
        CarControlState();
    }

    void CarControlState() {
        switch(_ControlState) {
        case ControlState.PlayerControl:

            if(_CarState == CarState.Moving) {
                CarDynamic();
                audioEngine.volume = 1;
            } else
                audioEngine.volume = 0.5f;
            break;
        case ControlState.SystemControl:
            audioEngine.volume = 1;

            // isDestination takes priority. When no target is pending, the car also just drives
            // forward at speed 5.
            if(isDestination)
                SystemCarDynamic(5);
            else if(isToTarget)
                SystemMove();
            else
                SystemCarDynamic(5);
            break;
        // No movement is applied in this state; only physics acts on the car.
        case ControlState.LoseControl:
            audioEngine.volume = 0.5f;
            break;
        }
    }

    public void CarLoseControl() {
        // Cancels any pending coast so that CarInertia runs only once, right here.
        CancelInvoke("CarInertia");

        _ControlState = ControlState.LoseControl;

        CarInertia();
    }

    void CarInertia() {
        _CarState = CarState.Inertia;
        _CarDirection = CarDirection.None;

        DinosaurAnimation._instance.DinosaurIdle();
        BrakeAudioPlayOne();
    }

    void CarDynamic() {
        // Moves along the body's own right axis, so travel follows the car's tilt.
        transform.Translate(Vector2.right * driveSpeed * wheelRatio * Time.fixedDeltaTime, Space.Self);

        for(int i = 0; i < wheels.Length; i++) {
            Transform wheelTransform = wheels[i].transform;
            // Wheel spin is applied per physics step and is not scaled by time. For example, a
            // driveSpeed of 5, a ratio of 1 and a wheel scale of 0.5 give -10° per step.
            wheelTransform.localEulerAngles += new Vector3(0, 0, -driveSpeed * wheelRatio * (1.0f / wheels[i].transform.localScale.x));
        }
    }

    public void SystemCarDynamic(int speed) {
        transform.Translate(Vector2.right * speed * Time.fixedDeltaTime, Space.Self);

        for(int i = 0; i < wheels.Length; i++) {
            Transform wheelTransform = wheels[i].transform;
            wheelTransform.localEulerAngles += new Vector3(0, 0, -speed * (1.0f / wheels[i].transform.localScale.x));
        }
    }

    private void OnFingerDown(FingerEvent fingerEvent) {
        // Touches on objects tagged UI or PressObj don't drive the car.
        if(UICamera.currentObject.CompareTag("UI") || UICamera.currentObject.CompareTag("PressObj"))
            return;

        if(_ControlState != ControlState.PlayerControl)
            return;
        
        Vector2 carPos = Camera.main.WorldToScreenPoint(gameObject.transform.position);

        // Cancels a coast left pending by the last finger-up, so pressing again quickly keeps the
        // car moving.
        CancelInvoke("CarInertia");

        DinosaurAnimation._instance.DinosaurDriveIdle();

        // If TravelLimit blocks the chosen direction, the state is left unchanged, but the
        // dinosaur animation has already switched to drive idle.
        if(fingerEvent.Position.x >= carPos.x) {
            if(_TravelLimit != TravelLimit.NoForward) {
                driveSpeed = drivePower;

                // The dust particle plays only when the direction changes.
                if(_CarDirection != CarDirection.Right)
                    psLeft.Play();

                _CarDirection = CarDirection.Right;
                _CarState = CarState.Moving;
            }
        } else {
            if(_TravelLimit != TravelLimit.NoBackward) {
                driveSpeed = -drivePower;

                if(_CarDirection != CarDirection.Left)
                    psRight.Play();

                _CarDirection = CarDirection.Left;
                _CarState = CarState.Moving;
            }
        }
    }

    private void OnFingerUp(FingerEvent fingerEvent) {
        if(_ControlState != ControlState.PlayerControl)
            return;

        if(_CarState == CarState.Moving)
            Invoke("CarInertia", 0.4f);
    }

    // 车身与地面的夹角
    void RotationLimit() {
        float rotZ = gameObject.transform.rotation.eulerAngles.z;

        // Maps 0–360 to -180–180. For example, 350 becomes -10.
        if(rotZ > 180)
            rotZ -= 360;

        // Beyond ±80°, a counter-torque proportional to both the angle and the mass is added.
        if(rotZ > 80 || rotZ < -80)
            gameObject.rigidbody2D.AddTorque(-rotZ * gameObject.rigidbody2D.mass);

        // Beyond ±40°, the body is also rotated back directly. For example, 50° with a 0.02 s step
        // gives a turn of -0.7°.
        if(rotZ > 40 || rotZ < -40)
            gameObject.transform.Rotate(0, 0, -rotZ * Time.fixedDeltaTime * 0.7f, Space.Self);
    }

    void GetChainsY() {
        // Must run before ChainsTakeOut or HammerRushingOut, because both index this array.
        chainsInitialY = new float[chains.Length];

        for(int i = 0; i < chainsInitialY.Length; i++)
            chainsInitialY[i] = chains[i].transform.localPosition.y;
    }

    public IEnumerator ChainsTakeIn(int armARot = 90) {
        App.MgrAudio.Play("chain_quick_loop_2", true, 1f, 1f);

        wheelRatio = 0.8f;
        lightAnim.Play("WarningLightOpenAnimation");
        screwsTween.duration = 1.5f;
        screwsTween.PlayForward();

        // Chains are made kinematic, reset, and pulled to the local origin one at a time, 0.2 s
        // apart, so n chains take 0.2n seconds.
        for(int i = 0; i < chains.Length; i++) {
            chains[i].rigidbody2D.isKinematic = true;
            chains[i].transform.localRotation = Quaternion.Euler(0, 0, 0);
            chains[i].transform.localPosition = new Vector2(0, chains[i].transform.localPosition.y);

            TweenPosition.Begin(chains[i], 0.2f, Vector2.zero);
            yield return new WaitForSeconds(0.2f);
        }

        TweenRotation.Begin(chainPar, 0.6f, Quaternion.Euler(0, 0, 150));

        MyTween.PositionPlay(arm_B, 0.7f, new Vector2(2, 0), UITweener.Method.EaseInOut);

        yield return new WaitForSeconds(0.4f);

        App.MgrAudio.Stop("chain_quick_loop_2");
        App.MgrAudio.Play("machine_up", false, 1f, 1f);

        TweenRotation.Begin(arm_A, 0.7f, Quaternion.Euler(0, 0, armARot));

        yield return new WaitForSeconds(0.5f);
        App.MgrAudio.Play("machine_start", false, 1f, 1f);
    }

    public IEnumerator ChainsTakeOut() {
        wheelRatio = 1;
        TweenRotation.Begin(arm_A, 0.7f, Quaternion.Euler(0, 0, 90));

        App.MgrAudio.Play("machine_up", false, 1f, 1f);

        yield return new WaitForSeconds(0.2f);

        MyTween.PositionPlay(arm_B, 0.7f, new Vector2(3.5f, 0), UITweener.Method.EaseInOut);

        yield return new WaitForSeconds(0.5f);
        App.MgrAudio.Play("machine_start", false, 1f, 1f);

        screwsTween.duration = 0.5f;
        screwsTween.PlayReverse();
        TweenRotation.Begin(chainPar, 0.4f, Quaternion.Euler(0, 0, 0));

        yield return new WaitForSeconds(0.2f);

        // Each chain's tween lasts |y|/7 s, which gives an even speed of 7 units per second. For
        // example, y = -3.5 takes 0.5 s.
        float duration = 7;
        for(int i = 0; i < chains.Length; i++) {
            TweenPosition.Begin(chains[i], Mathf.Abs(chainsInitialY[i] / duration), new Vector2(0, chainsInitialY[i]));

            // Chain 0 stays kinematic; only the later chains are handed back to physics.
            if(i != 0)
                chains[i].rigidbody2D.isKinematic = false;
        }
        App.MgrAudio.Play("chain_release", false, 1f, 1f);

        // Waits on the last chain's tween length, not the longest one.
        yield return new WaitForSeconds(Mathf.Abs(chainsInitialY[chainsInitialY.Length - 1] / duration));

        lightAnim.Play("WarningLightCloseAnimation");
    }

    public IEnumerator HammerRushingOut() {
        wheelRatio = 1;
        screwsTween.duration = 0.3f;
        screwsTween.PlayReverse();
        TweenPosition.Begin(arm_B, 0.1f, new Vector2(3.5f, 0));

        // Uses a divisor of 20, so the chains return at 20 units per second, much faster than in
        // ChainsTakeOut.
        float duration = 20;
        for(int i = 0; i < chains.Length; i++) {
            TweenPosition.Begin(chains[i], Mathf.Abs(chainsInitialY[i] / duration), new Vector2(0, chainsInitialY[i]));
        }

        yield return new WaitForSeconds(Mathf.Abs(chainsInitialY[chainsInitialY.Length - 1] / duration));

        DinosaurAnimation._instance.DinosaurVeryHappy();

        App.MgrAudio.Play("chain_release", false, 1f, 1f);

        // Physics is restored from index 1 onward, matching ChainsTakeOut.
        for(int i = 1; i < chains.Length; i++)
            chains[i].rigidbody2D.isKinematic = false;

        TweenRotation.Begin(chainPar, 0.7f, Quaternion.Euler(0, 0, 0));

        yield return new WaitForSeconds(0.2f);
        App.MgrAudio.Play("machine_up", false, 1f, 1f);
        TweenRotation.Begin(arm_A, 0.7f, Quaternion.Euler(0, 0, 90));

        yield return new WaitForSeconds(0.7f);
        App.MgrAudio.Play("machine_start", false, 1f, 1f);

        lightAnim.Play("WarningLightCloseAnimation");
    }

    public void GetTargetStonePosition(float targetposx, int rot) {
        // Stops any current motion first. The state is then set to SystemControl so that
        // SystemMove runs.
        CarLoseControl();
        targetPosX = targetposx - 6;
        armRotZ = rot;
        _ControlState = ControlState.SystemControl;
        isToTarget = true;

        DinosaurAnimation._instance.DinosaurSystemIdle();
    }

    void SystemMove() {
        // Uses a ±0.1 dead band around the stop point. For example, a target of 20 stops the car
        // between 13.9 and 14.1. A negative speed backs the car up.
        if(transform.position.x > targetPosX + 0.1f) {
            SystemCarDynamic(-5);
        } else if(transform.position.x < targetPosX - 0.1f) {
            SystemCarDynamic(5);
        } else {
            // Stopping also switches to LoseControl. Clearing isToTarget means that a later return
            // to SystemControl drives forward instead.
            CarLoseControl();
            isToTarget = false;
            StartCoroutine(HammerStoneProcess());
        }
    }

    /// <summary>
    /// Take-in gets 2 s before the rush starts. Control returns 1.2 s into the rush, while the
    /// rush's arm tweens may still be running.
    /// </summary>
    IEnumerator HammerStoneProcess() {
        StartCoroutine(ChainsTakeIn(armRotZ));
        yield return new WaitForSeconds(2);

        StartCoroutine(HammerRushingOut());
        yield return new WaitForSeconds(1.2f);

        _ControlState = ControlState.PlayerControl;
        CarInertia();
    }
}
