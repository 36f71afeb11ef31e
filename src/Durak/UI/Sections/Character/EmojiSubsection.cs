/*
 * Shows a title and an EmojiSlotManager built from PlayerState.Emojies. The manager opens the
 * collection from activeEmojiCollection, turned from 1-based to 0-based. The subsection starts
 * hidden. Each player state change removes the manager and builds a new one from the current data.
 */
using System.Collections.Generic;
using LanteTra.Net.Request;
using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.UI.Sections;
using Durak.Progress;
using UnityEngine;

namespace Durak.UI.Sections.Character
{
	public class EmojiSubsection : Subsection
	{
		private EmojiSlotManager emManager;

		public EmojiSubsection(Character_Section character_Section) : base(character_Section)
		{
			SetName("EmojiSubsection");
			Hide();
			Atlas atlas = Atlas.Get ("game");
			LanteTra.UI.Font.Font font = LanteTra.UI.Font.Font.Get( "BlocExtCondC" );
			CreateEmojiTitle();

			emManager = new EmojiSlotManager(PlayerState.Emojies).AppendTo(this) as EmojiSlotManager;
			emManager.ActivateCollection(PlayerState.activeEmojiCollection - 1);
			PlayerState.onStateChanged += PlayerStateOnOnStateChanged;
		}

		public override string subsectionName { get { return "emoji"; } }

		/// <summary>
		/// Rebuilds the manager instead of updating it, so the slots and active collection match
		/// the new state.
		/// </summary>
		private void PlayerStateOnOnStateChanged()
		{
			emManager.Remove();
			emManager = new EmojiSlotManager(PlayerState.Emojies).AppendTo(this) as EmojiSlotManager;
			emManager.ActivateCollection(PlayerState.activeEmojiCollection - 1);
		}
				
		private void CreateEmojiTitle()
		{
			Atlas mm_atlas = Atlas.Get("mainmenu_2");

			TexturedRect title = new TexturedRect().SetSprite(mm_atlas["pvp_title_back"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("center:0sh;top:0.14sh;")
				.SetName("chestSectionTitle")
				.AppendTo(this)
				as TexturedRect;
			
			Label titleLabel = new Label(new Unit(0.043f, SUnit.screenHeight), 
				TextAlign.center,TextVAlign.top)
				.SetLocalization("emoji.title")
				.Style("center:0sh;top:0.009sh;width:100%;color:#fcfcfc;")
				.AppendTo(title).SetName("windowTitle") as Label;

			titleLabel.SDF_Effect_Stroke(new Color(0f, 0f, 0f), 0.2f, 0.7f);
		}

		public override void Remove ()
		{
			// Unsubscribes so PlayerState stops rebuilding a manager inside a removed subsection.
			PlayerState.onStateChanged -= PlayerStateOnOnStateChanged;
			base.Remove ();
		}
	}
}
