/*
 * Runs a stone-crushing machine. When the player's car enters the work trigger facing right, it
 * starts working and the intake effects start. Each rolling stone that enters the count trigger
 * adds to a counter, and each one that leaves takes one away. When the counter reaches stoneNum,
 * both triggers are switched off and the coroutine chosen by the mode plays the crushing sequence,
 * which ends in crushed stones, gems or the mine car leaving. The count and the player's car are
 * shared by all trigger handlers, and the count handler relies on the work trigger having already
 * stored the car.
 */
using UnityEngine;
using System.Collections;

//推石机
public class PushStoneCrushing : MonoBehaviour 
{
    /// <summary>
    /// Picks which finishing sequence runs at the threshold, and whether each counted stone is
    /// pulled into the machine on its own.
    /// </summary>
    public enum StoneCrushingMode { First, Second, Third, Fourth, Fifth }

    public StoneCrushingMode _stoneCrushingmode;
    public int stoneNum = 4;//石头多少数量计数
    public GameObject workTrigger;
    public GameObject countTrigger;
    /// <summary>
    /// Net number of RollStone objects inside countTrigger. A stone that rolls back out before the
    /// threshold no longer counts, and the work-exit handler reads this to keep the intake running
    /// while stones are still inside.
    /// </summary>
    private int count;
    public MineCar _mineCar;
    /// <summary>
    /// Waited in seconds before the first gem. gemPower multiplies Vector2.right, so the default
    /// -200 pushes each gem with a force of (-200, 0), to the left.
    /// </summary>
    public int gemDelay = 2;//宝石出现时间
    public int gemPower = -200;//宝石弹力
    public GameObject[] gems;
    public GameObject gemMouth;
    public Transform[] stoneSpawn;
    public GameObject[] crushedStones;
    public GameObject transporter;//传送带
    public GameObject baffle;//挡板
    /// <summary>
    /// Second mode uses indices 0 to 4, so it needs at least five entries; Third and Fifth mode use
    /// only index 0.
    /// </summary>
    public TweenRotation[] gearsTween;
    public PushStoneCrushingAnim anim;
    public GameObject desStoneTrigger;
    public GameObject transporterRot;
    public GameObject transporterBrace;

    private BulldozerCar _bulldozerCar;

    void Start() 
    {
        Collider2DEvent.Get(workTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            if (other.tag == "Player")
            {
                // Stored before the direction check, so a car that entered facing left is still
                // known to the exit and count handlers.
                _bulldozerCar = other.GetComponent<BulldozerCar>();
                //如果人在左侧忽略
                if (_bulldozerCar._CarDirection == BaseCar.CarDirection.Left)
                    return;
                _bulldozerCar.CarWorkStart();
                // Each anim part is null-checked here, so a machine can work without an upflow or
                // light animator.
                if (anim.detritusUpflow != null)
                { 
                    anim.detritusUpflow.Play("DetritusUpflow_1Animation");
                    App.MgrAudio.Play("vacuum_loop", true);
                }
                if (anim.light != null)
                    anim.light.gameObject.SetActive(true);
            }
        };

        // Stops the car, but the intake effects and light only stop when no counted stones remain
        // inside.
        Collider2DEvent.Get(workTrigger).Event_TriggerExit2D += (go, other) =>
        {
            if (other.tag == "Player")
            {
                _bulldozerCar.CarWorkEnd();
                if (anim.detritusUpflow != null && count <= 0)
                {
                    anim.detritusUpflow.Play("DetritusUpflow_3Animation");
                    App.MgrAudio.Stop("vacuum_loop");
                }
                if (anim.light != null && count <= 0)
                    anim.light.gameObject.SetActive(false);
            }
        };

        Collider2DEvent.Get(countTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            if (other.tag == "RollStone")
            {
                count++;
                // Plays at counts 3, 6, 9 and so on; because leaving stones lower the count, the
                // same value can be reached again and replay the sound.
                if (count % 3 == 0)
                    App.MgrAudio.MultPlay("drag-rocks_4");

                // With stoneNum 4, the fourth stone inside starts the finishing sequence.
                // Switching both triggers off freezes the count so the sequence starts only once.
                if (count >= stoneNum)
                {
                    countTrigger.SetActive(false);
                    workTrigger.SetActive(false);
                    // Stops the car here because the player may still be inside the work trigger
                    // when it is switched off.
                    _bulldozerCar.CarWorkEnd();
                    switch(_stoneCrushingmode) 
                    { 
                        case StoneCrushingMode.First:
                            StartCoroutine(GemsShow());
                            _mineCar.MineCarLeave();
                            break;
                        case StoneCrushingMode.Second:
                            StartCoroutine(SecondModeTransporterMove());
                            break;
                        case StoneCrushingMode.Third:
                            StartCoroutine(ThirdModeAnimaPlay());
                            break;
                        case StoneCrushingMode.Fourth:
                            StartCoroutine(FourthModeAnimaPlay());
                            break;
                        case StoneCrushingMode.Fifth:
                            StartCoroutine(FifthModeTransporterMove());
                            break;
                    }
                }

                // Runs after the threshold check, so the stone that completes the count is pulled
                // in as well.
                if (_stoneCrushingmode == StoneCrushingMode.First)
                    StartCoroutine(FirstModeStoneEnter(other.gameObject));
                else if (_stoneCrushingmode == StoneCrushingMode.Third || _stoneCrushingmode == StoneCrushingMode.Fourth)
                    StartCoroutine(StoneUpwardEnter(other.gameObject));
            }
        };

        Collider2DEvent.Get(countTrigger).Event_TriggerExit2D += (go, other) =>
        {
            if (other.tag == "RollStone")
            {
                count--;
            }
        };

        // The destroy trigger is optional; the return ends Start, so this check must stay last.
        if (desStoneTrigger == null)
            return;
        Collider2DEvent.Get(desStoneTrigger).Event_TriggerEnter2D += (go, other) =>
        {
            if (other.tag == "RollStone")
            {
                GameObject.Destroy(other.gameObject);
            }
        };
    }
        
