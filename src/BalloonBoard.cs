/*
 * Drives a board hung from balloon hinge joints. When the player reaches the stop trigger, the
 * board's rotation tween ends and physics takes over. When the player reaches the brake trigger,
 * the car loses control and the board is pushed. A coroutine then releases the balloons one at a
 * time. Both triggers deactivate themselves on first contact, so each handler runs once. _baseCar
 * is set in the brake handler and read again at the end of the coroutine to hand control back.
 */
using UnityEngine;
using System.Collections;

public class BalloonBoard : MonoBehaviour 
{
    public GameObject m_Board; 

    public GameObject brakeTrigger;     //刹车区域触发器
    public GameObject stopTweenTrigger; //转停触发器    

    private BaseCar _baseCar;

    public GameObject obstacle;         //气球最低点障碍

    /// <summary>
    /// Released in array order, 0.2 s apart; each balloon object is destroyed 3 s after its joint
    /// is disabled.
    /// </summary>
    public HingeJoint2D[] _balloonsJoint;

    public int dropTime = 3;    //气球坠落时间
	
    void Start()
    {
        Collider2DEvent.Get(stopTweenTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            if (other.tag == "Player")
            {
                // Turning off the tween and the kinematic flag hands the board from scripted
                // rotation to the physics engine.
                stopTweenTrigger.SetActive(false);
                m_Board.rigidbody2D.isKinematic = false;
                m_Board.GetComponent<TweenRotation>().enabled = false;
            }
        };

        Collider2DEvent.Get(brakeTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            if (other.tag == "Player")
            {
                App.MgrAudio.Play("wind_4s", false, 1f, 1f);
                DinosaurAnimation._instance.DinosaurIdle();
                DinosaurAnimation._instance.DinosaurVeryHappy();

                brakeTrigger.SetActive(false);

                // Kept in the field because BalloonsFlyAway restores this car's control when it
                // finishes.
                _baseCar = other.GetComponent<BaseCar>();

                _baseCar._ControlState = BaseCar.ControlState.LoseControl;
                _baseCar._CarState = BaseCar.CarState.Brake;

                // 剪刀车特殊处理
                if(_baseCar.gameObject.name == "ShearsCar")
		        {
                    _baseCar.GetComponent<ShearsCar>().OnBrake();
                }
                    
                // 平板车外力解释
                m_Board.rigidbody2D.AddForce(Vector2.right * 4000 * (_baseCar.rigidbody2D.velocity.x + 5));

                // 关闭上方障碍
                obstacle.SetActive(false);

                // By now the board has been pushed by 4000 × (car x velocity + 5); e.g. a velocity
                // of 3 gives 32000 to the right, and a car moving left faster than 5 gives a
                // leftward push.
                StartCoroutine(BalloonsFlyAway());
            }
        };

    }

    /// <summary>
    /// 气球消失动画表现
    /// </summary>
    /// <returns></returns>
    private IEnumerator BalloonsFlyAway()
    {
        yield return new WaitForSeconds(dropTime);

        for (int i = 0; i < _balloonsJoint.Length; i++)
        {
            _balloonsJoint[i].enabled = false;
            App.MgrAudio.MultPlay("balloon_fly", 1f, 1f);
            Destroy(_balloonsJoint[i].gameObject, 3);

            // The sign of the rotation's z component picks the tilt direction; a balloon with z
            // exactly 0 gets no tween.
            if (_balloonsJoint[i].transform.localRotation.z > 0)
            {
                TweenRotation.Begin(_balloonsJoint[i].gameObject,2,Quaternion.Euler(0,0,0.1f));
            }
            else if (_balloonsJoint[i].transform.localRotation.z < 0)
            {
                TweenRotation.Begin(_balloonsJoint[i].gameObject, 2, Quaternion.Euler(0, 0, -0.1f));
            }
          
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(0.2f);
        App.MgrAudio.Play("wood-impact-metal-short", false, 1, 1);
        // Control comes back only after every joint is released plus a further 0.2 s.
        _baseCar._ControlState = BaseCar.ControlState.PlayerControl;
    }
}
