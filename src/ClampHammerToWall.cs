/*
 * Breaks a stone wall when an object named Hammer enters its trigger. The trigger is switched off,
 * every stone becomes dynamic and is flung, and the border is hidden; the stones are faded and
 * destroyed later.
 */
using UnityEngine;

public class ClampHammerToWall : MonoBehaviour
{
    public GameObject m_hammer;
    public GameObject stonesP;
    public GameObject[] stones;
    public GameObject border;
    void Start()
    {
        Collider2DEvent.Get(stonesP).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.name=="Hammer")
            {
                App.MgrAudio.Play("rock_hit_1", false, 1f, 1f);
                stonesP.collider2D.enabled = false;
                foreach (GameObject stone in stones)
                {
                    stone.rigidbody2D.isKinematic = false;
                    // The integer ranges give a torque of -50 to -10 and, below, a force with x
                    // from 150 to 290 and y from 100 to 190.
                    stone.rigidbody2D.AddTorque( Random.Range(-5, 0)* 10);
                }
                for (int i = 0; i < stones.Length ; i++)
                {
                    stones[i].rigidbody2D.AddForce(new Vector2(Random.Range(15, 30) * 10, Random.Range(10, 20) * 10));
                }
                App.MgrAudio.Play("rock_hit_2", false, 1f, 1f);
                DinosaurAnimation._instance.DinosaurVeryHappy();//小恐龙  开心
                App.MgrTool.YieldMethod(1f, StonesDisappear);
                border.SetActive(false);
            }
        };
    }
    void StonesDisappear()
    {
        for (int i = 0 ; i < stones.Length ; i++)
        {
            TweenAlpha.Begin(stones[i], 1f, 0f);
            // The fade and the destruction both take one second, so each stone is removed as it
            // reaches zero alpha.
            Destroy(stones[i].gameObject,1f);
        }
    }
}