    /// <summary>
    /// 石头掉落物推动效果
    /// </summary>
    /// <returns>The stone enter.</returns>
    /// <param name="obj">Object.</param>
    IEnumerator FirstModeStoneEnter(GameObject obj)
    { 
        // A random delay staggers the stones so they don't move in lockstep.
        yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
        // Making the stone a kinematic trigger stops physics from fighting the position tween.
        obj.collider2D.isTrigger = true;
        obj.rigidbody2D.isKinematic = true;
        TweenPosition.Begin(obj, 1f, Vector2.zero);
        yield return new WaitForSeconds(0.5f);
        App.MgrAudio.Play("rocks_blender_1");
        yield return new WaitForSeconds(1f);
        // Started once per pulled stone, so in First mode a full batch of crushed stones spawns
        // for every stone.
        StartCoroutine(CrushedStonesShow());
    }

    /// <summary>
    /// 传送带选项模式
    /// </summary>
    /// <returns>The transporter move.</returns>
    IEnumerator SecondModeTransporterMove() 
    {
        // The baffle is shown, then the belt tilts, slides while gears 0 to 3 spin, and tips to
        // -90 degrees to dump the stones.
        baffle.SetActive(true);
        TweenRotation.Begin(transporter, 1f, Quaternion.Euler(0, 0, -44));
        yield return new WaitForSeconds(1.2f);
        App.MgrAudio.Play("conveyor_loop");
        TweenPosition.Begin(transporter, 2.8f, new Vector2(-5.9f, -1.66f));
        for (int i = 0; i < 4; i++)
        {
            gearsTween[i].enabled = true;
        }
        yield return new WaitForSeconds(2.8f);
        for (int i = 0; i < 4; i++)
        {
            gearsTween[i].enabled = false;
        }
        TweenRotation.Begin(transporter, 0.8f, Quaternion.Euler(0, 0, -90));
        // Gear 4 keeps spinning until GearsTweenEnd(4) slows it and stops it at the end.
        gearsTween[4].enabled = true;
        App.MgrAudio.Play("rocks_blender_1");
        yield return new WaitForSeconds(0.5f);
        App.MgrAudio.Stop("conveyor_loop");
        anim.mixingRedStone.enabled = true;
        yield return new WaitForSeconds(2f);
        StartCoroutine(CrushedStonesShow());
        _mineCar.MineCarLeave();
        yield return new WaitForSeconds(1f);
        anim.mixingRedStone.Play("MixingRedStone3Animation");
        StartCoroutine(GemsShow());
        yield return new WaitForSeconds(1f);
        StartCoroutine(GearsTweenEnd(4));
    }

