/*
 * Makes an item clickable for the clamp car. A click in player control freezes and unparents the
 * item and starts the car's fetch coroutine with its distance. The car later calls
 * ChangeObjectOrde to restack the item and BecomeToPocketObject, which sets the label to None so
 * further clicks are ignored.
 */
using UnityEngine;

public class ClampObject : MonoBehaviour
{
    private ClampCar _clampCar;
    public TwoFingerTip _TFT;
    public FingerTipClick _FTC;
    public ClampObjectLable _clampObjectLable = ClampObjectLable.FrozenGem;

    /// <summary>
    /// Passed as the car's stop offset: the car halts this many units to the left of the item.
    /// </summary>
    public int distance = 6;//物品 离车 的 距离
	void Start ()
    {
        if (_FTC)
        {
            StartCoroutine(_FTC.FingerTipShow(0f));
        }
        _clampCar = GameObject.FindGameObjectWithTag("Player").GetComponent<ClampCar>();
        UIEventListener.Get(gameObject).onClick += delegate
        {
            if (_clampCar._ControlState != BaseCar.ControlState.PlayerControl ||
                _clampObjectLable == ClampObjectLable.None)
            {
                return;
            }
            App.MgrTool.TweenShake(gameObject, 0f);
            // The item is made kinematic before the fetch, so it stays where it was clicked until
            // the paw takes it.
            gameObject.rigidbody2D.isKinematic = true;
            transform.SetParent(null);
            StartCoroutine(_clampCar.GetTargetObjectPosition(gameObject, distance));
            if (_TFT)
            {
                _TFT.Finger1Destroy();
            }
            if (_FTC)
            {
                _FTC.FingerTipDisapperar();
            }
            if (_clampObjectLable == ClampObjectLable.SnowHead)
            {
                App.MgrAudio.Play("touch-object", false, 1f, 1f);// 装配 / 对位娃娃
            }
            if (_clampObjectLable == ClampObjectLable.Hammer)
            {
                App.MgrAudio.Play("stone_hit", false, 1f, 1f);// 敲石头捡宝石
            }
            else
            {
                App.MgrAudio.Play("touch_blinking", false, 1f, 1f);// 点击物品 - 消消乐
            }
        };
	}

    public void ChangeObjectOrde(int n)//吸上去了 顺序 错位、、
    {
        gameObject.GetComponent<SpriteRenderer>().sortingOrder = n;
        if (_clampObjectLable == ClampObjectLable.FrozenGem)
        {
            // A frozen gem's first child draws one order below the gem, for example 56 when the
            // gem gets 57.
            transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = n-1;
        }
        if (_TFT)
        {
            _TFT.ChangeToFinger2();
        }
    }

    public void BecomeToPocketObject()
    {
        gameObject.layer = 31;
        if (_clampObjectLable == ClampObjectLable.FrozenGem)
        {
            transform.GetChild(0).gameObject.layer = 31;
        }
        _clampObjectLable = ClampObjectLable.None;
    }
}
