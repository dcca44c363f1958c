/*
 * Every 5 s, starting after 5 s, the emission rate steps by 5 up to 95 or more, then down to 5 or
 * less, then up again, so snowfall swells and thins in a cycle.
 */
using UnityEngine;

public class SnowManage : MonoBehaviour
{
    private ParticleSystem _snowPS;

    private bool snowAdd = true;

    void Start()
    {
        _snowPS = GetComponent<ParticleSystem>();

        InvokeRepeating("SnowRate", 5, 5);
    }

    /// <summary>
    /// 控制雪花飘落效果
    /// </summary>
    private void SnowRate()
    {
        if (snowAdd)
        {
            // At either end the step only flips direction and leaves the rate as it is for that
            // tick.
            if (_snowPS.emissionRate >= 95)
                snowAdd = false;
            else
                _snowPS.emissionRate += 5;           
        }
        else
        {
            if (_snowPS.emissionRate <= 5)
                snowAdd = true;
            else
                _snowPS.emissionRate -= 5; 
        }
    }
}
