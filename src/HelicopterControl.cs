/*
 * Runs a helicopter ride as a small state machine. A show trigger flies the helicopter in on a
 * tween and leaves it bobbing. A start trigger attaches the player's car to the board and hands
 * the helicopter to physics. FixedUpdate then pushes it left or right according to the state,
 * which finger input changes. A finish trigger, hit by Terrain, detaches the car, tweens the
 * helicopter back to its start and re-arms all triggers after 5 s.
 */
using UnityEngine;
using System.Collections;

public class HelicopterControl : MonoBehaviour {
    /// <summary>
    /// None means no physics control. System is a 0.5 s automatic push right that ignores the
    /// finger. FingerRight and FingerLeft push that way. FingerUp applies no sideways force.
    /// </summary>
    enum HelicopterState
    {
        None,
        System,
        FingerRight,
        FingerLeft,
        FingerUp,
    }
    private HelicopterState _helicopterState;
    public GameObject helicopter;
    public GameObject board;
    public GameObject showTrigger;
    public GameObject startTrigger;
    public GameObject finishTrigger;
    private BaseCar _baseCar;
    private TweenPosition heTween;

    static System.Action tb;
    static System.Action tc;
    public DinosaurBlue _dinosaurBlue;
    void Start()
    {
        // The rotor loop sound plays only while the board is visible to a camera.
        VisibleEvent.Get(board).Event_BecameVisible += delegate
        {
            App.MgrAudio.Play("helicopters_loop", true, 0.7f, 0.7f);
        };
        VisibleEvent.Get(board).Event_BecameInvisible += delegate
        {
            App.MgrAudio.Stop("helicopters_loop");
        };
        heTween = helicopter.GetComponent<TweenPosition>();
        Collider2DEvent.Get(showTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.tag == "Player")
            {
                showTrigger.collider2D.enabled = false;
                // Flies in from (0,0) to (-9,-11.5) over 2 s. The ping-pong bob starts right as
                // that finishes.
                PositionTween(new Vector2(0f, 0f), new Vector2(-9f, -11.5f), 2f, UITweener.Style.Once);
                App.MgrTool.YieldMethod(2, delegate
                {
                    // Once the flight has started, the physics move the helicopter, not the bob.
                    if (_helicopterState == HelicopterState.None)
                        PositionTween(new Vector2(-9f, -11.5f), new Vector2(-9f, -11f), 2f, UITweener.Style.PingPong);
                });
                // The car is remembered here, so the show trigger has to be passed before
                // startTrigger.
                _baseCar = other.GetComponent<BaseCar>();
            }
        };
        Collider2DEvent.Get(startTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if(other.tag == "Player")
            {
                StartCoroutine(StartFlight());
                DinosaurAnimation._instance.DinosaurIdle();
                DinosaurAnimation._instance.DinosaurVeryHappy();
                _dinosaurBlue.DriveAnimationPlay();
            }
        };
        Collider2DEvent.Get(finishTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if(other.tag == "Terrain")
            {
                StartCoroutine(FinishFlight());
                DinosaurAnimation._instance.DinosaurHappy();
            }
        };
    }

    /// <summary>
    /// Reuses the helicopter's single TweenPosition, rewinding it before applying the new settings
    /// and playing.
    /// </summary>
    private void PositionTween(Vector2 from, Vector2 to, float time, UITweener.Style style)
    {
        heTween.from = from;
        heTween.to = to;
        heTween.ResetToBeginning();
        heTween.duration = time;
        heTween.style = style;
        heTween.PlayForward();
    }
	void FixedUpdate () {
        if(_helicopterState == HelicopterState.None)
        {
            return;
        }
        // Force is applied only below a speed limit. Example: rightward, the push of 400 stops
        // once velocity.x exceeds 3; leftward, the push of 300 stops once velocity.x falls below
        // -2.
        if(_helicopterState== HelicopterState.FingerRight || _helicopterState == HelicopterState.System)
        {
            if(helicopter.rigidbody2D.velocity.x <= 3)
            {
                helicopter.rigidbody2D.AddForce(Vector2.right * 400);
            }
        }
        else if(_helicopterState == HelicopterState.FingerLeft)
        {
            if (helicopter.rigidbody2D.velocity.x >= -2)
            {
                helicopter.rigidbody2D.AddForce(Vector2.right * -300);
            }
        }
	    // Downward speed is capped at 2.5 in every active state, so the helicopter sinks slowly
	    // when no force holds it.
	    if(helicopter.rigidbody2D.velocity.y < -2.5f)
        {
            helicopter.rigidbody2D.velocity = new Vector2(helicopter.rigidbody2D.velocity.x, -2.5f);
        }
	}

    IEnumerator StartFlight()
    {
        // The bob tween is turned off so it no longer drives the position once physics takes over.
        startTrigger.collider2D.enabled = false;
        heTween.enabled = false;
        helicopter.rigidbody2D.isKinematic = false;
        _helicopterState = HelicopterState.System;
        _baseCar._ControlState = BaseCar.ControlState.LoseControl;
        _baseCar._CarState = BaseCar.CarState.Inertia;
        _baseCar._CarDirection = BaseCar.CarDirection.None;
        // The car rides as a kinematic child of the board, so it moves with the helicopter instead
        // of simulating on its own.
        _baseCar.transform.SetParent(board.transform);
        _baseCar.rigidbody2D.isKinematic = true;

        yield return new WaitForSeconds(0.5f);

        _helicopterState = HelicopterState.FingerUp;
    }
    IEnumerator FinishFlight()
    {
        finishTrigger.collider2D.enabled = false;
        helicopter.rigidbody2D.isKinematic = true;
        _helicopterState = HelicopterState.None;
        // Layer 25 is applied to the board for the 5 s return flight and reset to 0 afterwards.
        board.layer = 25;
        // Tweens back to (0,0), the point the show tween starts from, so the sequence can repeat
        // once the triggers are re-armed.
        MyTween.PositionPlay(helicopter, 5, new Vector2(0, 0), UITweener.Method.EaseInOut);
        _baseCar.transform.SetParent(null);
        _baseCar.rigidbody2D.isKinematic = false;
        _baseCar._ControlState = BaseCar.ControlState.PlayerControl;

        yield return new WaitForSeconds(5f);
        board.layer = 0;
        showTrigger.collider2D.enabled = true;
        startTrigger.collider2D.enabled = true;
        finishTrigger.collider2D.enabled = true;
    }
    /// <summary>
    /// Ignored before the flight and during the initial System push. Afterwards, a touch right of
    /// the helicopter's screen position steers right, and one on or left of it steers left.
    /// </summary>
    private void OnFingerDown(FingerEvent fingerEvent)
    {
        if (_helicopterState != HelicopterState.None && _helicopterState != HelicopterState.System)
        {
            Vector2 var = Camera.main.WorldToScreenPoint(helicopter.transform.position);
            if (fingerEvent.Position.x >= var.x)
                _helicopterState = HelicopterState.FingerRight;
            else
                _helicopterState = HelicopterState.FingerLeft;
        }
    }
    /// <summary>
    /// Releasing the finger stops the sideways push but keeps the flight active.
    /// </summary>
    private void OnFingerUp()
    {
        if (_helicopterState != HelicopterState.None && _helicopterState != HelicopterState.System)
        {
            _helicopterState = HelicopterState.FingerUp;
        }
    }
}
