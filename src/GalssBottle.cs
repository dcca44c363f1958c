/*
 * Breakable prop struck by the hammer car. When the Player enters the right trigger, all three
 * approach triggers are switched off, the hammer trigger is enabled and the car's hammer rush
 * starts. When an object named Hammer enters the hammer trigger, three bottles or stones break
 * 0.06 s apart, depending on _propState. Two seconds later, the gem items are reparented under
 * gemstones and made clickable. BottleBroken swaps a surface for its substitute, scatters and
 * fades the debris, and destroys the substitute after 3 s.
 */
using UnityEngine;
using System.Collections;

public class GalssBottle : HammerEvent {
    public PropState _propState;

    public Bottle[] _bottles;
    public GameObject hammerTrigger;
    public GameObject gemstones;
    public GameObject[] gemItems;
    public ParticleSystem[] stonePS;

    // Use this for initialization
    void Start () {
        HammerTriggerEvent();

        Collider2DEvent.Get(RightTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if(other.tag == "Player") {
                // Turning off the approach triggers keeps the rush from starting again.
                LeftTrigger.SetActive(false);
                MiddleTrigger.SetActive(false);
                RightTrigger.SetActive(false);
                hammerTrigger.SetActive(true);
                StartCoroutine(_hammerCar.HammerRushingOut());
            }
        };

        Collider2DEvent.Get(hammerTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            // The hammer is matched by object name, not by tag.
            if(other.name == "Hammer") {
                // The trigger is disabled first so that only one break sequence starts.
                hammerTrigger.SetActive(false);
                if(_propState == PropState.Bottle)
                    StartCoroutine(BottlesBroken());
                else
                    StartCoroutine(StonesBroken());
            }
        };
    }

    IEnumerator BottlesBroken() {
        // Torque falls from bottle to bottle: 2000–3900, then 1000–2900, then 500–1400. Exactly
        // indices 0 to 2 are used, so _bottles needs at least three entries.
        _bottles[0].bottle.rigidbody2D.AddTorque(Random.Range(20, 40) * 100);
        BottleBroken(0);

        yield return new WaitForSeconds(0.06f);

        _bottles[1].bottle.rigidbody2D.AddTorque(Random.Range(10, 30) * 100);
        BottleBroken(1);

        yield return new WaitForSeconds(0.06f);

        _bottles[2].bottle.rigidbody2D.AddTorque(Random.Range(5, 15) * 100);
        BottleBroken(2);

        yield return new WaitForSeconds(2f);

        for(int i = 0; i < gemItems.Length; i++) {
            gemItems[i].transform.SetParent(gemstones.transform);
            gemItems[i].GetComponent<GemItem>().GemCanClick();
        }
    }

    IEnumerator StonesBroken() {
        // Unlike the bottles, the stones wait before the first break. They are pushed with forces
        // of (3500,1500), (2500,1000) and (1500,500), each with its own particle effect from
        // stonePS.
        yield return new WaitForSeconds(0.06f);

        _bottles[0].bottle.rigidbody2D.AddForce(new Vector2(35, 15) * 100);
        BottleBroken(0);
        stonePS[0].Play();

        yield return new WaitForSeconds(0.06f);

        _bottles[1].bottle.rigidbody2D.AddForce(new Vector2(25, 10) * 100);
        BottleBroken(1);
        stonePS[1].Play();

        yield return new WaitForSeconds(0.06f);

        _bottles[2].bottle.rigidbody2D.AddForce(new Vector2(15, 5) * 100);
        BottleBroken(2);
        stonePS[2].Play();

        yield return new WaitForSeconds(2f);

        for(int i = 0; i < gemItems.Length; i++) {
            gemItems[i].transform.SetParent(gemstones.transform);
            gemItems[i].GetComponent<GemItem>().GemCanClick();
        }
    }

    void BottleBroken(int num) {
        // Sound plays only for even indices, so the three breaks at 0, 1 and 2 produce two sounds.
        // An object named GlassBottle gets glass sounds; any other name gets a rock hit.
        if(num % 2 == 0) {
            if(gameObject.name == "GlassBottle") {
                string[] names = new string[] { "breaking_bottle_1", "breaking_bottle_2" };
                App.MgrAudio.MultPlay(names[Random.Range(0, 2)]);
            } else
                App.MgrAudio.MultPlay("rock_hit_2");
        }

        _bottles[num].bottleSurface.SetActive(false);
        _bottles[num].bottleSubstitute.SetActive(true);

        if(_propState == PropState.Bottle)
            _bottles[num].bottleSubstitute.transform.GetChild(0).SetParent(_bottles[num].bottle.transform);

        _bottles[num].bottleSubstitute.transform.SetParent(transform);
        for(int i = 0; i < _bottles[num].bottleDebris.Length; i++) {
            // Each debris piece gets a torque of -200 to 200 and a force of x 0–270 and y 150–420.
            // It then fades from alpha 1 to 0 over 2 seconds.
            _bottles[num].bottleDebris[i].rigidbody2D.AddTorque(Random.Range(-5, 6) * 40);
            _bottles[num].bottleDebris[i].rigidbody2D.AddForce(new Vector2(Random.Range(0, 10), Random.Range(5, 15)) * 30);
            MyTween.AlphaPlay(_bottles[num].bottleDebris[i], 1, 0, UITweener.Method.Linear, UITweener.Style.Once, 2);
        }

        // The 3-second delay lets the 2-second debris fade finish first.
        Destroy(_bottles[num].bottleSubstitute, 3);
    }
}
