/*
 * Loads a song clip from bundled resources, local storage or a streamed file, and keeps a smoothed
 * playback clock for it. BeginTrack stores the sync offset and starts the LoadSongs coroutine.
 * StartPlayback arms FixedUpdate, which counts a negative offset up to zero, starts the clip, then
 * keeps previousTime close to the clip's real sample position. currentTime is previousTime
 * stretched by a stored percentage. The getters floor values to steps of minStep. For local
 * sources, OnAudioFilterRead rewrites the channel mix.
 */
using UnityEngine;
using System.Collections;

public class Musica : MonoBehaviour
{
	private bool playAudio = false;
	private float currentTime;
	private float previousTime;
	private float minStep;
	private string audioPath;
	private float lengthPercent;
	private bool streamSound = false;
	private float syncPitch = 0;
	private float delaySong = 0;
	private bool disableLoop = false;
	private bool blockSoundLoop = false;

	void Start()
	{
		// 0.020833334 is 1/48, so getCutFloat floors times to 1/48 s steps. For example, 0.03
		// becomes floor(1.44) * 0.0208 = 0.0208.
		minStep = 0.020833334f;
	}
	
	public void BeginTrack(int songID, int songStatus, float syncPitchMusic)
	{
		syncPitch = syncPitchMusic;
		delaySong = syncPitchMusic;
		
		// Offsets above -1.5 become 0. An offset of -2.0 is kept, so FixedUpdate counts delaySong
		// from -2.0 up to 0 before the clip plays.
		if (syncPitch > -1.5f)
		{
			syncPitch = 0.0f;
			delaySong = 0.0f;
		}
		
		currentTime = syncPitch;
		
		StartCoroutine(LoadSongs(songID, songStatus));
	}
	
	IEnumerator LoadSongs(int songID, int songStatus)
	{		
		//------- Carrega Musica do Resources
		if (songStatus == 0)
		{			
			audio.clip = Resources.Load ("song-" + songID) as AudioClip;
			blockSoundLoop = true;
		}
		//------- Carrega Musica do Internal Storage
		else if (songStatus == 1)
		{
			string fileName = Codec.Encode ("song-" + songID);	
			WWW www = new WWW("file://" + Application.persistentDataPath + "/" + fileName + ResourceStringProvider.LookupString(15780));
			while (!www.isDone) yield return null;
			
			audio.clip = www.GetAudioClipCompressed(false, AudioType.MPEG);
			blockSoundLoop = true;
		}
		//------- Carrega Musica Streaming
		else if (songStatus == 2)
		{
			audioPath = PathProvider.GetDataPath();
			audioPath = audioPath.Replace(ResourceStringProvider.LookupString(14213), string.Empty);
			string streamFile = Codec.LoadString(ResourceStringProvider.LookupString(14294));
			WWW www = new WWW ("file://" + audioPath + ResourceStringProvider.LookupString(14302) + streamFile);
			while (!www.isDone) yield return null;
			
			audio.clip = www.GetAudioClipCompressed(false, AudioType.MPEG);
			// A streamed clip keeps blockSoundLoop false, so OnAudioFilterRead leaves its samples
			// alone and SetFullMix changes volume instead.
			blockSoundLoop = false;
		}
		
		streamSound = true;
		audio.loop = false;
		
		// A stored time is turned into a percentage of clip length. For example, 0.5 s on a 100 s
		// clip gives 0.5, so at previousTime 60 s currentTime is 60.3 s.
		lengthPercent = (Codec.LoadFloat(ResourceStringProvider.LookupString(14281)) * 100) / audio.clip.length;
	}
	
	public void StartPlayback()
	{
		playAudio = true;
	}
	
	public void StopTrack()
	{		
		// The clip is stopped only once the delay has run out and FixedUpdate has not already
		// stopped it near the end. Resetting the clocks to the offset makes the next StartPlayback
		// count the delay again.
		if (disableLoop == false && delaySong >= 0.0f)
		{
			audio.Stop();
		}
		
		previousTime = 0.0f;
		currentTime = syncPitch;
		delaySong = syncPitch;
		playAudio = false;
		disableLoop = false;
	}
	
	public void ResetFlags()
	{
		playAudio = false;
		disableLoop = false;
	}
	
	public void PauseTrack()
	{
		playAudio = false;
		
		if (delaySong >= 0.0f)
		{
			audio.Pause();
		}
	}
	
	void OnAudioFilterRead(float[] data, int channels)
	{
		if (blockSoundLoop)
		{
			int index = 0;
			// Samples are interleaved and index moves by channels, so with stereo each step is one
			// left/right frame. With streamSound false, right is copied into left. With it true,
			// both become the sum: L 0.2 and R 0.3 give 0.5 in each.
			while (index + 1 < data.Length)
			{
				if (streamSound == false)
				{
					data[index] = data[index + 1];
				}
				else
				{
					data[index] = data[index] + data[index + 1];
					data[index + 1] = data[index];
				}
				
				index += channels;
			}
		}
	}
	
