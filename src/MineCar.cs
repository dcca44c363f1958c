/*
 * Sends a cart or truck off after a delay: it frees the wheel rotation, applies a constant wheel
 * torque every physics step, plays an engine sound chosen by the object name, and destroys the
 * object later.
 */
using UnityEngine;

public class MineCar : MonoBehaviour {
    /// <summary>
    /// Seconds between departure and destruction, counted from when the leave callback runs.
    /// </summary>
    public int destroyDelay = 5;
    public int leaveDelay;
    public GameObject[] wheels;
    public DinosaurBlue _dinosaurBlue;
    bool isLeave = false;

    public void MineCarLeave()
    {
        App.MgrTool.YieldMethod(leaveDelay, delegate
        {
            if (_dinosaurBlue) _dinosaurBlue.DriveAnimationPlay();
            for (int i = 0; i < wheels.Length; i++)
            {
                // The wheels are unlocked here so the torque in FixedUpdate can turn them.
                wheels[i].rigidbody2D.fixedAngle = false;
            }
            isLeave = true;
            if (name == "Truck")
            {
                App.MgrAudio.Play("truck_engine_start", false, 1, 1);
            }
            else
            {
                App.MgrAudio.Play("rail_truck_loop", false, 1, 1);
            }
            Destroy(gameObject, destroyDelay);
        });
    }

    /// <summary>
    /// Torque starts only after the leave delay has set isLeave. The negative value turns the
    /// wheels clockwise in 2D.
    /// </summary>
    void FixedUpdate()
    {
        if (isLeave)
        {
            for (int i = 0; i < wheels.Length; i++)
            {
                wheels[i].rigidbody2D.AddTorque(-50);
            }
        }
    }
}
