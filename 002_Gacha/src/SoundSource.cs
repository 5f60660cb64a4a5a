using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 個別制御できるSE.
/// SoundPlayer.InstantinateSoundSource makes one per sound and calls Init once the clip is
/// loaded, which may be after the owner already called Play: the request is kept and the sound
/// starts at Init. The volume is the clip's own volume times the SE master volume, and
/// UpdateAllVolume applies a new master volume to every live source.
/// </summary>
public class SoundSource : MonoBehaviour
{
	private static List<SoundSource> s_SourceList = new List<SoundSource>();

	private AudioSource	m_Source;
	private float		m_BaseVolume = 1.0f;
	private bool		m_IsInit = false;
	private bool		m_PlayRequest = false;
	private bool		m_Loop = false;

	public bool loop
	{
		get { return m_Loop; }
		set
		{
			m_Loop = value;
			if( m_Source != null )
			{
				m_Source.loop = value;
			}
		}
	}

	void Awake()
	{
		m_Source = GetComponent<AudioSource>();
		if( m_Source == null )
		{
			m_Source = gameObject.AddComponent<AudioSource>();
		}
		m_Source.loop = m_Loop;
		s_SourceList.Add( this );
	}

	void OnDestroy()
	{
		s_SourceList.Remove( this );
	}

	public void Init( AudioClip clip, float volume )
	{
		m_BaseVolume = volume;
		m_Source.clip = clip;
		m_Source.loop = m_Loop;
		m_IsInit = true;
		UpdateVolume();

		if( m_PlayRequest )
		{
			m_PlayRequest = false;
			m_Source.Play();
		}
	}

	public void Play()
	{
		if( !m_IsInit )
		{
			m_PlayRequest = true;
			return;
		}
		m_Source.Play();
	}

	public void Stop()
	{
		m_PlayRequest = false;
		if( m_Source != null )
		{
			m_Source.Stop();
		}
	}

	private void UpdateVolume()
	{
		float master = 1.0f;
		if( SoundPlayer.IsAlive() )
		{
			master = SoundPlayer.Instance.audioSeMasterVolume;
		}
		m_Source.volume = m_BaseVolume * master;
	}

	public static void UpdateAllVolume()
	{
		foreach( SoundSource source in s_SourceList )
		{
			if( source != null && source.m_Source != null )
			{
				source.UpdateVolume();
			}
		}
	}
}
