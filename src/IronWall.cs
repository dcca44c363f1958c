/*
 * Runs an iron wall that must be softened before the hammer car can break it. The player passing
 * ironShowTrigger tips a pot that pours water, which sets canHammer. Only then does the right
 * trigger rush the hammer out and arm hammerTrigger, and the hammer's hit there shatters the wall.
 */
using UnityEngine;
using System.Collections;

public class IronWall : HammerEvent {
    public TweenRotation potTween;
    public TweenScale potbarTween;
    public GameObject ironSurface;
    public GameObject ironWater;
    public GameObject ironDebrisP;
    public GameObject[] ironDebris;
    public GameObject ironShowTrigger;
    public GameObject hammerTrigger;
    private bool canHammer;
    void Start() {
        HammerTriggerEvent();
        Collider2DEvent.Get(RightTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            // Before canHammer is set the entry is ignored, and since this handler stays
            // subscribed, a later entry can still fire it.
            if (other.tag == "Player" && canHammer) {
                LeftTrigger.SetActive(false);
                MiddleTrigger.SetActive(false);
                RightTrigger.SetActive(false);
                StartCoroutine(_hammerCar.HammerRushingOut());
                hammerTrigger.SetActive(true);
            }
        };
        Collider2DEvent.Get(ironShowTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if (other.tag == "Player") {
                ironShowTrigger.SetActive(false);
                StartCoroutine(IronSurfaceShow());
            }
        };
        Collider2DEvent.Get(hammerTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if (other.name == "Hammer") {
                hammerTrigger.SetActive(false);
                IronWallBroken();
                App.MgrAudio.Play("metal_impact_2");
            }
        };
    }

    IEnumerator IronSurfaceShow() {
        potTween.PlayForward();
        potbarTween.PlayForward();
        yield return new WaitForSeconds(1f);
        App.MgrAudio.Play("pouring_water_into_glass");
        ironWater.SetActive(true);
        yield return new WaitForSeconds(2f);
        // canHammer is set three seconds after the pot starts tipping, before the pot tweens back.
        canHammer = true;
        yield return new WaitForSeconds(0.5f);
        potTween.PlayReverse();
        potbarTween.PlayReverse();
    }

    void IronWallBroken() {
        ironSurface.SetActive(false);
        ironDebrisP.SetActive(true);
        for (int i = 0; i < ironDebris.Length; i++) {
            // Index 0 gets a gentler push of 150 to 210 on each axis and a torque of 200 to 280.
            // Every other piece gets 240 to 570 sideways, 150 to 210 upward and a torque from -200
            // to 200.
            if (i > 0) {
                ironDebris[i].rigidbody2D.AddForce(new Vector2(Random.Range(8, 20), Random.Range(5, 8)) * 30);
                ironDebris[i].rigidbody2D.AddTorque(Random.Range(-5, 6) * 40);
            } else {
                ironDebris[i].rigidbody2D.AddForce(new Vector2(Random.Range(5, 8), Random.Range(5, 8)) * 30);
                ironDebris[i].rigidbody2D.AddTorque(Random.Range(5, 8) * 40);
            }
            MyTween.AlphaPlay(ironDebris[i], 1, 0, UITweener.Method.Linear, UITweener.Style.Once, 1);
            // Each piece is destroyed two seconds after the wall breaks.
            Destroy(ironDebris[i], 2f);
        }
    }
}
