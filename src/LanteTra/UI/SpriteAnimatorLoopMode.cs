/*
 * Three loop modes for a sprite animation: none, repeat or pingPong.
 */
namespace LanteTra.UI
{
	public enum SpriteAnimatorLoopMode
	{
		none,
		repeat,
		pingPong
	}
}
