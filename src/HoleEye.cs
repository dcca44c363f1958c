/*
 * Makes one eye blink at random intervals. Blink waits 0.1 to 4 s, tweens the lids to y scales 2
 * and -2, sets them back to 0 after 0.1 s, and then restarts itself; EyeClose leaves the lids at 2
 * and -2 and stops the loop.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// 挂载在管道角落的眼球上，控制眩晕与正常的动作
/// </summary>
public class HoleEye : MonoBehaviour
{
    public GameObject upEyelid;
    public GameObject downEyelid;
    float n;
    void Start()
    {
        // Keeps the lid's original x scale, so every tween changes only y.
        n = upEyelid.transform.localScale.x;
    }
    public void EyeOpen()
    {
        // Started by name so that StopCoroutine with the same string can end the self-restarting
        // chain.
        StartCoroutine("Blink");
    }
    public void EyeClose()
    {
        TweenScale.Begin(upEyelid, 0.1f, new Vector3(n, 2, 1));
        TweenScale.Begin(downEyelid, 0.1f, new Vector3(n, -2, 1));
        StopCoroutine("Blink");
    }
    IEnumerator Blink()
    {
        yield return new WaitForSeconds(Random.Range(0.1f, 4));
        TweenScale.Begin(upEyelid, 0.1f, new Vector3(n, 2, 1));
        TweenScale.Begin(downEyelid, 0.1f, new Vector3(n, -2, 1));
        yield return new WaitForSeconds(0.1f);
        TweenScale.Begin(upEyelid, 0.1f, new Vector3(n, 0, 1));
        TweenScale.Begin(downEyelid, 0.1f, new Vector3(n, 0, 1));
        App.MgrAudio.MultPlay("eye_blink", 1, 1);
        yield return new WaitForSeconds(Random.Range(0.1f, 4));
        StartCoroutine("Blink");
    }
}