    /// <summary>
    /// 石头粉碎效果
    /// </summary>
    /// <returns>The stone show.</returns>
    IEnumerator CrushedStonesShow()
    {        
        // Spawns one random crushed stone at each spawn point, 0.2 s apart. Each one is parented
        // to the mine car so it moves with the car when the car leaves.
        for (int i = 0; i < stoneSpawn.Length; i++)
        {
            GameObject stone = (GameObject)Instantiate(crushedStones[Random.Range(0, crushedStones.Length)], stoneSpawn[i].position, Quaternion.Euler(0, 0, Random.Range(0, 360)));
            stone.transform.parent = _mineCar.transform;
            yield return new WaitForSeconds(0.2f);
            // The check runs after the wait, so the impact sound plays for i = 0, 12, 24 and so
            // on, each 0.2 s after its stone appears.
            if (i % 12 == 0)
                App.MgrAudio.MultPlay("rocky_impact_3");
        }
    }

    /// <summary>
    /// 宝石出现效果
    /// </summary>
    /// <returns>The shows.</returns>
    IEnumerator GemsShow() 
    { 
        yield return new WaitForSeconds(gemDelay);
        // One of the three swoosh sounds is picked at random for each gem.
        string[] str = new string[3] { "whip-swoosh_1", "whip-swoosh_2", "whip-swoosh_3" };
        for (int i = 0; i < gems.Length; i++)
        {
            gems[i].SetActive(true);
            gems[i].rigidbody2D.AddForce(Vector2.right * gemPower);
            if (gemMouth)
            {
                App.MgrTool.TweenPress(gemMouth, 0.2f, 1.2f);
            }
            TweenScale.Begin(gems[i], 0.5f, Vector2.one);
            yield return new WaitForSeconds(0.5f);
            App.MgrAudio.MultPlay(str[Random.Range(0, 3)]);
            // A gem only becomes clickable after its 0.5 s scale-in. With three gems and gemDelay
            // 2, they become clickable at about 2.5, 3.0 and 3.5 s.
            gems[i].GetComponent<GemItem>().GemCanClick();
        }
    }

    /// <summary>
    /// 带传送带动画模式
    /// </summary>
    /// <returns>The mode anima play.</returns>
    IEnumerator ThirdModeAnimaPlay() 
    { 
        // Colours and plays the mixing animations, then slides the gems' holder out on the belt.
        yield return new WaitForSeconds(1.5f);
        anim.mixingRedStone.Play("MixingRedStone3Animation");
        App.MgrAudio.Play("rocks_blender_2");
        yield return new WaitForSeconds(0.3f);
        anim.detritusUpflow.Play("DetritusUpflow_3Animation");
        App.MgrAudio.Stop("vacuum_loop");
        yield return new WaitForSeconds(0.5f);
        TweenColor.Begin(anim.detritusMixing.gameObject, 1.5f, new Color(0.92f, 0.35f,0.204f, 1));
        yield return new WaitForSeconds(1.5f);
        anim.detritusWater.enabled = true;
        yield return new WaitForSeconds(1.5f);
        anim.detritusMixing.Play("DetritusMixing_3Animation");
        yield return new WaitForSeconds(0.7f);
        anim.detritusWater.Play("DetritusWater3Animation");
        yield return new WaitForSeconds(0.3f);
        gearsTween[0].enabled = true;
        // Moves the parent of gems[0] to (5, -7) over 2 s while gear 0 turns and the conveyor
        // sound loops.
        TweenPosition.Begin(gems[0].transform.parent.gameObject, 2f, new Vector2(5, -7));
        App.MgrAudio.Play("conveyor_loop", true);
        yield return new WaitForSeconds(2f);
        App.MgrAudio.Stop("conveyor_loop");
        //传送带出宝石
        for (int i = 0; i < gems.Length; i++)
        {
            // Uses GetComponentInChildren, unlike GemsShow, so the GemItem may sit on a child of
            // each gem entry.
            gems[i].GetComponentInChildren<GemItem>().GemCanClick();
        }
    }

    /// <summary>
    /// 搅拌模式动画
    /// </summary>
    /// <returns>The anima play.</returns>
    IEnumerator FourthModeAnimaPlay() 
    { 
        // Plays the mixer and flow animations in timed steps, starts the gems, and sends the mine
        // car away last.
        yield return new WaitForSeconds(0.8f);
        App.MgrAudio.Play("rocks_blender_2");
        yield return new WaitForSeconds(1f);
        anim.detritusUpflow.Play("DetritusUpflow_3Animation");
        App.MgrAudio.Stop("vacuum_loop");
        anim.detritusFlow.enabled = true;
        anim.detritus.enabled = true;
        yield return new WaitForSeconds(1f);
        anim.mixingRedStone.Play("MixingRedStone3Animation");
        yield return new WaitForSeconds(1f);
        anim.detritusMixing.Play("DetritusMixing_3Animation");
        StartCoroutine(GemsShow());
        anim.detritusFlow.Play("DetritusFlow_3Animation");
        yield return new WaitForSeconds(1f);
        anim.light.Play("MixingMachineLightEndAnimation");
        _mineCar.MineCarLeave();
    }

