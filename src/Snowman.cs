/*
 * SnowmanShow, run as a coroutine by its caller, hides the snow body and shows the animated
 * snowman. It plays one animation once, queues a looping one, and after 2 s makes the snowman
 * clickable. Each click replays a one-shot animation back into the loop. canClick then locks out
 * clicks for 1 s.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class Snowman : MonoBehaviour
{
    public SkeletonAnimation snowmanAnim;
    public GameObject snowBody;

    private bool canClick;

    
    public IEnumerator SnowmanShow()
    {
        App.MgrAudio.Play("idea_2", false, 1, 1f);
        snowBody.SetActive(false);
        snowmanAnim.gameObject.SetActive(true);
        snowmanAnim.state.SetAnimation(0, "chuxian", false);
        snowmanAnim.state.AddAnimation(0, "daiji", true, 0);
        DinosaurAnimation._instance.DinosaurVeryHappy();
        yield return new WaitForSeconds(2f);

        canClick = true;
        // Each call adds another onClick handler, so SnowmanShow is expected to run once per
        // snowman.
        CanClickSnowman();
    }

    void CanClickSnowman()
    {
        UIEventListener.Get(snowmanAnim.gameObject).onClick += delegate(GameObject oo) 
        {
            if (canClick)
            {
                App.MgrAudio.MultPlay("idea_1", 1, 1f);

                snowmanAnim.state.SetAnimation(0, "dianji", false);
                snowmanAnim.state.AddAnimation(0, "daiji", true, 0);

                canClick = false;
                // Clicks reopen after 1 s, which rate-limits the click animation and sound.
                App.MgrTool.YieldMethod(1, delegate { canClick = true; });
            }
        };
    }
}
