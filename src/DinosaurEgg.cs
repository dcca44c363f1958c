/*
 * Spine egg that loops an idle animation with a randomly chosen skin. When the Player touches it,
 * the dinosaur turns nervous and the egg plays a timed poke-and-retract sequence. At the end, the
 * linked TreasureItem starts flying into the car.
 */
using UnityEngine;
using System.Collections;

public class DinosaurEgg : MonoBehaviour {
    public SkeletonAnimation skeAnim;
    public TreasureItem _Ttem;

    // Use this for initialization
    void Start () {
        // The integer Random.Range excludes its upper bound, so the skin name is "1", "2" or "3".
        skeAnim.skeleton.SetSkin((Random.Range(1, 4)).ToString());
        DinosaurEggIdle();
        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if(other.tag == "Player") {
                DinosaurAnimation._instance.DinosaurNervous();

                // Disabling the collider lets this sequence run only once.
                gameObject.collider2D.enabled = false;
                StartCoroutine(DinosaurEggMove());
            }
        };
    }

    private void DinosaurEggIdle() {
        skeAnim.state.SetAnimation(0, "dandandaiji", true);
        // Every 4 seconds, starting after 4 seconds, the feedback animation plays once and then
        // the looping idle resumes.
        InvokeRepeating("DinosaurEggOtherIdle", 4f, 4f);
    }

    private void DinosaurEggOtherIdle() {
        skeAnim.state.SetAnimation(0, "dianjifankui", false);
        skeAnim.state.AddAnimation(0, "dandandaiji", true, 0);
    }

    IEnumerator DinosaurEggMove() {
        // Stops the periodic idle so it cannot override the poke sequence.
        CancelInvoke("DinosaurEggOtherIdle");
        // Picks "poke1" or "poke2".
        skeAnim.state.SetAnimation(0, "poke" + Random.Range(1, 3), false);
        skeAnim.state.AddAnimation(0, "konglongdaiji1", true, 0);
        App.MgrAudio.Play("opening_mouth", false, 1f, 1f);

        // The three waits add up to 1.2 + 2.66 + 0.5 = 4.36 seconds before the treasure moves.
        yield return new WaitForSeconds(1.2f);

        skeAnim.state.SetAnimation(0, "konglongdaiji3", false);
        skeAnim.state.AddAnimation(0, "konglongdaiji2", false, 0);

        yield return new WaitForSeconds(2.66f);

        skeAnim.state.SetAnimation(0, "suohui", false);

        yield return new WaitForSeconds(0.5f);

        StartCoroutine(_Ttem.TreasureItemMove());
    }
}
