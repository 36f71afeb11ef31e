namespace LanteTra.UI
{
	/// <summary>
	/// What a SpriteAnimator changes besides the frame: size also takes the clip's size.
	/// </summary>
	public enum ApriteAnimatorAffect
	{
		none,
		size
	}
}
