/*
 * Runs two finger-tip hints in order. The first shows at Start. ChangeToFinger2 shows the second
 * only once, guarded by isChange. Finger2Destroy hides the second and destroys this object 0.4 s
 * later. Each destroy method returns early if its FingerTipClick no longer exists.
 */
using UnityEngine;

public class TwoFingerTip : MonoBehaviour 
{
    public FingerTipClick _FTC1;
    public FingerTipClick _FTC2;

    private bool isChange = false;//标记FTC1已消失
    
	void Start () 
    {
        StartCoroutine(_FTC1.FingerTipShow(0));
    }

    /// <summary>
    /// 消毁手指1  调用 
    /// </summary>
    public void Finger1Destroy()
    {
        if (!_FTC1)
            return;
        _FTC1.FingerTipDisapperar();
    }

    /// <summary>
    /// 显示手指2， 调用
    /// </summary>
    public void ChangeToFinger2()
    {
        if (isChange)
            return;
        isChange = true;
        StartCoroutine(_FTC2.FingerTipShow(0.2f));
    }

    /// <summary>
    /// 消毁手指2 调用
    /// </summary>
    public void Finger2Destroy()
    {
        if (!_FTC2)
            return;
        _FTC2.FingerTipDisapperar();

        // The 0.4 s delay leaves time for the hint to hide before this object goes.
        Destroy(this.gameObject, 0.4f);
    }
}
