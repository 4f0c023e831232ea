/*
 * Plot-node action that plays clip ac as a sound effect through the shared SoundController, then
 * finishes.
 */
using UnityEngine;

public class CQPlayAudioClip:NodeCompleteAction
{
    public AudioClip ac;

    AudioSource audioSource;

    void Awake()
    {
       
    }

    public override string GetTypeName()
    {
        return "沙雕系/播放声音";
    }

    public override void OnComplete()
    {
        SoundController.instance.PlaySoundEffect(ac);
        FinishActing = true;
    }
}
