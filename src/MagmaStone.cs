/*
 * Plays a volcano eruption whenever the player touches this stone, then makes the dinosaur nervous
 * shortly after.
 */
using UnityEngine;
using System;

public class MagmaStone : MonoBehaviour {
    public Animator anim;
    private static Action op;

    void Start() {
        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other) {
            if (other.tag == "Player") {
                // The collider stays off for three seconds, so the eruption repeats at most once
                // per three seconds. Play with time 0 restarts the clip from its start.
                gameObject.collider2D.enabled = false;
                //火山爆发
                anim.Play("MagmaAnimation",-1,0);
                App.MgrAudio.MultPlay("cartoon_volcano");
                App.MgrTool.YieldMethod(0.2f, delegate() {
                    DinosaurAnimation._instance.DinosaurNervous();
                });
                App.MgrTool.YieldMethod(3f, delegate() {
                    gameObject.collider2D.enabled = true;
                });
            }
        };
    }

}
