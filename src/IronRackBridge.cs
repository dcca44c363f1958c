/*
 * Makes each rack of an iron bridge collapse once the player stands on it, picking one of two
 * animation pairs at random. Start caches each rack's first child as its collider and its skeleton
 * animation, and IronRackDrop uses both by index.
 */
using UnityEngine;
using System.Collections;

public class IronRackBridge : MonoBehaviour {
    public GameObject[] ironRacks;
    private SkeletonAnimation[] ironrackAnim;
    private Transform[] ironRackCollider;

    void Start() {
        // Both caches are sized from ironRacks, and the child at index 0 of each rack is taken as
        // its collider.
        ironRackCollider = new Transform[ironRacks.Length];
        ironrackAnim = new SkeletonAnimation[ironRacks.Length];
        for (int i = 0; i < ironRackCollider.Length; i++) {
            ironRackCollider[i] = ironRacks[i].transform.GetChild(0);
            ironrackAnim[i] = ironRacks[i].GetComponent<SkeletonAnimation>();
        }
        // Handlers are wired only for indices 0 to 2, so ironRacks needs at least three entries.
        // Disabling the rack's collider on the first stay event keeps the drop from starting
        // again.
        Collider2DEvent.Get(ironRacks[0]).Event_TriggerStay2D += delegate(GameObject go, Collider2D other) {
            if (other.tag == "Player") {
                ironRacks[0].collider2D.enabled = false;
                StartCoroutine(IronRackDrop(0));
            }
        };
        Collider2DEvent.Get(ironRacks[1]).Event_TriggerStay2D += delegate(GameObject go, Collider2D other) {
            if (other.tag == "Player") {
                ironRacks[1].collider2D.enabled = false;
                StartCoroutine(IronRackDrop(1));
            }
        };
        Collider2DEvent.Get(ironRacks[2]).Event_TriggerStay2D += delegate(GameObject go, Collider2D other) {
            if (other.tag == "Player") {
                ironRacks[2].collider2D.enabled = false;
                StartCoroutine(IronRackDrop(2));
            }
        };
    }

    IEnumerator IronRackDrop(int rackNum) {
        App.MgrAudio.RandomPlay(new string[] { "metal_creak_1", "metal_creak_2", "metal_creak_3", "metal_creak_4" });
        // ran is 0 or 1. It picks the animation pair and the tilt and drop of the collider, and it
        // is kept for the second clip below.
        int ran = Random.Range(0, 2);
        if (ran == 0) {
            ironrackAnim[rackNum].state.SetAnimation(0, "1-1", false);
            ironRackCollider[rackNum].localRotation = Quaternion.Euler(0, 0, 1.65f);
            ironRackCollider[rackNum].localPosition -= new Vector3(0, 0.1f, 0);
        } else {
            ironrackAnim[rackNum].state.SetAnimation(0, "2-1", false);
            ironRackCollider[rackNum].localRotation = Quaternion.Euler(0, 0, -2.27f);
            ironRackCollider[rackNum].localPosition -= new Vector3(0, 0.15f, 0);
        }
        yield return new WaitForSeconds(1.7f);
        // After 1.7 seconds the collider child is switched off and the second clip of the same
        // pair plays. The rack is destroyed two seconds later.
        ironRackCollider[rackNum].gameObject.SetActive(false);
        if (ran == 0) {
            ironrackAnim[rackNum].state.SetAnimation(0, "1-2", false);
        } else {
            ironrackAnim[rackNum].state.SetAnimation(0, "2-2", false);
        }
        Destroy(ironRacks[rackNum], 2f);
    }
}
