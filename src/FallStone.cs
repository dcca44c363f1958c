/*
 * Drops a set of rocks when the player arrives. The first Player-tagged entry disables the
 * trigger, releases each rock in turn and makes the dinosaur nervous 1 s later, and each rock
 * moves to sorting order 38 when it touches Water.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// 掉落的石头，挂在顶部的石头上
/// </summary>
public class FallStone : MonoBehaviour
{
    public GameObject[] stones;

    void Start()
    {
        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.tag == "Player")
            {
                // Disabling the trigger first stops a second entry from restarting the fall.
                gameObject.collider2D.enabled = false;
                StartCoroutine(StonesFalling());
                App.MgrTool.YieldMethod(1, () =>
                    {
                        DinosaurAnimation._instance.DinosaurNervous();
                    });
            }
        };
        for (int i = 0; i < stones.Length; i++)
        {
            // The local copy gives each handler its own rock; capturing i would leave every
            // handler on the final index.
            GameObject stone = stones[i];
            Collider2DEvent.Get(stone).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
            {
                if (other.tag == "Water")
                {
                    stone.GetComponent<SpriteRenderer>().sortingOrder = 38;
                }
            };
        }
    }

    private IEnumerator StonesFalling()
    {
        // Rocks become dynamic 0.5 s apart, with the creak sound on even indexes only; for
        // example, four rocks release at 0, 0.5, 1 and 1.5 s, and the object is destroyed at 7 s.
        for (int i = 0; i < stones.Length; i++)
        {
            stones[i].rigidbody2D.isKinematic = false;
            if (i % 2 == 0)
            {
                App.MgrAudio.MultPlay("rock_creak_2", 1, 1);
            }
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(5);
        Destroy(gameObject);
    }
}
