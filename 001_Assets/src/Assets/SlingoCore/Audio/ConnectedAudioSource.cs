using System;
using System.Collections.Generic;
using UnityEngine;
using com.pellano.slingo.audio;

namespace com.pellano.slingo.audio
{

	// this isn't the best class for game sounds, since we can only play one at a time here
	// basically we will use this to handle all music, voice, and one-shot publisher type sounds (intro, tutorial, new puzzle, etc)

	public class ConnectedAudioSource : MonoBehaviour
	{
		#region member variables

		//	one weakpoint here is no syncronization for changing values in parallel (play/fade, delay/fade, etc) we're just going to have to watch out for this
		private Queue<IAudioOp> opsQueue = new Queue<IAudioOp>();

		private bool paused = false;

		#endregion

		#region object management

		public ConnectedAudioSource()
		{
			// initialize to nothing playing
			this.audioSource = null;
			this.soundData = null;
			this.startedPlaying = false;
		}

		public AudioSource audioSource
		{
			get;
			set;
		}

		public SoundData soundData
		{
			get;
			set;
		}

		private Boolean startedPlaying
		{
			get;
			set;
		}

		#endregion

		#region unity overrides

		public void Start()
		{
			// The AudioSource is created here, so Play, Pause, SetVolume and the other calls rely
			// on Start having run.
			this.audioSource = gameObject.AddComponent<AudioSource>();
		}


		public void Update()
		{
			// Looped clips are stream clips that exceed the streaming buffer. Currently unused, but here for future use cases.
			bool stream_loop = ( soundData != null && soundData.isLoop && soundData.isStream );

			// A clip counts as ended only if it was started and not paused, since a paused
			// AudioSource also reports isPlaying as false.
			if ( startedPlaying && ! this.paused && ! this.audioSource.isPlaying )
			{
				// do a proper cleanup! if it's a stream loop, simulate looping. If not, just stop.
				if ( stream_loop )
				{
					// Stopping without clearing soundData keeps the clip data so InnerPlay can
					// restart the same sound.
					this.InnerStop(false);
					this.InnerPlay();
				}
				else
				{
					this.InnerStop( false );
				}
			}
			// update any durations
			this.ProcessOperations();
		}

		#endregion

		public void Play( SoundData soundData, float delay = -1f )
		{
			this.soundData = soundData;
			this.Play( delay );
		}

		#region audio control

		public void InnerPlay()
		{
			// Error sounds store their respective errors.
			if ( ! String.IsNullOrEmpty( soundData.error ) )
			{
				return;
			}

			// streaming vs decompress loading happens automatically in unity if the loading state is correctly set in the audiomanager, which it should already be by the time we get here, so we don't have to worry about about it
			this.audioSource.clip = this.soundData.audioClip;
			this.audioSource.loop = this.soundData.isLoop;

			this.audioSource.Play();

			// we were able to play, so remind this object so that we can stop it later
			if ( ! this.audioSource.isPlaying )
			{
				return;
			}

			this.startedPlaying = true;
			this.paused = false;
		}


		public void Play( float delay = -1f )
		{
			// shouldn't overlap for SFX, will get confusing all up in all of this ... so let's just stomp any existing ops
			ClearOps();

			// fetch the sound from the audiomanager if not fetched
			if ( this.soundData.audioClip == null )
			{
				// The fetch is queued first so the clip is loaded before the delay, volume and
				// play ops run after it.
				RequestOp( new FetchOp( this ) );
			}

			// the soundData has a delay, but we'll allow this call to override it if present
			float realDelay = delay >= 0f ? delay : this.soundData.delay;

			if ( realDelay > 0 )
			{
				RequestOp( new DelayOp( this, realDelay ) );
			}

			if ( this.soundData.fadeIn > 0 )
			{
				// Volume drops to 0 before playing so the fade starts from silence rather than a
				// full-volume blip.
				RequestOp( new ChangeVolumeOp( this, 0 ) );
				RequestOp( new PlayOp( this ) );
				RequestOp( new FadeOp( this, 0, this.soundData.volume, this.soundData.fadeIn ) );
			}
			else
			{
				RequestOp( new ChangeVolumeOp( this, this.soundData.volume ) );
				RequestOp( new PlayOp( this ) );
			}
		}

		public void Stop( bool clearSoundData = true )
		{
			// Clearing first drops any Play sequence still waiting in the queue.
			ClearOps();

			if ( soundData == null || this.audioSource == null )
			{
				return;
			}

			if ( this.soundData.fadeOut > 0 )
			{
				// The fade starts from the current volume, so stopping mid fade-in does not jump
				// back up to soundData.volume.
				RequestOp( new FadeOp( this, this.audioSource.volume, 0, this.soundData.fadeOut ) );
			}

			// StopOp is queued after the fade, so the source stops only once the fade has
			// finished.
			RequestOp( new StopOp( this, clearSoundData ) );
		}

		public void InnerStop( bool clearSoundData = true )
		{
			if ( this.soundData == null || this.audioSource == null )
			{
				return;
			}

			// Error sounds store their respective errors.
			if ( !String.IsNullOrEmpty( soundData.error ) )
			{
				Debug.LogWarning( "Error trying to stop " + soundData.file + ": " + soundData.error );
				return;
			}

			this.startedPlaying = false;
			this.paused = false;

			this.audioSource.Stop();
			this.audioSource.clip = null;

			// With clearSoundData false the data stays in place, so the same sound can be played
			// again.
			if ( ! clearSoundData )
			{
				return;
			}

			this.soundData = null;
		}

		public void Pause()
		{
			this.audioSource.Pause();
			this.paused = true;
		}

		public void Mute()
		{
			SetMute( true );
		}

		public void Unmute()
		{
			SetMute( false );
		}

		public void SetMute( bool mute )
		{
			this.audioSource.mute = mute;
		}

		public bool IsPlaying()
		{
			return this.audioSource.isPlaying;
		}

		public bool FinishedPlaying()
		{
			// This uses the same test as the end check in Update, so it is true from the frame the
			// clip ends until a stop or replay.
			return this.startedPlaying && ! this.paused && ! this.audioSource.isPlaying;
		}

		#endregion

		public void SetVolume( float volume )
		{
			this.audioSource.volume = volume;
		}

		#region operations management

		protected void ProcessOperations()
		{
			bool waitForNext = false;

			// Only the head op is updated; a FINISHED op is dequeued and the next one runs in the
			// same frame, while IN_PROGRESS waits for the next frame.
			while ( opsQueue.Count > 0 && !waitForNext )
			{
				IAudioOp op = opsQueue.Peek();

				AudioOpResult result = op.Update();

				switch ( result )
				{
					case AudioOpResult.FINISHED:
						{
							// we're done with this, so dequeue it and go to the next iteration
							opsQueue.Dequeue();
							break;
						}

					case AudioOpResult.IN_PROGRESS:
						{
							// wait for next frame before we (maybe) continue processing
							waitForNext = true;
							break;
						}
				}
			}
		}

		protected void RequestOp( IAudioOp op )
		{
			opsQueue.Enqueue( op );
		}

		protected void ClearOps()
		{
			opsQueue.Clear();
		}

		#endregion
	}

}
