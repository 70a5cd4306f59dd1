/*
 * Runs a level's timer and its count of tiles left to paint. Start loads the saved level scene on
 * the first load of a session, picks the level's paint color, and after one frame removes
 * paintable tiles stacked one unit in front of white tiles. Update advances the timer, raises
 * onTimerChanged, plays countdown ticks and ends the game at zero time; the splatCount setter
 * declares victory and advances the saved level when the count reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZALVALIX;
public class GameManager : Singleton<GameManager>
{
    [ReadOnly]
    public List<Block> whiteBlock;
    public static event Action<float, float> onTimerChanged;
    public ParticleSystem victoryEffect;

    [SerializeField, ReadOnly]
    float currentTime;

    [ReadOnly]
    [SerializeField]
    int _splatCount;

    [ReadOnly]
    public bool isVictory = false;
    [ReadOnly]
    public bool isGameOver = false;

    public int splatCount
    {
        get => _splatCount;
        set
        {
            _splatCount = value;

            if (_splatCount == 0)
            {
                //Victory and next level
                if (isVictory || isGameOver) return;
                isVictory = true;

                // Wraps to level 0 and drops the stored colors once the next level would reach
                // maxLevel: with maxLevel 20, level 19 goes back to 0.
                if (UI.Data.instance.level + 1 >= GameConfig.instance.data.maxLevel)
                {
                    UI.Data.instance.level = 0;
                    UI.Data.instance.colorDatas.Clear();
                }
                else
                {
                    UI.Data.instance.level++;
                }

                UI.instance.Victory();
            }
        }
    }

    public void Victory()
    {
        victoryEffect.Play();
    }

    public void Revive()
    {
        isGameOver = isVictory = false;

        currentTime = 0;

        lastCountingTime = time;
    }

    bool isTestMode => false;

    //Timer
    public float time = 60;

    /// <summary>
    /// Static, so it survives scene loads and the redirect to the saved level happens once per
    /// session.
    /// </summary>
    static bool firstTimeLoadGame = false;

    IEnumerator Start()
    {
        lastCountingTime = time;

        if (!firstTimeLoadGame && !isTestMode)
        {
            firstTimeLoadGame = true;
            UnityEngine.SceneManagement.SceneManager.LoadScene("Level_" + UI.Data.instance.level);
        }

        var level = UI.Data.instance.level;

        if (UI.Data.instance.colorDatas.Count <= level)
        {
            // Adds enough random colors for index level to exist: level 3 with 1 stored color adds
            // 3.
            var n = (level - UI.Data.instance.colorDatas.Count + 1).clamp(1, int.MaxValue);

            for (int i = 0; i < n; i++)
            {
                var randColor = GameConfig.instance.data.colors[UnityEngine.Random.Range(0, GameConfig.instance.data.colors.Count)];

                UI.Data.instance.colorDatas.Add(randColor);
            }

        }


        //Prepare color
        var targetColor = UI.Data.instance.colorDatas[level.clamp(0, int.MaxValue)];

        //Set color
        GameConfig.instance.data.splatMaterial.color = targetColor;



        // Waits a frame so every Block.Start has filled whiteBlock and splatCount before the
        // overlap pass.
        yield return new WaitForEndOfFrame();

        int totalOverlap = 0;

        whiteBlock.forEach(wb =>
        {
            var position = wb.transform.position + Vector3.forward;


            var cols = Physics.OverlapSphere(position, 0.1f);

            if (cols != null && cols.Length > 0)
            {
                cols.forEach(ol =>
                {
                    var block = ol.GetComponent<Block>();

                    if (block.state == Block.State.Moveable)
                    {
                        Destroy(block.gameObject);
                        // Each removed tile is taken off the count, which can trigger victory if
                        // it reaches zero.
                        splatCount--;
                        totalOverlap++;
                    }
                });
            }

        });

        Debug.Log("Total overlap obj: " + totalOverlap);
    }

    float lastCountingTime;

    private void Update()
    {
        if (isVictory || isGameOver) return;
        currentTime += Time.deltaTime;

        onTimerChanged?.Invoke(currentTime, time);

        var iTime = currentTime.round() + GameConfig.instance.data.soundCountAt;

        // lastCountingTime starts at time, so ticks begin once iTime passes it: with time 60 and
        // soundCountAt 5, the first fires when currentTime rounds to 56, then once per new whole
        // second, quieter as x grows.
        if (iTime >= time && iTime > lastCountingTime)
        {

            lastCountingTime = iTime;

            var x = currentTime / time;
            UI.instance.timeCounter.GetComponent<DG.Tweening.DOTweenAnimation>().DORestart(true);
            Audio.Play(AudioList.Counting, Mathf.Lerp(1, 0.1f, x));
        }

        if (currentTime >= time)
        {
            isGameOver = true;
            UI.instance.GameOver();
        }
    }
}
