using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.pellano.slingo.audio
{

	// this is like an audio group
	public class OneShotController : MonoBehaviour
	{

		// we're going to assume that all sounds that are groupId + (1..) and that the number of these is contained within the passed in random

		const float _defaultOneShotDelay = 0.01f;

		// a list of sound datas built from our candidate sounds
		private List< SoundData > _list;


		// index into the list to play next
		private int _marker;

		// the connected audio source instance that will do our playing
		private ConnectedAudioSource _source;


		public OneShotController() {}


		public void Start()
		{
			this._source = gameObject.AddComponent< ConnectedAudioSource >();
		}


		public void Update()
		{
			// roll forward in the playlist if we're free
			// this is -in concept- correct, however the last frame that the source is playing will still think that it's playing, so we will see a frame of silence as soon as we advance another
			if ( this._source.FinishedPlaying() )
			{
				this.AdvanceOneShot();
			}
		}


		public void Play( string oneShotId /* the id of the one shot sound set for which we are one-shotting */ )
		{
			// use the bool? -No- bang-operator! no null string ids for you!
			if ( oneShotId == null || oneShotId.Length == 0 )
			{
				return;
			}

			InnerPlay( oneShotId );
		}

		public void PlayById( string soundId /* the id of the one shot sound set for which we are one-shotting */ )
		{
			this.InnerPlay( soundId );
		}

		public void Stop()
		{
			this._source.Stop();
		}


		private void InnerPlay( string soundId )
		{
			// use the bool? -No- bang-operator! no null string ids for you!
			if ( soundId == null || soundId.Length == 0 )
			{
				return;
			}

			// grab the passed in id
			SoundData soundData = AudioManager.instance.GetSoundDataById( soundId );

			if ( soundData != null )
			{
				// grab the group id from here, build the list
				this.BuildOneShotList( soundData.groupId, soundData.random );
				this.LaunchOneShot();
			}
		}


		private void LaunchOneShot()
		{
			if ( this._list == null || this._list.Count <= 0 )
			{
				return;
			}

			// play the thing in the marker!
			SoundData sound = this._list[ this._marker ];
			// oneShotTime is passed as the delay and replaces the sound's own delay when it is 0
			// or more.
			float additionalDelay = sound.oneShotTime;

			this._source.Play( sound, additionalDelay );
		}


		private void AdvanceOneShot()
		{
			// increment the index
			this._marker++;

			// if we're out of bounds, loop back around and shuffle
			if ( this._marker >= this._list.Count )
			{
				this.ShuffleList();
			}

			// otherwise just do a LaunchOneShot, it will attempt and fail if it already played etc
			this.LaunchOneShot();
		}


		private void BuildOneShotList( string groupId, int numSounds )
		{
			// reallocate dude, whatever
			this._list = new List< SoundData >();

			// all sound ids in the group follow the root id + number format without exception,
			// so we just keep building off of the root id and grab things from the AudioManager
			for ( int i = 1; i <= numSounds; i++ )
			{
				// The index is appended as text, so the ids start at groupId + "1" and end at
				// groupId + numSounds.
				SoundData sound = AudioManager.instance.GetSoundDataById( groupId + i );

				// A looping sound is only logged and still added to the list.
				if ( sound.isLoop )
				{
					Debug.LogError( "one shot sounds should not loop this way" );
				}

				this._list.Add( sound );
			}

			// shuffle the things!
			this.ShuffleList();
		}


		private void ShuffleList()
		{
			// Knuth shuffle! From http://stackoverflow.com/questions/273313/randomize-a-listt-in-c-sharp
			int n = this._list.Count;

			// Fisher–Yates: k is drawn from 0..n-1 before n drops, then slot k is swapped with the
			// last unshuffled slot n.
			while ( n > 1 )
			{
				int k = AudioManager.instance.random.Next( n );
				n--;
				SoundData value = this._list[ k ];
				this._list[ k ] = this._list[ n ];
				this._list[ n ] = value;
			}

			// The marker resets after every shuffle, including the first one after building the
			// list.
			this._marker = 0;
		}

	}

}
