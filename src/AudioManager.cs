/*
 * Owns four AudioChannels on its own GameObject: channel 0 can cross-fade and carries background
 * music, while channels 1 to 3 carry UI, player and enemy sounds. Play calls check the music or
 * sound switch first and pass the clip name to the chosen channel. Turning a switch off stops its
 * channels, and turning it on starts nothing. InitAudios hands every name in the sound table to
 * ObjectCache, where the channels later look clips up.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : SingletonBehaviour<AudioManager>
{

    const int maxChannelCnt = 4;

    public const int bgChannel = 0;
    public const int uiChannel = 1;
    public const int playerChannel = 2;
    public const int enemyChannel = 3;

	List<AudioChannel> channel;

	bool musicEnabled = true;
	bool soundEnabled = true;

	public bool MusicEnabled { get{ return musicEnabled;} 
		set{
			if (value != musicEnabled)
			{
				if (!value)
				{
					channel[0].Stop();
				}
			}
			musicEnabled = value;
		} 
	}

	public bool SoundEnabled { get{ return soundEnabled;} 
		set{
			if (value != soundEnabled)
			{
				if (!value)
				{
					channel[1].Stop();
					channel[2].Stop();
					channel[3].Stop();
				}
			}
			soundEnabled = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		channel = new List<AudioChannel> (maxChannelCnt);
        channel.Add(new AudioChannel(this, true));
        for (int i = 1; i < maxChannelCnt; ++i)
        {
            channel.Add(new AudioChannel(this, false));
        }
		// Unity treats a lower priority as more important (0 highest, 256 lowest), so player and
		// enemy sounds win voices over UI sounds and music.
		channel[playerChannel].priority = 32;
		channel[enemyChannel].priority = 32;
		channel[uiChannel].priority = 64;
        channel[bgChannel].priority = 128;

		gameObject.AddComponent<AudioListener>();
	}

    public void InitAudios()
    {
        IResTable table = ResTableContainer.Get(SoundTbl.soundTblName);
        string[] fullNames = table.GetCol(SoundTbl.sound_name);
        SingletonBehaviour<ObjectCache>.instance.CacheAssets(true, "music", null, null, fullNames);
    }

	public void PlaySound(int channelId, string soundFullName) 
	{
		if (!soundEnabled)
		{
			return;
		}

		// Channel 0 holds music only; ids above 3 are not checked and make the list indexer throw.
		if (channelId == 0)
		{
			Debug.Log("can't play sound in bgchannel");
			return;
		}

		channel[channelId].PlaySound(soundFullName, 1.0f);
	}

	public void PlaySoundDelay(int channelId, string soundFullName, float delaySec) 
	{
        if (!soundEnabled)
        {
            return;
        }

		if (channelId == 0)
		{
			Debug.Log("can't play sound in bgchannel");
			return;
		}
		
		channel[channelId].PlaySoundDelay(soundFullName, delaySec, 1.0f);
	}

	public void PlayBg(string soundFullName, bool isLoop = true, float fadeSec = 2.0f) 
	{
		if (!musicEnabled)
		{
			return;
		}

		channel[bgChannel].PlayMusic(soundFullName, isLoop, fadeSec);
	}

    public void PlayUI(string soundFullName)
	{
        if (!soundEnabled)
        {
            return;
        }

        channel[uiChannel].PlaySound(soundFullName, 1.0f);
	}

	public void HaltAll()
	{
		for (int i = 0; i < channel.Count; ++i)
		{
			channel[i].Stop();
		}
	}
}
