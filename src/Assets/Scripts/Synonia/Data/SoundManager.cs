/*
 * Controls game audio. Effect clips play one-shot on this object's AudioSource, and there are
 * separate tic-tac and background music sources. The sound and music switches are stored in
 * PlayerPrefs under "Sound" and "Music", and each change raises its matching event. Volumes are
 * applied from those switches in Start and after each button toggle. PublishingService can mute
 * the effect and music sources, and its enable event restores volumes from the stored switches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Synonia.Data
{
    public class SoundManager : MonoBehaviour
    {
        public delegate void _ChangeBoolDelegate(bool value);

        /// <summary>
        /// These events are raised from the property setters with the new value, including during
        /// the initial load in Start.
        /// </summary>
        public event _ChangeBoolDelegate OnChangeEnabledSound;
        public event _ChangeBoolDelegate OnChangeEnabledMusic;

        [SerializeField]
        private GameObject _gridInputGameObject;

        [SerializeField]
        private List<AudioClip> _itemClickaudioSources = new List<AudioClip>();

        [SerializeField]
        private AudioClip _dialogOpenAudioClip;

        [SerializeField]
        private AudioClip _dialogHideAudioClip;

        [SerializeField]
        private AudioClip _makeLineAudioClip;

        [SerializeField]
        private AudioClip _openPackAudioClip;

        [SerializeField]
        private AudioClip _gameOverAudioClip;

        [SerializeField]
        private AudioClip _matchNewNumberAudioClip;

        [SerializeField]
        private AudioClip _uiClickAudioClip;

        [SerializeField]
        private AudioClip _uiNegativeClickAudioClip;

        [SerializeField]
        private Sprite _soundOnSprite;

        [SerializeField]
        private Sprite _soundOffSprite;

        [SerializeField]
        private GameObject _backgroundMusicGameObject;

        [SerializeField]
        private AudioSource ticTacAudioSource;

        private bool isSoundEnabled;

        /// <summary>
        /// Every set writes PlayerPrefs and raises the event, even when the value has not changed.
        /// The setter does not touch volumes, so callers follow it with UpdateCurrentSoundVolume.
        /// </summary>
        public bool IsSoundEnabled
        {
            get => isSoundEnabled; set
            {
                isSoundEnabled = value;
                PlayerPrefs.SetInt("Sound", isSoundEnabled ? 1 : 0);
                PlayerPrefs.Save();
                if (OnChangeEnabledSound != null)
                {
                    OnChangeEnabledSound(isSoundEnabled);
                }
            }
        }

        private bool isMusicEnabled;

        /// <summary>
        /// Works like IsSoundEnabled, but for the music switch; the volume is applied by
        /// UpdateCurrentMusicVolume.
        /// </summary>
        public bool IsMusicEnabled
        {
            get => isMusicEnabled; set
            {
                isMusicEnabled = value;
                PlayerPrefs.SetInt("Music", isMusicEnabled ? 1 : 0);
                PlayerPrefs.Save();
                if (OnChangeEnabledMusic != null)
                {
                    OnChangeEnabledMusic(isMusicEnabled);
                }
            }
        }

        private void Start()
        {
            // Missing keys default to 1, so sound and music start enabled on first launch. Going
            // through the setters also writes the values back and fires both events.
            IsSoundEnabled = PlayerPrefs.GetInt("Sound", 1) == 1 ? true : false;
            IsMusicEnabled = PlayerPrefs.GetInt("Music", 1) == 1 ? true : false;

            UpdateCurrentSoundVolume();
            UpdateCurrentMusicVolume();

            // These subscriptions last from Start until OnDestroy, so they stay active while the
            // component is disabled.
            PublishingService.Instance.OnEnableMusic += PublishingService_OnEnableMusic;
            PublishingService.Instance.OnDisableMusic += PublishingService_OnDisableMusic;
        }

        private void OnDestroy()
        {
            PublishingService.Instance.OnEnableMusic -= PublishingService_OnEnableMusic;
            PublishingService.Instance.OnDisableMusic -= PublishingService_OnDisableMusic;
        }

        /// <summary>
        /// Sets the effect and music volumes to 0 directly and leaves the stored switches
        /// unchanged. The tic-tac source keeps its volume.
        /// </summary>
        private void PublishingService_OnDisableMusic()
        {
            GetComponent<AudioSource>().volume = 0;
            _backgroundMusicGameObject.GetComponent<AudioSource>().volume = 0;
        }

        /// <summary>
        /// Volumes are restored from the stored switches, so a channel the player turned off stays
        /// silent.
        /// </summary>
        private void PublishingService_OnEnableMusic()
        {
            UpdateCurrentSoundVolume();
            UpdateCurrentMusicVolume();
        }

        /// <summary>
        /// count is clamped to the clip list size and used as a 1-based index. With 4 clips, count
        /// 2 plays the clip at index 1 and count 9 plays the last clip. Counts below 1 play
        /// nothing, and the list must hold at least one clip.
        /// </summary>
        public void PlayTakeItemSound(int count)
        {
            if (count < 1)
            {
                return;
            }

            int currentCount = Mathf.Min(count, _itemClickaudioSources.Count);
            GetComponent<AudioSource>().PlayOneShot(_itemClickaudioSources[currentCount - 1]);
        }

        /// <summary>
        /// Names match case-sensitively. An unknown name falls to the default branch and plays
        /// nothing.
        /// </summary>
        public void PlaySound(string soundName)
        {
            switch (soundName)
            {
                case "DialogOpen":
                    GetComponent<AudioSource>().PlayOneShot(_dialogOpenAudioClip);
                    return;
                case "DialogHide":
                    GetComponent<AudioSource>().PlayOneShot(_dialogHideAudioClip);
                    return;
                case "LineDone":
                    GetComponent<AudioSource>().PlayOneShot(_makeLineAudioClip);
                    return;
                case "OpenPack":
                    GetComponent<AudioSource>().PlayOneShot(_openPackAudioClip);
                    return;
                case "GameOver":
                    GetComponent<AudioSource>().PlayOneShot(_gameOverAudioClip);
                    return;
                case "MatchNewNumber":
                    GetComponent<AudioSource>().PlayOneShot(_matchNewNumberAudioClip);
                    return;
                case "UIClick":
                    GetComponent<AudioSource>().PlayOneShot(_uiClickAudioClip);
                    return;
                case "UINegativeClick":
                    GetComponent<AudioSource>().PlayOneShot(_uiNegativeClickAudioClip);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Flipping the property saves it and raises the event; the volume is then applied to
        /// match.
        /// </summary>
        public void ClickSoundButton()
        {
            IsSoundEnabled = !IsSoundEnabled;

            UpdateCurrentSoundVolume();
        }

        public void ClickMusicButton()
        {
            IsMusicEnabled = !IsMusicEnabled;

            UpdateCurrentMusicVolume();
        }

        /// <summary>
        /// Enabled effects play at volume 0.7 and music at 1. Turning a switch off only sets the
        /// volume to 0, so sources that are already playing keep running silently.
        /// </summary>
        private void UpdateCurrentSoundVolume()
        {
            GetComponent<AudioSource>().volume = IsSoundEnabled ? 0.7f : 0f;
            ticTacAudioSource.volume = IsSoundEnabled ? 0.7f : 0f;
        }

        private void UpdateCurrentMusicVolume()
        {
            _backgroundMusicGameObject.GetComponent<AudioSource>().volume = IsMusicEnabled ? 1f : 0f;
        }

        /// <summary>
        /// Play is skipped while the source is already playing, so repeated calls do not restart it
        /// from the beginning.
        /// </summary>
        public void PlayTicTac()
        {
            if (!ticTacAudioSource.isPlaying)
            {
                ticTacAudioSource.Play();
            }
        }

        public void StopTicTac()
        {
            ticTacAudioSource.Stop();
        }
    }
}
