/*
 * Runs the break sequence for one rock in the drill-car tunnel. A Player-tagged collider entering
 * this object's trigger fades in the glow circle and makes the rock clickable, and leaving fades
 * the circle out again. A click disables both colliders and, 0.3 s later, sends the stored
 * drillCar towards the rock with a working site chosen by _stoneSite. The three public coroutines
 * play the break for the upper, middle and lower rock. They read the damagedStones and otherStones
 * arrays that Start fills, so they must not run before Start.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// 隧道中的钻车钻岩石，这个脚本挂在岩石上
/// </summary>
public class DrillStone : MonoBehaviour
{
    /// <summary>
    /// 岩石位置
    /// </summary>
    public enum StoneSite
    {
        /// <summary>
        /// Each value selects one branch of the click handler's switch and the matching DrillCar
        /// working site; Middle also hides the Barrier child and arms the particle trigger.
        /// </summary>
        Above,
        Middle,
        Below,
    }
    /// <summary>
    /// 岩石位置
    /// </summary>
    public StoneSite _stoneSite = StoneSite.Above;
    /// <summary>
    /// 岩石本体
    /// </summary>
    public GameObject m_Stone;
    /// <summary>
    /// 损伤
    /// </summary>
    public GameObject flaw;
    /// <summary>
    /// 破损的石头
    /// </summary>
    public Transform damagedStoneP;
    /// <summary>
    /// 其他零部件
    /// </summary>
    public Transform otherStoneP;
    /// <summary>
    /// 破损石头的数组
    /// </summary>
    GameObject[] damagedStones;
    /// <summary>
    /// 其他零部件的数组
    /// </summary>
    GameObject[] otherStones;
    /// <summary>
    /// 钻车离岩石的距离
    /// </summary>
    public float dis;
    /// <summary>
    /// 点击石头出现的光圈
    /// </summary>
    public GameObject lightCircle;
    /// <summary>
    /// Set from the Player collider that last entered the scan trigger. The click handler can rely
    /// on it because the rock collider is only enabled after such an entry.
    /// </summary>
    DrillCar drillCar;
    /// <summary>
    /// 挂载粒子系统的碰撞器
    /// </summary>
    public GameObject stoneParticleTrigger;
    /// <summary>
    /// 岩石掉落时的粒子效果
    /// </summary>
    public ParticleSystem _stoneParticle;
    /// <summary>
    /// 宝石父物体
    /// </summary>
    public Transform gemstoneP;
    /// <summary>
    /// 宝石的数组
    /// </summary>
    GameObject[] gemstones;
    /// <summary>
    /// 矿车
    /// </summary>
    public MineCar _mineCar;
    /// <summary>
    /// 水帘动画（针对下方石头）
    /// </summary>
    public SkeletonAnimation dropWater;
    /// <summary>
    /// 碎石粒子
    /// </summary>
    public ParticleSystem damagedParticle;


    void Start()
    {
        // Caches the direct children in index order; the break coroutines address pieces by index,
        // so child order decides which piece gets which treatment.
        damagedStones = new GameObject[damagedStoneP.childCount];
        for (int i = 0; i < damagedStones.Length; i++)
        {
            damagedStones[i] = damagedStoneP.GetChild(i).gameObject;
        }
        otherStones = new GameObject[otherStoneP.childCount];
        for (int i = 0; i < otherStones.Length; i++)
        {
            otherStones[i] = otherStoneP.GetChild(i).gameObject;
        }
        //钻车扫描范围
        Collider2DEvent.Get(gameObject).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            // Only Player-tagged colliders count, and enabling the rock collider here means a
            // click can only register while the car is in range.
            if (other.tag == "Player")
            {
                TweenAlpha.Begin(lightCircle, 1, 1);
                drillCar = other.GetComponent<DrillCar>();
                m_Stone.collider2D.enabled = true;
            }
        };
        // Leaving range fades the circle out and turns the rock collider off again, so the rock
        // can no longer be clicked.
        Collider2DEvent.Get(gameObject).Event_TriggerExit2D += delegate(GameObject go, Collider2D other)
        {
            if (other.tag == "Player")
            {
                TweenAlpha.Begin(lightCircle, 1, 0);
                m_Stone.collider2D.enabled = false;
            }
        };
        // Reacts to a collider named Nail by disabling itself, so the falling-rock particles start
        // once per arming; the Middle branch and BelowStoneBroken re-enable it.
        Collider2DEvent.Get(stoneParticleTrigger).Event_TriggerEnter2D += delegate(GameObject go, Collider2D other)
        {
            if (other.name == "Nail")
            {
                stoneParticleTrigger.collider2D.enabled = false;
                _stoneParticle.Play();
            }
        };
        //点击按钮后，钻车靠近岩石，岩石顶部播放粒子效果
        UIEventListener.Get(m_Stone).onClick += delegate(GameObject go)
            {
                App.MgrAudio.Play("touch_blinking", false, 1, 1);
                DinosaurAnimation._instance.DinosaurHappy();
                // Both colliders are switched off so the rock cannot be clicked twice or re-armed
                // by another scan entry while the car works.
                m_Stone.collider2D.enabled = false;
                App.MgrTool.TweenPress(m_Stone, 0.2f, 1.2f);
                gameObject.collider2D.enabled = false;
                TweenAlpha.Begin(lightCircle, 1, 0);
                // The target x is the rock's x minus dis; for example, a rock at x 10 with dis 3
                // sends the car to x 7.
                App.MgrTool.YieldMethod(0.3f, () =>
                {
                    switch (_stoneSite)
                    {
                        case StoneSite.Above:
                            drillCar.CarDrillWork(gameObject, transform.position.x - dis, DrillCar.WorkingSite.DrillAbove);
                            break;
                        case StoneSite.Middle:
                            drillCar.CarDrillWork(gameObject, transform.position.x - dis, DrillCar.WorkingSite.DrillMiddle);
                            // Needs a direct child named Barrier, because the result of Find is
                            // used without a check.
                            transform.Find("Barrier").gameObject.SetActive(false);
                            stoneParticleTrigger.collider2D.enabled = true;
                            break;
                        case StoneSite.Below:
                            drillCar.CarDrillWork(gameObject, transform.position.x - dis, DrillCar.WorkingSite.DrillBelow);
                            break;
                    }

                });
            };
    }
    /// <summary>
    /// Shows the crack, hides the rock after 0.5 s, and drops the debris by making the pieces'
    /// bodies dynamic. It then hands the gems over for clicking and sends the mine car off. The
    /// object is destroyed about 8 s after start, or 8.2 s with the water animation.
    /// </summary>
    public IEnumerator AboveStoneBroken()
    {
        TweenAlpha.Begin(flaw, 0.1f, 1);
        App.MgrAudio.Play("rock_crack", false, 1, 1);
        yield return new WaitForSeconds(0.5f);
        m_Stone.SetActive(false);
        _stoneParticle.Stop();
        string[] audioName = { "rocks_down_1", "rocks_down_2" };
        App.MgrAudio.RandomPlay(audioName, false);
        if (dropWater != null)
        {
            dropWater.state.SetAnimation(0, "animation2", false);
            yield return new WaitForSeconds(0.2f);
            App.MgrAudio.Play("water-splash_out", false, 1, 1);
        }
        #region 小石头下落到矿车的底部
        for (int i = 0; i < damagedStones.Length; i++)
        {
            damagedStones[i].rigidbody2D.isKinematic = false;
        }
        yield return new WaitForSeconds(0.2f);
        // Needs at least two entries in otherStones; the two are released 0.2 s apart so they fall
        // one after the other.
        otherStones[0].rigidbody2D.isKinematic = false;
        yield return new WaitForSeconds(0.2f);
        otherStones[1].rigidbody2D.isKinematic = false;
        #endregion
        yield return new WaitForSeconds(0.1f);
        #region 宝石移动到矿车顶部
        if (gemstoneP != null)
        {
            gemstones = new GameObject[gemstoneP.childCount];
            for (int i = 0; i < gemstones.Length; i++)
            {
                gemstones[i] = gemstoneP.GetChild(i).gameObject;
                gemstones[i].GetComponent<GemItem>().GemCanClick();
                // Collisions between each gem and every debris piece are ignored, so the falling
                // rubble does not knock the gems about.
                for (int j = 0; j < otherStones.Length; j++)
                {
                    Physics2D.IgnoreCollision(gemstones[i].collider2D, otherStones[j].collider2D);
                }
                for (int j = 0; j < damagedStones.Length; j++)
                {
                    Physics2D.IgnoreCollision(gemstones[i].collider2D, damagedStones[j].collider2D);
                }
            }
            // Unparenting keeps the gems in the scene when this object is destroyed at the end.
            gemstoneP.parent = null;
        }
        #endregion
        yield return new WaitForSeconds(2);
        if (_mineCar != null)
        {
            // Reparenting the debris makes it leave with the mine car and survive the Destroy
            // below; without a mine car, the debris is destroyed together with this object.
            otherStoneP.parent = _mineCar.transform;
            damagedStoneP.parent = _mineCar.transform;
            _mineCar.MineCarLeave();
        }
        yield return new WaitForSeconds(5);
        Destroy(gameObject);
    }
    /// <summary>
    /// Opens like the upper break, but releases every piece and lets them fall for 2 s. It then
    /// fades all pieces out over 1 s and destroys the object 3.7 s after start (0.5 + 0.2 + 2 + 1).
    /// </summary>
    public IEnumerator MiddleStoneBroken()
    {
        TweenAlpha.Begin(flaw, 0.1f, 1);
        App.MgrAudio.Play("rock_crack", false, 1, 1);
        yield return new WaitForSeconds(0.5f);
        m_Stone.SetActive(false);
        _stoneParticle.Stop();
        string[] audioName = { "rocks_down_1", "rocks_down_2" };
        App.MgrAudio.RandomPlay(audioName, false);
        for (int i = 0; i < damagedStones.Length; i++)
        {
            damagedStones[i].rigidbody2D.isKinematic = false;
        }
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < otherStones.Length; i++)
        {
            otherStones[i].rigidbody2D.isKinematic = false;
        }
        yield return new WaitForSeconds(2);
        for (int i = 0; i < damagedStones.Length; i++)
        {
            TweenAlpha.Begin(damagedStones[i].gameObject, 1, 0);
        }
        for (int i = 0; i < otherStones.Length; i++)
        {
            TweenAlpha.Begin(otherStones[i], 1, 0);
        }
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
    /// <summary>
    /// Raises the rock, the other-parts renderer and each broken piece by 30 sorting steps so they
    /// draw in front. It then plays the crack animation after 2 s, swaps the rock for the broken
    /// pieces and pushes them apart. Finally it launches the gem parent upward and makes it
    /// clickable, and unlike the other two breaks it leaves this object in place.
    /// </summary>
    public IEnumerator BelowStoneBroken()
    {
        #region 调整显示层级，使碎石零件显示在其他零件的前面
        stoneParticleTrigger.collider2D.enabled = true;
        m_Stone.GetComponent<SpriteRenderer>().sortingOrder += 30;
        gemstoneP.gameObject.SetActive(true);
        otherStoneP.GetComponent<SpriteRenderer>().sortingOrder += 30;
        for (int i = 0; i < damagedStones.Length; i++)
        {
            damagedStones[i].GetComponent<SpriteRenderer>().sortingOrder += 30;
        }
        #endregion
        yield return new WaitForSeconds(2);
        flaw.GetComponent<Animator>().enabled = true;
        App.MgrAudio.Play("rock_creak_2", false, 1, 1);
        yield return new WaitForSeconds(0.4f);
        _stoneParticle.Stop();
        flaw.SetActive(false);
        for (int i = 0; i < damagedStones.Length; i++)
        {
            // The pieces are shown 0.1 s before the rock is hidden, so there is no moment when
            // neither is visible.
            damagedStones[i].SetActive(true);
        }
        yield return new WaitForSeconds(0.1f);
        m_Stone.SetActive(false);
        damagedParticle.Play();
        for (int i = 0; i < damagedStones.Length; i++)
        {
            damagedStones[i].rigidbody2D.isKinematic = false;
        }
        // Indexes 0 to 2 are used directly, so damagedStoneP needs at least three children.
        damagedStones[0].rigidbody2D.AddTorque(Random.Range(5, 1) * 10);
        damagedStones[1].rigidbody2D.AddTorque(Random.Range(-5, -1) * 10);
        // Integer Random.Range excludes its maximum, so piece 0 gets an x force from -80 to -149
        // and a y force from 300 to 390 in steps of 10. Piece 1 mirrors this on x, and piece 2
        // gets 50 to 79 on x and 400 to 490 on y.
        damagedStones[0].rigidbody2D.AddForce(new Vector2(-Random.Range(80, 150), Random.Range(30, 40) * 10));
        damagedStones[1].rigidbody2D.AddForce(new Vector2(Random.Range(80, 150), Random.Range(30, 40) * 10));
        damagedStones[2].rigidbody2D.AddForce(new Vector2(Random.Range(50, 80), Random.Range(40, 50) * 10));

        yield return new WaitForSeconds(0.2f);
        // Lowering by the same 30 returns the other-parts renderer to its original order, while
        // the broken pieces stay raised until they are destroyed.
        otherStoneP.GetComponent<SpriteRenderer>().sortingOrder -= 30;
        yield return new WaitForSeconds(0.3f);
        for (int i = 0; i < damagedStones.Length; i++)
        {
            TweenAlpha.Begin(damagedStones[i].gameObject, 1, 0);
            // Each piece fades over 1 s and is destroyed after that same second.
            Destroy(damagedStones[i], 1);
        }
        // The gem parent needs a Rigidbody2D, a Collider2D and a Collection component; it was
        // activated at the start of this coroutine.
        gemstoneP.rigidbody2D.isKinematic = false;
        gemstoneP.collider2D.enabled = true;
        gemstoneP.rigidbody2D.AddForce(Vector2.up * 300);
        gemstoneP.GetComponent<Collection>().glitter.SetActive(true);
        App.MgrAudio.Play("item_jump", false, 1, 1);
        ClickGemstone();
    }
    /// <summary>
    /// Registers the gem parent's click handler. The collect move runs as a coroutine on this
    /// component, which BelowStoneBroken does not destroy.
    /// </summary>
    private void ClickGemstone()
    {
        App.MgrAudio.Play("item_click_3", false, 1.0f, 1.0f);
        UIEventListener.Get(gemstoneP.gameObject).onClick += delegate(GameObject go)
            {
                App.MgrTool.TweenPress(gemstoneP.gameObject, 0.2f, 1.2f);
                StartCoroutine(gemstoneP.GetComponent<Collection>().CollectionMove());
                DinosaurAnimation._instance.DinosaurHappy();
            };
    }
}
