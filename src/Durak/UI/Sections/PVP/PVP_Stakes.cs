using Durak.UI.Windows;

namespace Durak.UI.Sections.PVP
{
	/// <summary>
	/// The stakes page: the player's name and stakes score, with the info button that opens the
	/// recent winners and the rules.
	/// </summary>
	public class PVP_Stakes : Section
	{
		public PVP_Stakes()
		{
			new StateHolder(StateType.stakes, () => new PVP_StakeInfo()).AppendTo(this);
			CreateTitle("bottommenu.pvp2", 0.2f);
		}
	}
}