    /// <summary>
    /// Pulls one counted stone into the mixer in Third and Fourth mode. The mixing animators are
    /// enabled again for every stone, which leaves already enabled ones running.
    /// </summary>
    IEnumerator StoneUpwardEnter(GameObject obj) 
    { 
        yield return new WaitForSeconds(Random.Range(0.4f, 1f));
        obj.rigidbody2D.isKinematic = true;
        obj.collider2D.isTrigger = true;
        TweenPosition.Begin(obj, 1f, Vector2.zero);
        TweenRotation.Begin(obj, 0.8f, Quaternion.Euler(0, 0, 0));
        yield return new WaitForSeconds(1f);
        App.MgrAudio.Play("rocks_blender_1");
        anim.mixingRedStone.enabled = true;
        yield return new WaitForSeconds(0.5f);
        anim.detritusMixing.enabled = true;
    }

    /// <summary>
    /// Slides the transporter in, tilts the belt and stretches the brace to pour the stones, then
    /// returns them, mixes, shows gems and sends the mine car away.
    /// </summary>
    IEnumerator FifthModeTransporterMove() 
    { 
        yield return new WaitForSeconds(1f);
        App.MgrAudio.Play("conveyor_loop", true);
        MyTween.PositionPlay(transporter, 3.5f, new Vector2(-4.47f, -1.11f), UITweener.Method.EaseInOut);
        yield return new WaitForSeconds(3.2f);
        App.MgrAudio.Stop("conveyor_loop");
        yield return new WaitForSeconds(0.3f);
        // The belt tilts to -45 degrees while the brace turns to 92 degrees and its first child
        // stretches to 7 on y.
        TweenRotation.Begin(transporterRot, 2f, Quaternion.Euler(0, 0, -45));
        TweenRotation.Begin(transporterBrace, 2f, Quaternion.Euler(0, 0, 92));
        TweenScale.Begin(transporterBrace.transform.GetChild(0).gameObject, 2f, new Vector3(1, 7, 0));
        App.MgrAudio.Play("drag-rocks_4");
        yield return new WaitForSeconds(1f);
        App.MgrAudio.Play("rocks_blender_1");
        gearsTween[0].enabled = true;
        // Hiding the baffle lets the stones fall into the mixer.
        baffle.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        App.MgrAudio.Play("rocks_blender_2");
        yield return new WaitForSeconds(0.5f);
        anim.mixingRedStone.enabled = true;
        yield return new WaitForSeconds(0.5f);
        anim.detritusMixing.enabled = true;
        yield return new WaitForSeconds(1f);
        // Returns the belt, brace and brace child to their resting rotation and scale over 2 s.
        TweenRotation.Begin(transporterRot, 2f, Quaternion.Euler(0, 0, -0.1f));
        TweenRotation.Begin(transporterBrace, 2f, Quaternion.Euler(0, 0, 108));
        TweenScale.Begin(transporterBrace.transform.GetChild(0).gameObject, 2f, new Vector3(1, 1, 1));
        anim.detritusFlow.enabled = true;
        anim.detritus.enabled = true;
        yield return new WaitForSeconds(1.5f);
        anim.mixingRedStone.Play("MixingRedStone3Animation");
        yield return new WaitForSeconds(1f);
        StartCoroutine(GearsTweenEnd(0));
        anim.detritusMixing.Play("DetritusMixing_3Animation");
        StartCoroutine(GemsShow());
        anim.detritusFlow.Play("DetritusFlow_3Animation");
        _mineCar.MineCarLeave();
    }

    /// <summary>
    /// Slows a gear down by raising its tween duration from 0.4 in 0.2 steps every 0.1 s. That is
    /// about eight steps, to roughly 2, before the tween is disabled.
    /// </summary>
    IEnumerator GearsTweenEnd(int n = 0) 
    {
        float d = 0.4f;
        while (d < 2f) 
        {
            d += 0.2f;
            gearsTween[n].duration = d;
            yield return new WaitForSeconds(0.1f);
        }
        gearsTween[n].enabled = false;
    }

    /// <summary>
    /// Serializable, so the animators grouped in anim show in the Inspector and are saved there.
    /// </summary>
    [System.Serializable]
    public class PushStoneCrushingAnim 
    { 
        public Animator detritusUpflow;
        public Animator detritusMixing;
        public Animator mixingRedStone;
        public Animator detritusWater;
        public Animator detritusFlow;
        public Animator detritus;
        public Animator light;
    }
}
