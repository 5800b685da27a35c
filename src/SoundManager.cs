/*
 * Plays one-shot sounds through a UIPlaySound component and looping music through a child
 * AudioSource. Clips come from Resources under "Audio/" and are cached by name. Volumes start from
 * the save data, and the setters write new values back to it before applying them.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour 
{
	public static SoundManager Inst;

    private UIPlaySound syncSound;
    private AudioSource Bgm;

    private Dictionary<string, AudioClip> audioPool = new Dictionary<string, AudioClip>();

    private bool isWaking = false;

    /// <summary>
    /// The isWaking flag makes repeat calls do nothing, so the components and the BGM object are
    /// created only once.
    /// </summary>
    public void Wake()
    {
        if (!isWaking)
        {
            Inst = this;
            syncSound = gameObject.AddComponent<UIPlaySound>();
            Bgm = new GameObject("MainBGM").AddComponent<AudioSource>();
            Bgm.transform.parent = transform;
            Bgm.loop = true;
            syncSound.volume = GameMain.saveData.Sound_Volume;
            Bgm.volume = GameMain.saveData.BGM_Volume;
            isWaking = true;
        }
    }

    public void PlaySound(string clipname)
    {
        syncSound.audioClip = LoadSound(clipname);
        syncSound.Play();
    }

    public void PlayBGM(string clipname)
    {
        // The current track stops before the clip is swapped, so changing tracks restarts
        // playback.
        Bgm.Stop();
        Bgm.clip = LoadSound(clipname);
        Bgm.Play();
    }

    /// <summary>
    /// Each name is loaded once. Whatever Resources.Load returned for it is kept and returned on
    /// later calls.
    /// </summary>
    private AudioClip LoadSound(string clipname)
    {
        if (audioPool.ContainsKey(clipname))
        {
            return audioPool[clipname];
        }
        else
        {
            audioPool.Add(clipname, (AudioClip)Resources.Load("Audio/"+clipname));
            return audioPool[clipname];
        }
    }

    public void SetBgmVolume(float value )
    {
        GameMain.saveData.BGM_Volume = value;
        Bgm.volume = GameMain.saveData.BGM_Volume;
    }

    public void SetSoundVolume(float value)
    {
        GameMain.saveData.Sound_Volume = value;
        syncSound.volume = GameMain.saveData.Sound_Volume;
    }


}
