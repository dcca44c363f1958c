/*
 * Tappable marker that sends the Player-tagged car to its own x position to drill down or up,
 * depending on dd. This only happens while the car is under player control, in normal drive mode
 * and on terrain. A tap also shakes the marker's first child, plays a sound and hides the optional
 * finger hint, which is shown when Start runs.
 */
using UnityEngine;

/// <summary>
/// 挖钻/收回 标识
/// </summary>
public class DigSign : MonoBehaviour {
    BorerCar _borerCar;
    GameObject spineObj;
    public DigDirection dd = DigDirection.Down;
    public FingerTipClick _fingerClick;

    public enum DigDirection {
        Down,
        Up,
    }

    // Use this for initialization
    private void Start () {
        if(_fingerClick != null)
            StartCoroutine(_fingerClick.FingerTipShow(0f));
        spineObj = transform.GetChild(0).gameObject;
        // The car is looked up once at Start. A Player-tagged object with a BorerCar must already
        // exist at that point.
        _borerCar = GameObject.FindGameObjectWithTag("Player").GetComponent<BorerCar>();
        UIEventListener.Get(gameObject).onClick += delegate(GameObject go) {
            // A tap that fails any of these checks does nothing, and the finger hint stays
            // visible.
            if(_borerCar._ControlState == BorerCar.ControlState.PlayerControl
                    && _borerCar._DriveMode == BorerCar.DriveMode.Normal
                    && _borerCar.onTerrainGround) {

                App.MgrTool.TweenShake(spineObj);
                App.MgrAudio.Play("touch_blinking");

                if(dd == DigDirection.Down)
                    _borerCar.CarToDrillPosWork(transform.position.x, BorerCar.WorkState.DrillDown);
                else
                    _borerCar.CarToDrillPosWork(transform.position.x, BorerCar.WorkState.DrillUp);

                if(_fingerClick != null)
                    _fingerClick.FingerTipDisapperar();
            }
        };
    }

}
