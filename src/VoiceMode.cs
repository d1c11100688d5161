/*
 * Five voice modes, valued 0 to 4; single is the default.
 */
namespace Acoustics
{
	public enum VoiceMode
	{
		single,
		dual,
		detune,
		veloMix,
		veloSw
	}
}
