/*
 * Plays music, effects and background noise through the first three AudioSources on this object,
 * in component order, so three must be present. lastToneTime throttles PlayTone: a tone plays only
 * once more than 0.03 s have passed since it, and the goal, win and game-over effects set it a
 * second ahead to hold tones back.
 */
using UnityEngine;

public class Sound : MonoBehaviour {

	public AudioClip[] scale;
	public AudioClip[] noise;
	public AudioClip gameover;
	public AudioClip switchSound;
	public AudioClip inGoalSound;
	public AudioClip track01;
	public AudioClip track02;
	public AudioClip track03;
	public AudioClip win;
	private float lastToneTime;
	private AudioSource musicSource;
	private AudioSource sfxSource;
	private AudioSource noiseSource;

	// Use this for initialization
	void Start () 
	{
		AudioSource[] sources = GetComponents<AudioSource>();
		musicSource = sources[0];
		sfxSource = sources[1];
		noiseSource = sources[2];
		musicSource.clip = track01;
		musicSource.Play();
	}

	public void PlayTone()
	{
		if(Time.time - 0.03f > lastToneTime)
		{
			int rand = Random.Range(0, scale.Length);
			GetComponent<AudioSource>().PlayOneShot( scale[ rand ] );
			lastToneTime = Time.time;
		}
	}

	public void PlayMusicTrack(int num)
	{
		// Values 0 to 2 select a track; any other value leaves the music unchanged.
		if(num == 0)
		{
			musicSource.clip = track01;
			musicSource.Play();
		}
		else if(num == 1)
		{
			musicSource.clip = track02;
			musicSource.Play();
		}
		else if(num == 2)
		{
			musicSource.clip = track03;
			musicSource.Play();
		}
		
	}

	public void PlayNoise()
	{
		noiseSource.PlayOneShot( noise[ Random.Range(0, noise.Length) ] );
	}

	public void PlayGameOver()
	{
		sfxSource.PlayOneShot( gameover );
		lastToneTime = Time.time + 1;
	}

	public void PlaySwitch()
	{
		sfxSource.PlayOneShot( switchSound );
		lastToneTime = Time.time;
	}
	
	public void PlayGoal()
	{
		sfxSource.PlayOneShot( inGoalSound );
		lastToneTime = Time.time + 1;
	}

	public void PlayWin()
	{
		sfxSource.PlayOneShot( win );
		lastToneTime = Time.time + 1;
	}
}
