/*
 * Owns one looping background-music AudioSource and a pool of effect AudioSources, all added to
 * this GameObject. It keeps both volumes in step with values stored through SQLHandler. Start
 * builds the music source and hands Init to CommandHandler. Init waits StartDelay seconds, loads
 * the saved volumes (default 1), then plays the start-scene clip. Save writes the current volumes
 * back and Undo reloads the stored ones, so a settings screen can keep or discard changes.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;
using Zenject;

public class SoundController : MonoBehaviour
{
    private AudioSource BackgroundMusic;//背景音乐
    public AudioClip StartBackgroundMusicAudioClip;//起始场景的背景音乐
    public AudioClip[] acs;//音效库
    /// <summary>
    /// Reads and writes the music source directly, so using it before Start has created the source
    /// throws a NullReferenceException.
    /// </summary>
    public float BackgroundMusicVolume
    { get { return BackgroundMusic.volume; } set { BackgroundMusic.volume = value; } }//背景音乐的调节器
    public int StartDelay;//音频起始延迟
    private List<AudioSource> EffectSounds;//音效可能为长时间循环，使用List进行播放。
    private float effectSoundVolume;
    /// <summary>
    /// The setter pushes the value onto every pooled effect source; sources added later get it from
    /// PlaySoundEffect instead.
    /// </summary>
    public float EffectSoundVolume
    {
        get
        {
            return effectSoundVolume;
        }
        set
        {
            effectSoundVolume = value;
            foreach (AudioSource EffectSound in EffectSounds)
            {
                EffectSound.volume = effectSoundVolume;
            }
        }
    }//音效的音量调节器
    [Inject] private SQLHandler _sh;
    [Inject] private CommandHandler _ch;
    private void Start()//不使用Awake，防止SQLite没有载入
    {
        // The static instance is assigned in Start, so it stays null until this object's Start has
        // run.
        instance = this;
        DontDestroyOnLoad(gameObject);
        EffectSounds = new List<AudioSource>();
        BackgroundMusic = gameObject.AddComponent<AudioSource>();
        BackgroundMusic.clip = StartBackgroundMusicAudioClip;
        BackgroundMusic.playOnAwake = false;
        BackgroundMusic.loop = true;
        // Init runs as a coroutine observable queued on the command handler; until its delay
        // passes, both volumes keep the AudioSource default.
        _ch.ExecuteCommand(Observable.FromCoroutine(_ => Init()));
    }
    private System.Collections.IEnumerator Init()
    {
        yield return new WaitForSeconds(StartDelay);
        BackgroundMusicVolume = _sh.GetSystemData(_sh.SystemTitles.BackgroundMusicVolumeTitle, 1f);
        EffectSoundVolume = _sh.GetSystemData(_sh.SystemTitles.EffectSoundVolumeTitle, 1f);
        // With no start clip assigned, the music stays silent until PlayBackgroundMusic supplies
        // one.
        if (BackgroundMusic.clip != null)
            BackgroundMusic.Play();
    }
    public static SoundController instance;
    public void Save()
    {
        _sh.SetSystemData(_sh.SystemTitles.BackgroundMusicVolumeTitle, BackgroundMusicVolume);
        _sh.SetSystemData(_sh.SystemTitles.EffectSoundVolumeTitle, EffectSoundVolume);
    }
    public void Undo()
    {
        BackgroundMusicVolume = _sh.GetSystemData(_sh.SystemTitles.BackgroundMusicVolumeTitle, 1f);
        EffectSoundVolume = _sh.GetSystemData(_sh.SystemTitles.EffectSoundVolumeTitle, 1f);
    }
    //随着关卡直接播放背景音乐
    public async void PlayBackgroundMusic(AudioClip ac, float fadeTime = 0f)
    {
        // The volume is captured before fading out, so the fade-in returns to the user's setting
        // rather than to zero. E.g. volume 0.8 and fadeTime 0.5: fade to 0 over 0.5 s, wait 500
        // ms, swap the clip, then fade back to 0.8 over 0.5 s.
        var targetVolume = BackgroundMusicVolume;
        BackgroundMusic.DOFade(0, fadeTime);
        // Seconds are rounded up to whole milliseconds for Task.Delay; a fadeTime of 0 gives no
        // wait and an instant swap.
        await Task.Delay(Mathf.CeilToInt(fadeTime * 1000));
        BackgroundMusic.clip = ac;
        BackgroundMusic.Play();
        BackgroundMusic.DOFade(targetVolume, fadeTime);
        await Task.Delay(Mathf.CeilToInt(fadeTime * 1000));
    }
    public void StopBackgroundMusic()
    {
        BackgroundMusic.Stop();
    }
    public void PlaySoundEffect(AudioClip ac, bool isLooping = false)
    {
        AudioSource audioSource;
        // A source that is not playing, whether finished or stopped, is reused before a new one is
        // added, so the pool only grows when every source is busy.
        if (EffectSounds.Any(n => n.isPlaying == false))
        {
            audioSource = EffectSounds.First(n => n.isPlaying == false);
        }
        else
        {
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            EffectSounds.Add(audioSource);
        }
        audioSource.clip = ac;
        audioSource.volume = EffectSoundVolume;
        audioSource.Play();
        audioSource.loop = isLooping;
    }
    /// <summary>
    /// Uses the same pooling as the clip overload, but takes the clip from acs by index; an index
    /// outside acs throws IndexOutOfRangeException.
    /// </summary>
    public void PlaySoundEffect(int i, bool isLooping = false)
    {
        AudioSource audioSource;
        if (EffectSounds.Any(n => n.isPlaying == false))
        {
            audioSource = EffectSounds.First(n => n.isPlaying == false);
        }
        else
        {
            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            EffectSounds.Add(audioSource);
        }
        audioSource.clip = acs[i];
        audioSource.volume = EffectSoundVolume;
        audioSource.Play();
        audioSource.loop = isLooping;
    }
    public void StopPlayingSoundEffect(AudioClip ac, float fadeTime = 0)
    {
        foreach (var item in EffectSounds.Where(n => n.clip == ac))
        {
            // Fades every source holding this clip to silence and stops it when the tween is
            // killed, which DOTween also does on completion by default. The source keeps volume 0
            // afterwards; PlaySoundEffect restores EffectSoundVolume when it reuses that source.
            item.DOFade(0, fadeTime).OnKill(() => item.Stop());
        }
    }

}
