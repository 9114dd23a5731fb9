/*
 * Plays clips looked up in ObjectCache on one or two AudioSources added to the owner's GameObject;
 * two sources let music cross-fade from the active source to the other one. One-shot sounds go
 * straight to the active source, while delayed sounds and music fades run as coroutines started on
 * the owner. Stop sets isHalt, which suppresses pending delayed sounds and aborts a running fade,
 * and each play call clears it again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

class AudioChannel
{
	AudioSource[] source;
	int activeId;
	bool canBlend;

	AudioManager owner;

	/// <summary>
	/// Set while a fade runs; DoPlayMusic waits on it so fades run one after another instead of
	/// fighting over the two sources.
	/// </summary>
	bool blending;
	bool isHalt;

	public AudioChannel(AudioManager owner, bool canBlend)
	{
		if (canBlend)
		{
            source = new AudioSource[2];
            source[0] = owner.gameObject.AddComponent<AudioSource>();
            source[1] = owner.gameObject.AddComponent<AudioSource>();
		}
		else{
			source = new AudioSource[1];
            source[0] = owner.gameObject.AddComponent<AudioSource>();
		}

		this.owner = owner;
		this.canBlend = canBlend;
	}

	public void PlaySound(string soundFullName, float volume = 1.0f)
	{
		AudioClip clip = SingletonBehaviour<ObjectCache>.instance.SharedObject(soundFullName) as AudioClip;
		if (clip == null)
        {
            Debug.LogError(string.Format("no sound with name {0}", soundFullName));
			return;
        }

		isHalt = false;
		source[activeId].PlayOneShot(clip, volume);
	}

	IEnumerator DoPlaySoundDelay(AudioClip clip, float delaySec, float volume)
	{
		if (delaySec > 0)
		{
			yield return new WaitForSeconds(delaySec);
		}
		// A Stop during the wait suppresses the sound only if no later play call has cleared
		// isHalt in the meantime.
		if (!isHalt)
		{
			source[activeId].PlayOneShot(clip, volume);
		}
	}

	public void PlaySoundDelay(string soundFullName, float delaySec, float volume = 1.0f)
	{
		AudioClip clip = SingletonBehaviour<ObjectCache>.instance.SharedObject(soundFullName) as AudioClip;
		if (clip == null)
        {
            Debug.LogError(string.Format("no sound with name {0}", soundFullName));
			return;
        }

		isHalt = false;
		owner.StartCoroutine(DoPlaySoundDelay(clip, delaySec, volume));
	}

	IEnumerator DoPlayMusic(AudioClip clip, bool isLoop, float sec)
    {
		while (blending)
		{
			yield return null;
		}

		blending = true;

		int newActiveId = activeId == 0 ? 1 : 0;
        source[newActiveId].clip = clip;
        source[newActiveId].loop = isLoop;
        source[newActiveId].Play();

		float startTime = Time.time;
		float currTime = startTime;
		// Volume ramps linearly: with sec = 2, after 0.5 s the new source is at 0.25 and the old
		// one at 0.75. A sec of 0 or less skips the loop and swaps at once.
		while (currTime - startTime < sec && !isHalt)
		{
			float blend = Mathf.Clamp01( (currTime - startTime) / sec );
			source[newActiveId].volume = blend;
			if (source[activeId].isPlaying)
			{
				source[activeId].volume = 1.0f - blend;
			}

			yield return null;
			currTime = Time.time;
		}

		if (!isHalt)
		{
			source[activeId].Stop();
			source[activeId].clip = null;
			source[newActiveId].volume = 1.0f;
			activeId = newActiveId;
		}
		else{
			// Halted mid-fade: the incoming source is dropped and activeId stays, so the active
			// source is the one Stop already silenced.
			source[newActiveId].Stop();
			source[newActiveId].clip = null;
		}

		blending = false;
    }

    public void PlayMusic(string soundFullName, bool isLoop, float fadeSec)
	{
        // && binds tighter than ||, so this skips a request whose name matches the active clip,
        // and every request on a single-source channel.
        if (source[activeId].clip != null && source[activeId].clip.name == soundFullName || !canBlend)
		{
			return;
		}

        AudioClip clip = SingletonBehaviour<ObjectCache>.instance.SharedObject(soundFullName) as AudioClip;
		if (clip == null)
		{
			Debug.LogError(string.Format("no sound with name {0}", soundFullName));
			return;
		}

		isHalt = false;
        owner.StartCoroutine(DoPlayMusic(clip, isLoop, fadeSec));
    }

	public void Stop()
	{
		isHalt = true;
        // Only the active source is stopped here; a source still fading in is stopped by
        // DoPlayMusic once it sees isHalt.
        source[activeId].Stop();
        source[activeId].clip = null;
	}

	public int priority
	{
		get 
		{
            return source[activeId].priority;
		}

		set 
		{
            if (canBlend)
            {
			    source[0].priority = value;
				source[1].priority = value;
            }
            else
            {
				source[activeId].priority = value;
            }
		}
	}
}
