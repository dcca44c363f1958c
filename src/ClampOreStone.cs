/*
 * Breaks an ore stone when StoneBroken runs as a coroutine. Rubble and gems appear, the gems move
 * to gemPar with a random push and become clickable, and the stone hides itself. After 0.9 s the
 * rubble moves under rubPar, is tweened and destroyed, and the stone object itself is destroyed
 * 2.9 s after the start.
 */
using UnityEngine;
using System.Collections;

public class ClampOreStone : MonoBehaviour {
    public GameObject[] rubbles;
    public GameObject[] gems;
    public IEnumerator StoneBroken(Transform rubPar,Transform gemPar)
    {
        App.MgrAudio.Play("rock_crack", false, 1f, 1f);// 矿石碎裂
        for (int i = 0; i < rubbles.Length; i++)
        {
            rubbles[i].SetActive(true);
        }
        for (int i = 0; i < gems.Length; i++)
        {
            gems[i].SetActive(true);
            gems[i].transform.SetParent(gemPar);//  在 宝石项目里 处理了
            // The integer ranges give a force with x from -500 to 400 and y from -50 to 40.
            gems[i].rigidbody2D.AddForce(new Vector2(Random.Range(-5,5)*100,Random.Range(-5,5)*10));
            gems[i].GetComponent<GemItem>().GemCanClick();
        }
        gameObject.rigidbody2D.isKinematic = true;
        gameObject.collider2D.enabled = false;
        gameObject.GetComponent<SpriteRenderer>().enabled = false;

        yield return new WaitForSeconds(.9f);
        for (int i = 0; i < rubbles.Length; i++)
        {
            rubbles[i].transform.SetParent(rubPar);
            rubbles[i].rigidbody2D.isKinematic = true;
            MyTween.PositionPlay(rubbles[i], 0.5f, Vector2.zero, UITweener.Method.EaseIn, UITweener.Style.Once,UnityEngine.Random.Range(0,.9f));
            Destroy(rubbles[i], 1.5f);
        }
        yield return new WaitForSeconds(.2f);
        App.MgrAudio.Play("machine_suck_2", false, 1f, 1f);// 机械抽气-  关着门，  东西 上来了 ，，
        yield return new WaitForSeconds(1.8f);
        Destroy(gameObject);
    }
}
