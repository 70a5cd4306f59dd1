/*
 * Shows a rating prompt that pauses the game, opens the store page when the player agrees, and
 * schedules a reminder notification while the app is paused. The prompt is skipped once the player
 * has rated, a flag kept in the nested Data. Both prompt buttons restore Time.timeScale to 1.
 */
using Assets.SimpleAndroidNotifications;
using System;
using UnityEngine;
using ZALVALIX;

namespace ZALVALIX
{
    public class SocialManager : Singleton<SocialManager>
    {
        [SerializeField]
        private GameObject rating;
        public string notificationTitle;
        public string notificationContent;
        private DateTime lastLoggedTime;

        public string storeLink
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=";
            }
        }

        public int notificationTime
        {
            get
            {
                return 24 * 3600; //24h
            }
        }

        public void RequestRating()
        {
            if (Data.instance.isUserRated)
            {
                Debug.Log("User is rated, not showing again.");
                return;
            }

            // Zero time scale makes Time.deltaTime zero, freezing the level timer and ball
            // movement while the prompt is open.
            Time.timeScale = 0;
            rating.SetActive(true);
        }

        public void DoRating()
        {
            Audio.Play(AudioList.Btn);

            Time.timeScale = 1;
            rating.SetActive(false);
            Data.instance.isUserRated = true;

            string appId = Application.identifier;
            // The app identifier is appended to storeLink to form the store page address.
            Application.OpenURL(storeLink + appId);
        }

        public void DoCloseRating()
        {
            Time.timeScale = 1;
            Audio.Play(AudioList.Btn);
            rating.SetActive(false);
        }

        public class Data : Serializable<Data>
        {
            public bool isUserRated;
        }

        void OnApplicationPause(bool status)
        {
            if (status)
            {
                // Cancels earlier notifications so only one reminder, 86400 seconds (24 hours)
                // out, is pending.
                NotificationManager.CancelAll();

                var time = TimeSpan.FromSeconds(notificationTime);
                NotificationManager.SendWithAppIcon(time, notificationTitle, notificationContent, Color.black, Assets.SimpleAndroidNotifications.Enums.NotificationIcon.Power);

                Debug.Log("Notification start: " + time.ToString());
            }
            else
            {
                NotificationManager.CancelAll();
                Debug.Log("Cancel all notifications");
            }
        }
    }
}
