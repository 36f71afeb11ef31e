/*
 * Names the three event kinds a SpriteAnimator can report: clipChanged, ended and loop.
 */
namespace LanteTra.UI
{
	public enum SpriteAnimatorEvent
	{
		clipChanged,
		ended,
		loop
	}
}
