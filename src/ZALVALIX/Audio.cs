using System;
using UnityEngine;

namespace ZALVALIX
{
    /// <summary>
    /// The game's sounds, in the order of Audio.clips.
    /// </summary>
    public enum AudioList
    {
        Splat,
        Counting,
        Btn,
        EggCrack,
        Success,
        Money
    }

    /// <summary>
    /// Plays the sound effects on one shared source and keeps the saved on/off state.
    /// </summary>
    public class Audio : ManagerSingleton<Audio>
    {
        public static AudioSource soundEffect;
        public static event Action<bool> onSoundStateChanged;
        public AudioClip[] clips;

        public class Data : Serializable<Data>
        {
            public bool isSoundOff;
        }

        protected override void Awake()
        {
            base.Awake();
            soundEffect = GetComponent<AudioSource>();
        }

        public static void Play(AudioList sound, float volume = 1)
        {
            soundEffect.clip = instance.clips[(int)sound];
            soundEffect.volume = volume;
            soundEffect.Play();
        }

        public void ToggleSound()
        {
            Data.instance.isSoundOff = !Data.instance.isSoundOff;
            LoadSoundState();
        }

        public void LoadSoundState()
        {
            soundEffect.mute = Data.instance.isSoundOff;
            onSoundStateChanged?.Invoke(!soundEffect.mute);
        }
    }
}
