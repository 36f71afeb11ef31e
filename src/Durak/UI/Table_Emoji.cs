using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using LanteTra.Net.Request;
using Durak.Progress;
using Application = LanteTra.Application;

namespace Durak.UI
{
	/// <summary>
	/// Emoji at the table: a panel with the five emoji of the active collection, which sends the
	/// tapped one to the other players, and the icons that pop up over a seat.
	/// </summary>
	public class Table_Emoji
	{
		const int timeOut = 5;

		public bool isOpen;

		TexturedRect panel;
		Atlas atlas;
		int lastUse;
		int shown;

		public Table_Emoji()
		{
			atlas = Atlas.Get("emodji_icons");
			panel = new TexturedRect()
				.SetSprite(Atlas.Get("mainmenu_2")["gameitem_panel"])
				.Style("center:0px;bottom:0.11sh;z-index:30;")
				.SetName("emoji_panel").AppendToRoot() as TexturedRect;

			// Collection k holds the emoji ids 5(k-1)+1 to 5k.
			int first = (UnityEngine.Mathf.Max(PlayerState.activeEmojiCollection, 1) - 1) * 5 + 1;
			for (int i = 0; i < 5; i++)
			{
				int id = first + i;
				new TexturedRect()
					.SetSprite(atlas[id.ToString()], SpriteSetMode.textureAndSize)
					.Style("center:" + ((i - 2) * 0.1f) + "sh;middle:0sh;")
					.SetName("emoji_" + id).AppendTo(panel)
					.OnTap((s, e) => CallEmoji(id));
			}
			panel.Hide();
		}

		public void OpenOrClose()
		{
			if (isOpen)
				panel.Hide();
			else
				panel.Show();
			isOpen = !isOpen;
		}

		public void Remove()
		{
			panel.Remove();
		}

		/// <summary>
		/// Like a phrase: at most one emoji per 5 s of server time, shown over the own seat at
		/// once, whatever the server answers.
		/// </summary>
		void CallEmoji(int id)
		{
			if (Application.serverTime < lastUse + timeOut)
				return;
			lastUse = Application.serverTime;
			Api.Execute("table.CallEmoji", (ApiResponse res) => { }, new QueryParam("id", id));
			OpenOrClose();
			ShowEmoji(1, id);
		}

		/// <summary>
		/// Positions are those of Table_Phrases.ShowPhrase: 1 is the own seat at the bottom, 2 to 4
		/// the opponents' seats at the top.
		/// </summary>
		public void ShowEmoji(int position, int emojiId)
		{
			if (position < 1 || position > 4)
				return;
			string place = position == 1
				? "center:-0.212sh;bottom:0.36sh;"
				: "center:" + (0.18f * (position - 1) - 0.177f) + "sh;top:0.17sh;";
			TexturedRect icon = new TexturedRect()
				.SetSprite(atlas[emojiId.ToString()], SpriteSetMode.textureAndSize)
				.Style(place + "z-index:40;")
				.SetName("Emoji " + emojiId).AppendToRoot() as TexturedRect;
			icon.Animate(0.2f, new Scale(new UnityEngine.Vector2(0.5f, 0.5f), new UnityEngine.Vector2(1f, 1f)));
			new Timer(1.5f, () => icon.FadeOut(0.5f, icon.Remove), "table_emoji_" + (++shown));
		}
	}
}
