/*
 * Lights the scene once: the first Player-tagged entry disables this trigger, fades the light to
 * alpha 0.5, tints the lamp white and plays the switch sound.
 */
using UnityEngine;
/// <summary>
/// 打开灯照亮场景
/// </summary>
public class LightOpen : MonoBehaviour
{
    public GameObject light;
    public GameObject lamp;
    void Start()
    {
        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
            {
                if (other.tag == "Player")
                {
                    gameObject.collider2D.enabled = false;
                    TweenAlpha.Begin(light, 0.1f, 0.5f);
                    TweenColor.Begin(lamp, 0.1f, new Color(1, 1, 1, 1));
                    App.MgrAudio.MultPlay("light_on", 1, 1);
                }
            };
    }
}
