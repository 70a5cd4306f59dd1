/*
 * Drives the game's screens: level labels, the timer bar fed by GameManager.onTimerChanged, sound
 * toggling, game over with a ten second revive countdown, victory, and scene reloads. The nested
 * Data holds the saved level, per-level colors and ad and rating flags, shared with GameManager.
 * Ads go first through Monetization and fall back to the StartApp wrapper when that call returns
 * false. Event handlers are attached in OnEnable and removed in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ZALVALIX;
using UnityEngine.Purchasing;

public class UI : Singleton<UI>
{
    public GameObject gameoverUI;
    public GameObject victoryUI;
    public GameObject adsBtn;
    public GameObject restoreBtn;
    public GameObject reviveGroup;
    public GameObject nonReviveGroup;
    public Text labelLevel;

    public class Data : Serializable<Data>
    {
        public List<Color> colorDatas = new List<Color>();
        public bool isRemoveAds;
        public int level;
        public bool isRequestRated;
    }

    public Text levelText;
    public Text continueCounter;

    public Image filler;
    public Image continueFill;
    public Image sound;
    public Sprite soundOn;
    public Sprite soundOff;

    public Text timeCounter;

    public static int deathCount = 0;

    float lastCountingTime;

    void Audio_OnSoundStateChanged(bool obj)
    {
        sound.sprite = obj ? soundOn : soundOff;
    }

    public void RemoveAds(Product product)
    {
        UI.Data.instance.isRemoveAds = true;
        Monetization.Hide(AdType.BANNER_BOTTOM);
        ZALVALIX.StartApp.instance.RemoveAds();
        UpdateIAPState();
    }

    public void PlaySoundBtn()
    {
        Audio.Play(AudioList.Btn);
    }

    public void ToggleSoundState()
    {
        Audio.Play(AudioList.Btn);

        Audio.instance.ToggleSound();
    }

    private void OnEnable()
    {
        GameManager.onTimerChanged += OnTimeChanged;
        Audio.onSoundStateChanged += Audio_OnSoundStateChanged;
    }

    private void OnDisable()
    {
        GameManager.onTimerChanged -= OnTimeChanged;
        Audio.onSoundStateChanged -= Audio_OnSoundStateChanged;
    }

    public void GameOver()
    {
        Audio.Play(AudioList.EggCrack);

        // An interstitial is shown only after adsFrequency deaths, from level 10 on, without
        // removed ads, and not on levels whose displayed number is a multiple of 10: level 19
        // shows as 20 and is skipped.
        if (deathCount >= GameConfig.instance.data.adsFrequency && UI.Data.instance.level >= 10 && !UI.Data.instance.isRemoveAds && ((UI.Data.instance.level + 1) % 10 != 0))
        {
            deathCount = 0;

            var result = Monetization.Show(AdType.INTERSTITIAL);

            if (!result)
            {
                ZALVALIX.StartApp.instance.ShowInterstitial();
            }
        }

        // Counted after the check, so a reset leaves the count at 1.
        deathCount++;

        // StartApp's rewardedVideo stays null when ads are removed.
        var reviveable = Monetization.isInterstitialAvaiable || (ZALVALIX.StartApp.instance.rewardedVideo?.IsReady() ?? false);

        nonReviveGroup.SetActive(!reviveable);
        reviveGroup.SetActive(reviveable);
        gameoverUI.SetActive(true);

        // Unless Revive stops it, the countdown restarts the level when it ends.
        BeginCountdown();
    }

    void BeginCountdown()
    {
        Corountine.Invoke(CountDown(), this);
    }

    // Use this for initialization
    void Start()
    {
        levelText.text = labelLevel.text = "LEVEL: " + (UI.Data.instance.level + 1).ToString();

        Audio.instance.LoadSoundState();

        lastCountingTime = GameManager.instance.time;

        UpdateIAPState();

        if (UI.Data.instance.isRemoveAds)
        {
            Monetization.Hide(AdType.BANNER_BOTTOM);
        }


        // Asks for a rating on levels shown as 10, 20 and so on, once until the next victory
        // clears the flag; level 9 passes since 8 > 0 and 10 % 10 == 0.
        if (UI.Data.instance.level - 1 > 0 && (UI.Data.instance.level + 1) % 10 == 0 && !UI.Data.instance.isRequestRated)
        {
            SocialManager.instance.RequestRating();
            UI.Data.instance.isRequestRated = true;
        }
    }

    void UpdateIAPState()
    {
        adsBtn.SetActive(!UI.Data.instance.isRemoveAds);
        restoreBtn.SetActive(!UI.Data.instance.isRemoveAds);
    }

    IEnumerator CountDown()
    {
        var waitTime = 10f;

        var t = 0f;

        while (t < waitTime)
        {
            t += Time.deltaTime;

            // Shows whole seconds left, rounded up: at t 0.3 it reads 10, at t 9.9 it reads 1.
            continueCounter.text = (waitTime - t.floor()).ToString();
            continueFill.fillAmount = (waitTime - t) / waitTime;

            yield return new WaitForEndOfFrame();
        }

        Restart();

    }

    public void Victory()
    {
        Data.instance.isRequestRated = false;
        Handheld.Vibrate();
        Audio.Play(AudioList.Success);
        GameManager.instance.Victory();

        if (deathCount >= GameConfig.instance.data.adsFrequency && UI.Data.instance.level >= 10 && !UI.Data.instance.isRemoveAds && ((UI.Data.instance.level + 1) % 10 != 0))
        {
            deathCount = 0;
            this.Schedule(1, () =>
            {

                var result = Monetization.Show(AdType.INTERSTITIAL);

                if (!result)
                {
                    ZALVALIX.StartApp.instance.ShowInterstitial();
                }
            });

        }



        // By now the splatCount setter has already advanced or wrapped the saved level, so
        // NextLevel loads the new one.
        this.Schedule(1, () => { NextLevel(); });

    }

    public void Restart()
    {
        Audio.Play(AudioList.Btn);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Level_" + UI.Data.instance.level);
    }

    public void NextLevel()
    {
        Audio.Play(AudioList.Btn);

        UnityEngine.SceneManagement.SceneManager.LoadScene("Level_" + UI.Data.instance.level);
    }

    public void Revive()
    {
        // Stops the game over countdown so it cannot reload the scene while the ad plays.
        StopAllCoroutines();
        // On success the callback hides the game over screen and gives a fresh full timer through
        // GameManager.Revive.
        var result = Monetization.ShowRewardVideo(() =>
             {
                 gameoverUI.SetActive(false);
                 GameManager.instance.Revive();
                 lastCountingTime = GameManager.instance.time;
             });

        if (!result)
        {
            ZALVALIX.StartApp.instance.ShowRewardedVideo(() =>
            {
                gameoverUI.SetActive(false);
                GameManager.instance.Revive();
                lastCountingTime = GameManager.instance.time;
            });
        }

        Audio.Play(AudioList.Money);
    }

    void OnTimeChanged(float current, float max)
    {
        // Shows remaining time and the fraction left on the bar: 15 seconds into 60 shows 45 and
        // fills 0.75.
        timeCounter.text = (max - current).round().ToString();
        filler.fillAmount = (max - current) / max;
    }
}
