/*
 * Plays looping clips on a fixed pool of AudioSources added to one GameObject, giving back a
 * handle for each Play call. Slots 0 to playCount-1 are the ones in use, so Play takes slot
 * playCount. Stop keeps the used range packed by swapping the freed slot with the top one before
 * releasing it. Fade-outs run as coroutines hosted on SoundPlayer.Instance, and Play cancels any
 * pending fade on the slot it reuses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoopSoundHandle {
	public int id = 0;
	public int slot = -1;
}

/// <summary>
/// ループ可能なサウンドの再生制御
/// </summary>
public class LoopSoundController {
    /// <summary>
    /// Handles not yet stopped; Stop ignores any handle missing from this set, so a second Stop on
    /// the same handle does nothing.
    /// </summary>
    HashSet<LoopSoundHandle>	handleList = new HashSet<LoopSoundHandle>();
	AudioSource[]				sourceList;
	IEnumerator[]				fadeCoroutine;
	int							playCount = 0;
	
	public LoopSoundController(int maxPlayNum, GameObject go) {
		sourceList		= new AudioSource[maxPlayNum];
		fadeCoroutine	= new IEnumerator[maxPlayNum];
		for(int i = 0;i < maxPlayNum; ++i) {
			sourceList[i] = go.AddComponent <AudioSource>();
		}
	}

	public LoopSoundHandle Play(AudioClip clip, float volume) {
		LoopSoundHandle handle = new LoopSoundHandle();
		handleList.Add(handle);
		// When every source is busy, the handle keeps slot -1 and no sound plays, but the handle
		// is still tracked; a null clip still claims a slot.
		if( playCount < sourceList.Length ) {
			handle.slot = playCount;
			if( clip ) {
				if( fadeCoroutine[playCount] != null ) {
					SoundPlayer.Instance.StopCoroutine(fadeCoroutine[playCount]);
					fadeCoroutine[playCount] = null;
				}
				sourceList[playCount].clip   = clip;
				sourceList[playCount].volume = volume;
				sourceList[playCount].loop   = true;
				sourceList[playCount].Play();
			}
			++playCount;
		}
		return handle;
	}

	public void Stop(LoopSoundHandle handle, float fadeSec = 0.0f) {
		if( !handleList.Contains(handle) ) return;
		handleList.Remove(handle);
		// The handle's slot is first swapped into the top slot (playCount-1), which is then released.
		if( handle.slot >= 0 && handle.slot < playCount ) {
			int top = playCount-1;
			if( handle.slot != top ) {
				AudioSource tmpSource		= sourceList[handle.slot];
				sourceList[handle.slot]		= sourceList[top];
				sourceList[top]				= tmpSource;
				IEnumerator tmpFade			= fadeCoroutine[handle.slot];
				fadeCoroutine[handle.slot]	= fadeCoroutine[top];
				fadeCoroutine[top]			= tmpFade;
				// Whichever live handle pointed at the top slot now owns the freed one; for
				// example, stopping slot 0 with playCount 3 moves slot 2's handle to 0.
				foreach( LoopSoundHandle h in handleList ) {
					if( h.slot == top ) h.slot = handle.slot;
				}
			}
			handle.slot = -1;
			if( fadeSec <= 0.0f ) {
				sourceList[playCount-1].Stop();
			}else {
				fadeCoroutine[playCount-1] = AudioFadeOut(fadeSec, sourceList[playCount-1]);
				SoundPlayer.Instance.StartCoroutine(fadeCoroutine[playCount-1]);
			}
			--playCount;
		}
	}

	public void StopAll() {
		handleList.Clear();
		playCount = 0;
		foreach( AudioSource source in sourceList ) {
			source.Stop();
		}
	}

	IEnumerator AudioFadeOut(float sec, AudioSource source)
    {
        float startTime = Time.time;
        float startVolume = source.volume;
        while( (Time.time-startTime) < sec ){
            source.volume = (1.0f - (Time.time-startTime) / sec) * startVolume;
            yield return null;
        }
        source.volume = 0.0f;//最後に完全に0にする
        yield return null;
        source.Stop();
    }
}
