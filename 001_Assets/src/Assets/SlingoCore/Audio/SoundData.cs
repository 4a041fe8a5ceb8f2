/*
 * Builds one sound's settings from the attributes of an XML config node. The constructor reads
 * each attribute through small parse helpers that turn a missing attribute into a default (null,
 * 0, false or full volume). It also normalizes the scene name, file path, delay and volume, and
 * leaves the audio clip unset for a later load. Nodes marked CANVAS stop right after the platform
 * is read.
 */
using System;
using System.Xml;
using UnityEngine;

namespace com.pellano.slingo.audio
{
	public class SoundData
	{

		#region constants

		public const string _filePrefix = "Audio/";
		public const string _fileExtension = ".wav";

		#endregion

		#region properties

		public string error;

		public SoundType type { get; private set; }
		public string scene { get; private set; }
		public string id { get; private set; }
		public string groupId { get; private set; }
		public float volume { get; private set; }
		public float randomVolume { get; private set; }
		public int random { get; private set; }
		public float fadeIn { get; private set; }
		public float fadeOut { get; private set; }
		public float delay { get; private set; }
		public bool isLoop { get; private set; }
		public bool isStream { get; private set; }
		public int rank { get; private set; }
		public float oneShotTime { get; private set; }
		public int oneShotRandom { get; private set; }
		public string file { get; private set; }
		public string platform { get; private set; }
		public string package { get; private set; }
		public AudioClip audioClip { get; set; }

		#endregion

		#region member functions

		public SoundData( XmlNode node )
		{
			if ( node == null )
			{
				Debug.LogError( "Null node passed to SoundInfo constructor. This is not valid." );
			}

			// extract attributes
			var attrs = node.Attributes;

			// reject any sounds that are not android-centric
			this.platform = this.ParseString( attrs[ "platform" ] );

			// not for classic!!!
			if ( this.platform == "CANVAS" )
			{
				// Everything but platform keeps its default here: id and file stay null, volume is
				// 0 and type is the enum's zero value.
				return;
			}

			// grab everything else from the attributes
			this.type = this.ParseSoundType( attrs[ "type" ] );
			this.scene = this.ParseSceneName( attrs[ "scene" ] );
			// package keeps the raw trimmed scene text, while scene above holds the mapped mode
			// name.
			this.package = this.ParseString( attrs[ "scene" ] );
			this.id = this.ParseString( attrs[ "id" ] );
			this.groupId = this.ParseString( attrs[ "groupId" ] );
			this.randomVolume = this.ParseFloat( attrs[ "randomVolume" ] );
			this.random = this.ParseInt( attrs[ "random" ] );
			this.fadeIn = this.ParseFloat( attrs[ "fadeIn" ] );
			this.fadeOut = this.ParseFloat( attrs[ "fadeOut" ] );
			this.delay = this.ParseDelay( attrs );
			this.isLoop = this.ParseBool( attrs[ "loop" ] );
			this.isStream = this.ParseBool( attrs[ "stream" ] );
			this.rank = this.ParseInt( attrs[ "rank" ] );
			this.oneShotTime = this.ParseFloat( attrs[ "oneShotTime" ] );
			this.oneShotRandom = this.ParseInt( attrs[ "oneShotRandom" ] );
			this.file = this.ParseFile( attrs[ "file" ], attrs[ "linkageId" ] );
			this.volume = this.ParseVolume( attrs[ "volume" ] );

			// we're not going to load the actual sounds until they're requested
			this.audioClip = null;
		}


		#endregion

		#region parse functions

		// converts scene strings we might have from older config files ...
		// returns the matching SceneMode or LoadMode name
		private string ParseSceneName( XmlAttribute attr )
		{
			// The checks below run in order on the already replaced string and are case-sensitive.
			// For example, "MAP_TUTORIAL" becomes MapMode at the first check, and the later checks
			// no longer match it. A string with none of the markers passes through unchanged.
			string scene = this.ParseString( attr );

			// map mode string conversions
			if ( scene.Contains( "MAP" ) )
			{
				scene = SceneMode.MapMode.ToString();
			}

			if ( scene.Contains( "CLASSIC" ) || scene.Contains( "MINIGAME" ) )
			{
				scene = SceneMode.ClassicMode.ToString();
			}

			if ( scene.Contains( "TUTORIAL" ) || scene.Contains( "GLOBAL" ) )
			{
				scene = LoadMode.Always.ToString();
			}

			return scene;
		}


