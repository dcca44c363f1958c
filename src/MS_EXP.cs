/*
 * Three seconds after the scene starts, unless isFree is set, asks the unlock manager whether the
 * scene may be played. When the check returns false, the player's car is stopped, and the callback
 * passed to the check restores player control.
 */
using UnityEngine;

public class MS_EXP : MgrScene {

    public bool isFree;
    BaseCar baseCar;
	void Start () {
        // Looks up the single Player-tagged object when the scene starts, so it must already exist
        // at that point.
        baseCar = GameObject.FindGameObjectWithTag("Player").GetComponent<BaseCar>();
        App.MgrTool.YieldMethod(3, delegate
        {
            if (isFree) return;
            if (!App.MgrUnlock.CheckUnlock(delegate
            {
                baseCar._ControlState = BaseCar.ControlState.PlayerControl;
            }))
            {
                baseCar._ControlState = BaseCar.ControlState.LoseControl;
                baseCar._CarState = BaseCar.CarState.Inertia;
                baseCar._CarDirection = BaseCar.CarDirection.None;
                // Only a car named exactly "ShearsCar" is also braked.
                if (baseCar.name == "ShearsCar")
                {
                    baseCar.GetComponent<ShearsCar>().OnBrake();
                }
            }
        });
	}
}
