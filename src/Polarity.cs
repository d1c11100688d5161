/*
 * Two polarity values; Primary is zero and the default.
 */
namespace Acoustics
{
	public enum Polarity
	{
		Primary,
		Secondary
	}
}
