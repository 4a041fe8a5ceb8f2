/*
 * Kinds of audio, with INVALID first as the default zero value.
 */
namespace com.pellano.slingo.audio
{
	public enum SoundType
	{
		INVALID,
		SOUND,
		MUSIC,
		VOICE
	}
}