	void FixedUpdate ()
	{
		if (playAudio)
		{
			if (delaySong >= 0.0f)
			{
				// The clip is stopped 0.2 s before its end and disableLoop is set. From then on
				// updateCurrentTime advances the clock by frame time alone.
				if (disableLoop == false
                  && audio.time >= audio.clip.length - 0.2)
				{
					audio.Stop();
					disableLoop = true;
				}
				
				// This also resumes after PauseTrack, which leaves isPlaying false. Each start
				// sets volume back to 1, replacing a 0.5 set by SetFullMix.
				if (! audio.isPlaying
                  && audio.clip.isReadyToPlay
                  && disableLoop == false)
                {
		         	audio.Play();
                    audio.loop = false;
                    SetVolume(1.0f);
                }
				
				if ( (audio.isPlaying
                  && audio.clip.isReadyToPlay)
                  || disableLoop)
                {
					updateCurrentTime();
				}
			}
			else
			{
				// Inside FixedUpdate, Time.deltaTime is the fixed step, so a negative delay rises
				// by one step per call and currentTime follows it.
				delaySong = delaySong + Time.deltaTime;
				currentTime = delaySong;
			}
		}
	}
	
	public float GetDisplayTime ()
	{
		return getCutFloat (currentTime);
	}
	
	public float GetPlaybackTime ()
	{
		return getCutFloat (previousTime);
	}
	
	public float GetSampleTime ()
	{
		// Gives the raw sample position in seconds: 88200 samples at 44100 Hz gives 2.0.
		return getCutFloat ((float) audio.timeSamples / audio.clip.frequency);
	}
	
	private void updateCurrentTime()
	{
		if (disableLoop)
		{
			previousTime = previousTime + Time.deltaTime;
			currentTime = previousTime;
		}
		else if (audio.timeSamples > 0)
		{
			float soundTimeDiff = getSoundDiffTime();
			
			// diff is the clock minus the audio position. Above 0.08 s or below -0.06 s the clock
			// snaps to the audio. From 0.02 to 0.08 ahead it advances at half speed, from -0.06 to
			// -0.02 at double speed, and otherwise at normal speed. For example, 10.05 against
			// 10.00 gives 0.05, so half speed.
			if (soundTimeDiff > 0.08f)
			{
			 	syncSound ();
			}
			else
			{
				if (getSoundDiffTime() > 0.02f)
				{
					previousTime = previousTime + (0.5f * Time.smoothDeltaTime);
				}
				else if (getSoundDiffTime() > 0)
				{
					previousTime = previousTime + Time.smoothDeltaTime;
				}
				else if (getSoundDiffTime() > -0.02f)
				{
					previousTime = previousTime + Time.smoothDeltaTime;
				}
				else if (getSoundDiffTime() > -0.06f)
				{
					previousTime = previousTime + (2 * Time.smoothDeltaTime);
				}
				else
				{
					previousTime = ((float) audio.timeSamples / audio.clip.frequency);
				}
			}
			
			// The clock never passes the clip length, even while disableLoop lets it advance on
			// frame time.
			if (previousTime >= audio.clip.length)
			{
				previousTime = audio.clip.length;
			}
			
			if (lengthPercent != 0)
			{
				currentTime = previousTime + (previousTime * lengthPercent / 100);
			}
			else
			{
				currentTime = previousTime;
			}
		}
	}
	
	private float getCutFloat (float val)
	{
		float valFloorCut = Mathf.Floor(val / minStep);
		
		return valFloorCut * minStep;
	}
	
	private float getSoundDiffTime()
	{
		// In the last 3 s the difference reads as 0, so no correction happens and the clock moves
		// at normal smoothDeltaTime speed.
		if (previousTime > audio.clip.length - 3.0f)
		{
			return 0;
		}
		
		float diff = previousTime - (float) audio.timeSamples / audio.clip.frequency;
		return diff;
	}
	
	private void syncSound ()
	{
		previousTime = (float) audio.timeSamples / audio.clip.frequency;
	}

	/// <summary>
	/// For local sources, true sums both channels into each channel and false copies the right
	/// channel into both. Streamed sources switch volume between 1 and 0.5 instead.
	/// </summary>
	public void SetFullMix(bool status)
	{			
		if (status)
		{
			if (blockSoundLoop)
			{
				streamSound = true;
			}
			else
			{
				SetVolume(1.0f);
			}
		}
		else
		{
			if (blockSoundLoop)
			{
				streamSound = false;
			}
			else
			{
				SetVolume(0.5f);
			}
		}
	}
	
	public void SetVolume (float v)
	{
		audio.volume = v;
	}
	
	public float GetVolume ()
	{
		return audio.volume;
	}
}
