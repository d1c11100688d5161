/*
 * Three ordered levels, valued 0 to 2; Primary is the default.
 */
namespace Acoustics
{
	public enum Level
	{
		Primary,
		Secondary,
		Tertiary
	}
}
