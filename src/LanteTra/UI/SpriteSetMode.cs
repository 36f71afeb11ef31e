namespace LanteTra.UI
{
	/// <summary>
	/// textureAndSize also takes the sprite's width and height.
	/// </summary>
	public enum SpriteSetMode
	{
		textureAndSize
	}
}
