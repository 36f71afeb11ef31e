using LanteTra.UI;
using LanteTra.UI.Font;
using Durak.Progress;
using UnityEngine;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font.Font;

namespace Durak.UI
{
	/// <summary>
	/// The player's resources across the top of the screen: energy (or the unlimited sign), gold
	/// and crystals, kept in step with PlayerState. In the main menu a tap on the energy opens the
	/// energy window.
	/// </summary>
	public class TopBar : Rect
	{
		Label energyLabel, goldLabel, diamondLabel;
		TexturedRect unlimitIcon;
		bool shownUnlimit;

		public TopBar()
		{
			Atlas atlas = Atlas.Get("mainmenu");
			Font font = Font.Get("BlocExtCondC");
			Style("width:100%;height:0.07sh;left:0sh;top:0sh;z-index:30;").SetName("TopBar");

			Rect energy = Group("Energy", "left:0.02sh;", atlas["energy_large_icon"], font, out energyLabel);
			unlimitIcon = new TexturedRect().SetSprite(atlas["unlimitIconLarge"])
				.Style("left:0.05sh;middle:0sh;width:0.07sh;height:0.035sh;")
				.SetName("unlimitIcon").AppendTo(energy) as TexturedRect;
			energy.OnTap((s, e) =>
			{
				if (LanteTra.Environment.current is Environments.MainMenu)
					new EnergyWindow();
			});
			Group("Gold", "center:0sh;", atlas["toppanel_gold"], font, out goldLabel);
			Group("Crystals", "right:0.02sh;", atlas["toppanel_crystal"], font, out diamondLabel);

			PlayerState.onStateChanged += Refresh;
			Refresh();
		}

		Rect Group(string name, string place, AtlasSprite icon, Font font, out Label label)
		{
			Rect group = new Rect().Style(place + "top:0.01sh;width:0.16sh;height:0.05sh;").SetName(name).AppendTo(this) as Rect;
			new TexturedRect().SetSprite(icon).Style("left:0sh;middle:0sh;width:0.045sh;height:0.045sh;")
				.SetName(name + "Icon").AppendTo(group);
			label = new Label(font, new Unit(0.032f, SUnit.screenHeight), TextAlign.left, TextVAlign.top)
				.Style("left:0.05sh;top:0.008sh;width:0.11sh;color:#ffffff;")
				.SetName(name + "Label").AppendTo(group) as Label;
			label.SDF_Effect_Stroke(new Color(0, 0, 0), 0.15f, 0.1f);
			return group;
		}

		void Refresh()
		{
			shownUnlimit = PlayerState.energyUnlimit;
			energyLabel.SetText(shownUnlimit ? string.Empty : PlayerState.energy + "/" + PlayerState.maxEnergy);
			if (shownUnlimit)
				unlimitIcon.Show();
			else
				unlimitIcon.Hide();
			goldLabel.SetText(PlayerState.gold.ToString());
			diamondLabel.SetText(PlayerState.diamond.ToString());
		}

		/// <summary>
		/// Unlimited energy also ends by time alone.
		/// </summary>
		public override void Update()
		{
			base.Update();
			if (shownUnlimit != PlayerState.energyUnlimit)
				Refresh();
		}

		public override void Remove()
		{
			PlayerState.onStateChanged -= Refresh;
			base.Remove();
		}
	}
}
