/*
 * Lets a click on the boiler order the clamp car, found by its Player tag, to drop a held frozen
 * gem at a discard point. The click is ignored unless the player is driving and something is held.
 */
using UnityEngine;

public class Boilers : MonoBehaviour
{
    public GameObject boiler;
    public Transform[] discardPoint;
    private ClampCar _clampCar;
    public TwoFingerTip _TFT;

    void Start()
    {
        _clampCar = GameObject.FindGameObjectWithTag("Player").GetComponent<ClampCar>();
        UIEventListener.Get(boiler).onClick += delegate
        {
            if (_clampCar._ControlState != BaseCar.ControlState.PlayerControl ||
                _clampCar._targetClampObj == null)
            {
                return;
            }
            if (_clampCar._targetClampObj._clampObjectLable == ClampObjectLable.FrozenGem)
            {
                App.MgrTool.TweenShake(boiler, 0f);
                // The random index can pick any discard point. 37 becomes the dropped item's
                // sorting order, and the car stops 6 units to the left of the point.
                _clampCar.SetTargetParentPosition(discardPoint[Random.Range(0, discardPoint.Length)], 37, 6);
                App.MgrAudio.Play("click_touch_cartoon", false, 1f, 1f);
            }
            if (_TFT)
            {
                _TFT.Finger2Destroy();
            }
        };
    }
}