		// grab the original linkage id, otherwise default to the file name
		private string ParseFile( XmlAttribute fileAttr, XmlAttribute linkageAttr )
		{
			string file = this.ParseString( fileAttr );
			if ( file == null )
			{
				// Appending an empty string turns a missing linkage id into "", so a node with
				// neither attribute yields just the prefix.
				file = this.ParseString( linkageAttr ) + "";
			}

			// if its an mp3, strip the extension
			if ( file.EndsWith( ".mp3" ) )
			{
				// Replace removes ".mp3" wherever it occurs, not only at the end. For example,
				// "music/theme.mp3" returns "Audio/music/theme".
				file = file.Replace( ".mp3", "" );
			}

			return _filePrefix + file;
		}


		// converts from dbs to a valid scalar (these are usually negative!)
		private float ParseVolume( XmlAttribute attr )
		{
			if ( attr == null )
			{
				return 1f;
			}

			float db = this.ParseFloat( attr );

			// if it's zero, just return full ... because contrary to the old config file it's the default
			if ( db == 0f )
			{
				return 1f;
			}

			// treat very quiet values as silence
			if ( db <= -60f )
			{
				return 0f;
			}

			// Converts decibels to linear gain as 10^(dB/20): -6 gives about 0.50, -20 gives 0.1,
			// and a positive value such as 6 gives about 2.
			return (float)Math.Pow( 10d, db / 20f );
		}


		private bool ParseBool( XmlAttribute attr )
		{
			if ( attr == null )
			{
				return false;
			}

			// Boolean.Parse accepts "true" or "false" in any letter case and throws
			// FormatException for other text such as "1".
			return Boolean.Parse( attr.InnerXml );
		}


		private int ParseInt( XmlAttribute attr )
		{
			if ( attr == null )
			{
				return 0;
			}

			// Uses the current culture and throws on non-integer text; only a missing attribute
			// gives 0.
			return Int32.Parse( attr.InnerXml );
		}


		private float ParseFloat( XmlAttribute attr )
		{
			if ( attr == null )
			{
				return 0f;
			}

			// The invariant culture keeps "0.5" parsing as one half on devices whose locale uses a
			// comma as the decimal separator.
			return Single.Parse( attr.InnerXml, System.Globalization.CultureInfo.InvariantCulture );
		}


		private String ParseString( XmlAttribute attr )
		{
			if ( attr == null )
			{
				return null;
			}

			return attr.InnerXml.Trim();
		}


		private SoundType ParseSoundType( XmlAttribute attr )
		{
			if ( attr != null )
			{
				// Matching ignores case after trimming, so "Music" maps to MUSIC. Missing or
				// unrecognized text falls through to INVALID.
				String typeString = attr.InnerXml.Trim();

				if ( String.Equals( "sound", typeString, StringComparison.OrdinalIgnoreCase ) )
				{
					return SoundType.SOUND;
				}

				if ( String.Equals( "music", typeString, StringComparison.OrdinalIgnoreCase ) )
				{
					return SoundType.MUSIC;
				}

				if ( String.Equals( "voice", typeString, StringComparison.OrdinalIgnoreCase ) )
				{
					return SoundType.VOICE;
				}
			}

			return SoundType.INVALID;
		}

		private float ParseDelay( XmlAttributeCollection attrs )
		{
			if ( attrs == null )
			{
				return 0f;
			}
			
			if ( attrs[ "mobileDelay" ] != null )
			{
				// mobileDelay is added to the base delay rather than replacing it: mobileDelay 0.2
				// with delay 0.5 gives 0.7.
				return ParseFloat( attrs[ "mobileDelay" ] ) + ParseFloat( attrs[ "delay" ] );
			}

			return ParseFloat( attrs[ "delay" ] );
		}

		#endregion
	}
}
