/*
 * Starts blinking on every listed eye when a Player-tagged collider enters this trigger, and
 * closes them all when it leaves.
 */
using UnityEngine;
/// <summary>
/// 管理管道里角落的眼球
/// </summary>
public class HoleEyeManage : MonoBehaviour
{
    public HoleEye[] _holeeye;
    void Start()
    {
        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.tag == "Player")
            {
                for (int i = 0; i < _holeeye.Length; i++)
                {
                    _holeeye[i].EyeOpen();
                }
            }
        };
        Collider2DEvent.Get(gameObject).Event_TriggerExit2D += delegate(GameObject go, Collider2D other)
        {
            if (other.tag == "Player")
            {
                for (int i = 0; i < _holeeye.Length; i++)
                {
                    _holeeye[i].EyeClose();
                }
            }
        };
    }
}
