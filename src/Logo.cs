/*
 * Splash scene that loads Title after 5.76 s, or at once on any key press, while a coroutine plays
 * a timed run of sounds. The key handler cancels the pending Invoke first, so Title is not loaded
 * a second time.
 */
using UnityEngine;
using System.Collections;
using Spine;

public class Logo : MonoBehaviour
{
    public SkeletonAnimation _sA;

    // Use this for initialization
    void Start()
    {
        Invoke("ToTitle", 5.76f);
        StartCoroutine(LogoAudio());
    }

    void ToTitle()
    {
        App.MgrLevel.Load("Title", 0f, LoadType.StreamFadeAsync);
    }

    void Update()
    {
        if (Input.anyKeyDown)
        {
            CancelInvoke("ToTitle");
            print("sda");
            ToTitle();
        }
    }

    private IEnumerator LogoAudio() 
    {
        App.MgrAudio.Play("tiles-appear", false, 1, 1);

        float value = 0;
        AudioSource audioS = App.MgrAudio.Play("engine_loop_low", true, 1, 1);
        
        // Volume climbs 0.1 every 0.1 s, about ten steps, to reach 1.
        while (value < 1)
        {
            value += 0.1f;
            audioS.volume = value;
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.7f);
        audioS.Stop();

        yield return new WaitForSeconds(0.1f);
        App.MgrAudio.Play("rocky_impact_2", false, 1, 1);

        yield return new WaitForSeconds(0.1f);
        App.MgrAudio.Play("rocks_break", false, 1, 1);

        yield return new WaitForSeconds(0.4f);
        audioS.Play();

        yield return new WaitForSeconds(1f);
        
        // value starts near 1 here, so stepping down 0.05 each 0.1 s fades out over about two
        // seconds.
        while (value > 0)
        {
            value -= 0.05f;
            audioS.volume = value;
            yield return new WaitForSeconds(0.1f);
        }
    }
}
