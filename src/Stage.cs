/*
 * Stage positions whose integer values match their name numbers, leaving gaps.
 */
namespace Acoustics
{
	public enum Stage
	{
		Pos0,
		Pos1,
		Pos2,
		Pos3,
		Pos6 = 6,
		Pos7,
		Pos17 = 17,
		Pos20 = 20,
		Pos49 = 49,
		Pos64 = 64,
		Pos80 = 80,
		Pos85 = 85
	}
}
