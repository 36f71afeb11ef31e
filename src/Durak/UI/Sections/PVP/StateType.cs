namespace Durak.UI.Sections.PVP
{
	/// <summary>
	/// What a StateHolder plate shows: the rating (rated page) or the stakes score.
	/// </summary>
	public enum StateType
	{
		rating,
		stakes
	}
}
