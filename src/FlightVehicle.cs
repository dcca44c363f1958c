/*
 * Runs a ride-on jet platform for the player's car. A Player entering startTrigger loses control,
 * is parented to the platform and starts flying, and touch position then steers through forces
 * applied in FixedUpdate. When dropTrigger meets Terrain, the flames shrink and gravity returns,
 * and about 1 s later the car gets control back and recoverTrigger is armed. A Player entering
 * recoverTrigger resets the triggers, physics, position and bars for another ride. _vehicleState
 * ties these stages together: None ignores input and halts FixedUpdate, while System forces
 * rightward thrust.
 */
using UnityEngine;
using System.Collections;

public class FlightVehicle : MonoBehaviour
{
    private enum VehicleState
    {
        None,
        System,
        FingerRight,
        FingerLeft,
        FingerUp,
    }

    public GameObject board;
    public GameObject[] bars;
    public GameObject[] flame;
    public GameObject startTrigger;
    public GameObject dropTrigger;
    BaseCar _baseCar;
    /// <summary>
    /// True from the start of a ride until recovery; while it is true, board visibility changes
    /// neither start nor stop the gas loop.
    /// </summary>
    bool isFinsh;
    public GameObject recoverTrigger;
    VehicleState _vehicleState;
    void Start()
    {
        #region 喷射起飞的上升声音
        // The gas loop follows the board on and off screen only while no ride is under way.
        VisibleEvent.Get(board).Event_BecameVisible += delegate()
        {
            if (isFinsh)
            {
                return;
            }
            else
            {
                App.MgrAudio.Play("gas_release_loop", true, 0.7f, 1);
            }
        };
        VisibleEvent.Get(board).Event_BecameInvisible += delegate()
        {
            if (isFinsh)
            {
                return;
            }
            else
            {
                App.MgrAudio.Stop("gas_release_loop");
            }
        };
        #endregion
        Collider2DEvent.Get(startTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
            {
                if (other.tag == "Player")
                {
                    StartCoroutine(StartFlight());
                    _baseCar = other.GetComponent<BaseCar>();
                    _baseCar._ControlState = BaseCar.ControlState.LoseControl;
                    _baseCar._CarState = BaseCar.CarState.Inertia;
                    _baseCar._CarDirection = BaseCar.CarDirection.None;
                    DinosaurAnimation._instance.DinosaurIdle();
                    DinosaurAnimation._instance.DinosaurVeryHappy();
                    // Parenting the car and making its body kinematic lets it ride with the
                    // platform without its own physics interfering.
                    other.transform.SetParent(transform);
                    other.rigidbody2D.isKinematic = true;
                    // Only bars 0 and 1 are scaled here, and FinishFlight collapses the same two
                    // to (1, 0).
                    for (int i = 0; i < 2; i++)
                    {
                        TweenScale.Begin(bars[i], 0.5f, Vector2.one);
                    }
                    App.MgrAudio.Play("machine_up", false, 1, 1);
                    isFinsh = true;
                }
            };
        Collider2DEvent.Get(dropTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
            {
                if (other.tag == "Terrain")
                {
                    StartCoroutine(FinishFlight());
                    DinosaurAnimation._instance.DinosaurHappy();
                    // The impact sound plays 0.8 s after the terrain contact.
                    App.MgrTool.YieldMethod(0.8f, () =>
                        {
                        App.MgrAudio.Play("wood-impact-metal-short", false, 1, 1);
                    });
                }

            };
        Collider2DEvent.Get(recoverTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
            {
                if (other.tag == "Player")
                {
                    // Undoes what StartFlight and FinishFlight changed: the triggers are
                    // re-enabled, the body is kinematic and weightless again, the position tween
                    // is back on and the platform returns to its local origin.
                    startTrigger.collider2D.enabled = true;
                    rigidbody2D.isKinematic = true;
                    gameObject.GetComponent<TweenPosition>().enabled = true;
                    dropTrigger.collider2D.enabled = true;
                    rigidbody2D.gravityScale = 0;
                    isFinsh = false;
                    transform.localPosition = Vector3.zero;
                    for (int i = 0; i < flame.Length; i++)
                    {
                        flame[i].transform.localScale = Vector3.one;
                    }
                    // Bars from index 2 are lowered again, indexes 2 and 3 to y -0.3 and later
                    // ones to y -0.2, reversing FinishFlight's move to y 0.
                    for (int i = 2; i < bars.Length; i++)
                    {
                        if (i <= 3)
                        {
                            bars[i].transform.localPosition = new Vector2(bars[i].transform.localPosition.x, -0.3f);
                        }
                        else
                        {
                            bars[i].transform.localPosition = new Vector2(bars[i].transform.localPosition.x, -0.2f);
                        }
                        bars[i].transform.localScale = Vector3.one;
                    }
                }
            };
    }

    /// <summary>
    /// The System state gives 0.5 s of automatic rightward thrust before touch input is accepted,
    /// starting from FingerUp.
    /// </summary>
    private IEnumerator StartFlight()
    {
        startTrigger.collider2D.enabled = false;
        gameObject.collider2D.enabled = false;
        rigidbody2D.isKinematic = false;
        gameObject.GetComponent<TweenPosition>().enabled = false;
        _vehicleState = VehicleState.System;
        yield return new WaitForSeconds(0.5f);
        _vehicleState = VehicleState.FingerUp;

    }
    /// <summary>
    /// Gravity 0.8 and the restored collider bring the platform down. Input still counts for 0.5 s
    /// and is then ignored while bars 0 and 1 collapse. After another 0.5 s, the car is unparented
    /// and its physics and control are returned.
    /// </summary>
    private IEnumerator FinishFlight()
    {
        dropTrigger.collider2D.enabled = false;
        rigidbody2D.gravityScale = 0.8f;
        for (int i = 0; i < flame.Length; i++)
        {
            TweenScale.Begin(flame[i], 0.3f, Vector2.zero);
        }
        App.MgrAudio.Stop("gas_release_loop");
        gameObject.collider2D.enabled = true;
        for (int i = 2; i < bars.Length; i++)
        {
            TweenPosition.Begin(bars[i], 0.3f, new Vector2(bars[i].transform.localPosition.x, 0));
        }
        _vehicleState = VehicleState.FingerUp;
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < 2; i++)
        {
            TweenScale.Begin(bars[i], 0.5f, new Vector2(1, 0));
        }
        _vehicleState = VehicleState.None;
        yield return new WaitForSeconds(0.5f);
        recoverTrigger.collider2D.enabled = true;
        _baseCar.transform.SetParent(null);
        _baseCar.rigidbody2D.isKinematic = false;
        _baseCar._ControlState = BaseCar.ControlState.PlayerControl;

    }
    /// <summary>
    /// A touch at or right of the platform's screen x steers right, and one left of it steers left;
    /// touches are ignored in None and System.
    /// </summary>
    private void OnFingerDown(FingerEvent fingerEvent)
    {
        if (_vehicleState == VehicleState.None || _vehicleState == VehicleState.System)
        {
            return;
        }
        else
        {
            Vector2 carPos = Camera.main.WorldToScreenPoint(gameObject.transform.position);
            if (fingerEvent.Position.x >= carPos.x)
            {
                _vehicleState = VehicleState.FingerRight;
            }
            else
            {
                _vehicleState = VehicleState.FingerLeft;
            }
        }

    }
    private void OnFingerUp()
    {
        if (_vehicleState == VehicleState.None || _vehicleState == VehicleState.System)
        {
            return;
        }
        else
        {
            _vehicleState = VehicleState.FingerUp;
        }

    }

    private void FixedUpdate()
    {
        if (_vehicleState == VehicleState.None)
        {
            return;
        }
        else if (_vehicleState == VehicleState.FingerRight || _vehicleState == VehicleState.System)
        {
            // Thrust is only applied below the speed cap: 200 to the right while x velocity is at
            // most 4, and 100 to the left while it is at least -2.5. Meanwhile the body slerps
            // towards -20 or 15 degrees.
            if (rigidbody2D.velocity.x <= 4)
            {
                rigidbody2D.AddForce(Vector2.right * 200);
            }
            transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(0, 0, -20), 2 * Time.fixedDeltaTime);
        }
        else if (_vehicleState == VehicleState.FingerLeft)
        {
            if (rigidbody2D.velocity.x >= -2.5)
            {
                rigidbody2D.AddForce(Vector2.right * -100);
            }
            transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(0, 0, 15), 2 * Time.fixedDeltaTime);
        }
        else if (_vehicleState == VehicleState.FingerUp)
        {
            transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(0, 0, 0), 2 * Time.fixedDeltaTime);
        }
        // This applies in every state except None: falling speed is clamped at 3, and otherwise an
        // extra downward force of 50 is added each step.
        if (rigidbody2D.velocity.y < -3)
        {
            rigidbody2D.velocity = new Vector2(rigidbody2D.velocity.x, -3);
        }
        else
        {
            rigidbody2D.AddForce(Vector2.up * -50);
        }
    }
}
