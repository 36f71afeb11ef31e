/*
 * Hosts four subsections (avatar, emoji, phrases and a plain one) and a row of four tab buttons
 * built in CreateTabButtons. TapOnButton opens the subsection whose position matches the button's
 * partitionIndex and closes the other three. The first Activate selects tab 0.
 */
using UnityEngine;
using LanteTra.Coroutines;
using LanteTra.Net.Request;
using LanteTra.Tools;
using LanteTra.UI;
using LanteTra.UI.Font;
using Durak.Common.Tutorial;
using Durak.Progress;
using GUI = LanteTra.UI.GUI;

namespace Durak.UI.Sections.Character
{
	public class Character_Section : Section
	{
		private Atlas char_atlas;
		private LanteTra.UI.Font.Font BlocExtCondC;
		
		private SubsectionButton[] switchButtons;
		
		private TexturedRect[] SubSecButton;

		private Subsection[] SubSection;
		private int currentSubSection;
		
		private SubsectionButton selectedButton;
		
		public Character_Section ()
		{
			char_atlas = Atlas.Get("character");
			BlocExtCondC = LanteTra.UI.Font.Font.Get("BlocExtCondC");
			SetName("Character_Section");
			currentSubSection = 0;
			
			SubSection = new Subsection[4];
			SubSection[0] = new AvatarSubsection(this).AppendTo(this) as AvatarSubsection;
			SubSection[1] = new EmojiSubsection(this).AppendTo(this) as Subsection;
			SubSection[2] = new PhrasesSubsection(this).AppendTo(this) as PhrasesSubsection;
            SubSection[3] = new Subsection(this).AppendTo(this) as Subsection;


            CreateTabButtons();
		}

		private void CreateTabButtons()
		{
			switchButtons = new SubsectionButton[4];
			
			// Four square tabs share the screen width minus a border on each side. The pixels that
			// integer division leaves over are split into the left margin. For example, 1080x1000
			// gives border 11, square 1058, button 264 and margin 12, so tabs sit at 12, 276, 540
			// and 804.
			int screenHeight = (int)GUI.active.screenHeight;
			int screenWidth = (int)GUI.active.screenWidth;
			
			int boardOffset = (int)(screenHeight* 0.0112f + 0.5f);
			
			int squareWidth = screenWidth - boardOffset*2;
			
			int buttonWidth = squareWidth / 4;
			int buttonHeight = buttonWidth;
			
			boardOffset += (squareWidth - buttonWidth*4)/2;
			
			for(int i=0;i<4;i++)
			{
				SubsectionButton button;
				button = new SubsectionButton(i,TapOnButton).AppendTo(this) as SubsectionButton;
				button.left = new Unit(boardOffset+buttonWidth*i);
				// Width takes buttonHeight, which equals buttonWidth.
				button.width = new Unit(buttonHeight);
				
				switchButtons[i] = button;
			}
		}

		private bool firstShow = true;
		public override void Activate ()
		{
			base.Activate ();

			if (firstShow)
			{
				firstShow = false;
				TapOnButton(switchButtons[0]);
			}
		}

		public override string sectionName { get { return "character"; } }

		private void TapOnButton(SubsectionButton button)
		{
			if (selectedButton != null)
			{
				// Tapping the selected tab only selects it again and does not reopen its
				// subsection.
				if (selectedButton==button)
				{
					button.Select();
					return;
				}
				else
				{
					selectedButton.Unselect();
				}
			}
			selectedButton = button;
			button.Select();
			
			for(int i=0;i<4;i++)
			{
				
				if(i==selectedButton.partitionIndex)
				{
					SubSection[i].Open();
				}else 
				{
					SubSection[i].Close();
				}
			}
		}

		public override void sectionIsClosed ()
		{
			// currentSubSection is set to 0 and never changed here, so the avatar subsection
			// always receives the close notice and can send a pending avatar change.
			SubSection[currentSubSection].sectionIsClosed();
			base.sectionIsClosed ();
		}
	}
}
