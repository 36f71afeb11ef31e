/*
 * Builds the main menu's bottom tab bar, with one button per page of a PageSlider, and keeps it in
 * step with that slider. The constructor lays out, left to right in percent of the bar width, a
 * thin divider before every button after the first, a wide highlighted button for the slider's
 * current page and narrow collapsed buttons for the others. Taps ask the slider to switch pages.
 * The slider's onPageChangingStarted event then drives updateStyle, which animates the new and
 * previous buttons and shifts the background. The currentPageIdex field is shared by the tap
 * handlers, the page-change handler and updateStyle.
 */
using System;
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Application = LanteTra.Application;
using Animations = LanteTra.UI.Animations;

namespace Durak.UI
{
	public class MainMenuPageSwitcher : Rect
	{
		TexturedRect[] buttonBack;

		Label[] pageName;
		TexturedRect[] pageNameShadow;



		Rect[] buttonIconRect;
		TexturedRect[] buttonIcon;
		Animator.IconActivate[] iconsAnimation;

		Rect[] button;
		TexturedRect[] line;
		TexturedRect[] arrow;

		Atlas atlas;
		AtlasSprite[] iconSprite;

		int currentPageIdex;
		int pageCount;
		LanteTra.UI.Advanced.PageSlider slider;
		TexturedRect Background;

		TexturedRect BottomBar_BG;

		public MainMenuPageSwitcher(LanteTra.UI.Advanced.PageSlider sl, TexturedRect bg)
		{
			pageCount = sl.pagesCount;
			buttonBack = new TexturedRect[pageCount];

			slider = sl;
			Background = bg;
			pageName = new Label[pageCount];
			pageNameShadow = new TexturedRect[pageCount];
			buttonIcon = new TexturedRect[pageCount];
			button = new Rect[pageCount];
			buttonIconRect = new Rect[pageCount];
			line = new TexturedRect[pageCount];
			iconsAnimation = new Animator.IconActivate[pageCount];
			// Page i keeps its left arrow at 2i-1 when i > 0 and its right arrow at 2i when it is
			// not the last page. With five pages that uses indices 0 to 7, exactly 2*5-2 slots.
			arrow = new TexturedRect[2*pageCount-2];



			atlas = Atlas.Get("mainmenu");
			
			iconSprite = new AtlasSprite[5];
			iconSprite[0] = atlas["mm_button_shop"];
			iconSprite[1] = atlas["mm_button_char"];
			iconSprite[2] = atlas["mm_button_fight"];
            iconSprite[3] = atlas["mm_button_fight2"];
            iconSprite[4] = atlas["mm_button_chest"];
            
            

            // The five fixed assignments here need pageCount of at least 5. The iconSprite[i]
            // lookup in the loop needs at most 5, so the loop assumes exactly five pages.
            string[] iconText = new string[pageCount];
            iconText[0] = "bottommenu.shop";
            iconText[1] = "bottommenu.character";
            iconText[2] = "bottommenu.pvp";
            iconText[3] = "bottommenu.pvp2";
            iconText[4] = "bottommenu.chests";

            float height = Screen.height;
			float width = Screen.width;

			this.Style ("width:100%;center:0px;bottom:0sh;height:0.15sh;z-index:34;");

			Texture bottomBarBackTex = Resources.Load<Texture2D>( "texture/bottombar_back" );
			BottomBar_BG = (TexturedRect) new TexturedRect()
				.SetTexture( bottomBarBackTex )
				.Style ("height:0.06072sh;width:1sh;left:0sh;bottom:0.0997sh;z-index:1;")
				.SetName("BottomBar_Background")
				.AppendTo (this);

			TexturedRect backgr = (TexturedRect) new TexturedRect()
				.SetSprite(atlas["back_gradient"], SpriteSetMode.textureAndSize)
				.Style("width:100%;center:0px;bottom:0px;height:0.121sh;z-index:2;")
				.SetName("Main Menu Background")
				.AppendTo(this);



			float iconlessPageSize = 17; 
			// Background shift per page index. For a 1080x1920 screen it is (1 - 0.5625)/4 =
			// 0.109375, so page 2 moves the background to -0.21875.
			float bgOffset = (1f - width/height)/4f;
			// Running x position in percent. Each divider adds 1, the active button 28 and each
			// other button 17. With five pages that totals 4 + 28 + 4*17 = 100.
			float left = 0;
			for(int i = 0; i < pageCount; i ++)
			{
				if(i != 0) 
				{
					TexturedRect l = (TexturedRect) new TexturedRect()
						.SetSprite(atlas["mm_line"], SpriteSetMode.textureAndSize)
						.Style("left:"+left+"%;bottom:0px;width:1%;height:0.1195sh;z-index:3;")
						.SetName("Line "+i)
						.AppendTo(this);

					line[i - 1] = l;
					left += 1;
				}

				button[i] = (Rect)new Rect()
					.Style("bottom:0px;height:0.15sh;z-index:4;")
					.SetName("buttonIconHolder "+i)
					.AppendTo(this);

				buttonBack[i] = (TexturedRect)new TexturedRect()
					.Style("center:0sh;bottom:0px;width:100%;height:0.121sh;")
					.SetName("buttonBack "+i)
					.AppendTo(button[i]);

				pageName[i] = (Label)new Label(new Unit(0.027f, SUnit.screenHeight),Font.TextAlign.left, Font.TextVAlign.top)
					.SetAutosize(false, true)
					.SetTextAreaSize(new Vector2(300, 100))
					.SetLocalization(iconText[i], true)
					.Style("center:0px;top:0.085sh;z-index:2;color:#fff;")
					.SetName("Label Page "+(i + 1)+" Name")
					.AppendTo(buttonBack[i]);
				pageName[i].SDF_Effect_Stroke(new Color(0.055f, 0.015f, 0.153f), 0.45f, 0.25f);

				pageNameShadow[i] = (TexturedRect)new TexturedRect()
					.Style("center:-2px;bottom:0sh;width:"+(pageName[i].fontParams.calculatedSize.x-4)+"px;height:19%;color:#225D92;")
					.SetName("Shadow of Page Name "+(i + 1))
					.AppendTo(buttonBack[i]);

				buttonIconRect[i] = (Rect)new Rect()
					.Style("center:0px;top:0px;width:1px;height:1px;")
					.SetName("buttonIconRect "+i)
					.AppendTo(button[i]);

				buttonIcon[i] = (TexturedRect)new TexturedRect()
					.SetSprite(iconSprite[i], SpriteSetMode.textureAndSize)
					.Style("center:0sh;z-index:2;")
					.SetOuter(true)
					.SetName("buttonIcon"+i)
					.AppendTo(buttonIconRect[i]);
				
				Animator.TransformAnimator animator = (Animator.TransformAnimator)new Animator.TransformAnimator(buttonIcon[i])
					.Style("center:0px;middle:0px;")
					.AppendTo(buttonIcon[i]);
				Animator.IconActivate animation = new Animator.IconActivate();
				animator.SetState(animation);
				iconsAnimation[i] = animation;

				if(i != 0)
				{
					arrow[i*2 - 1] = (TexturedRect)new TexturedRect()
						.SetSprite(atlas["mm_arrow_left"], SpriteSetMode.textureAndSize)
						.Style("left:3.5%;bottom:36%;")
						.SetName(i+" arrow left")
						.AppendTo(buttonBack[i]);
				}
				if(i != pageCount -1)
				{
					arrow[i*2] = (TexturedRect)new TexturedRect()
						.SetSprite(atlas["mm_arrow_right"], SpriteSetMode.textureAndSize)
						.Style("right:3.5%;bottom:36%;")
						.SetName(i+" arrow right")
						.AppendTo(buttonBack[i]);
				}

				// Widths are chosen from the slider's index here because currentPageIdex is only
				// assigned after the loop.
				if(i == slider.curentPageIndex)
				{
					int localPageNumber = i;
					// localPageNumber is copied per iteration so each lambda keeps its own page.
					// The handler reads currentPageIdex at tap time: tapping the active button
					// replays its icon animation instead of switching.
					button[i].Style("left:"+left+"%;width:28%;")
						.OnTap((_el, _ev)=>{
							if(localPageNumber == currentPageIdex)
							{
								iconsAnimation[localPageNumber].Activate();
								return;
							}
							slider.SwitchToPage(localPageNumber);
						});

					buttonBack[i].SetSprite(atlas["back_gradient_highlight"], SpriteSetMode.textureAndSize)
						.Style("width:100%;");
                        
					buttonIcon[i].Style("top:0.007sh;");

					left += 28;
				}
				else
				{
					int localPageNumber = i;
					button[i].Style("left:"+left+"%;width:"+iconlessPageSize+"%;")
						.OnTap((_el, _ev)=>{
							if(localPageNumber == currentPageIdex)
							{
								iconsAnimation[localPageNumber].Activate();
								return;
							}
							slider.SwitchToPage(localPageNumber);
						});
					
					// Collapsed pages start with a transparent backdrop, the icon holder scaled to
					// 0.7 with no animation and the icon lowered to 0.07sh. The name, its shadow
					// and the arrows start hidden, matching what updateStyle produces for a
					// deactivated page.
					buttonBack[i].SetColor(new Color(1f, 1f, 1f, 0));

					buttonIconRect[i].Animate(0f, new Animations.Scale(new Vector2(0.7f, 0.7f)));
					buttonIcon[i].Style("top:0.07sh;");
					pageName[i].Hide();
					pageNameShadow[i].Hide();

					if(i != 0) 
						arrow[i*2 - 1].Hide();
					if(i != pageCount -1) 
						arrow[i*2].Hide();

					left += iconlessPageSize;
				}
			}

			currentPageIdex = slider.curentPageIndex;

			slider.onPageChangingStarted += (s, p) => {
				SoundManager.PlayIntarface(Resources.Load("sound/menu_slide") as AudioClip);
				// The old index is saved and the field updated before updateStyle. That method
				// highlights the page at currentPageIdex and collapses only the page passed in.
				int lastActivePageNum = currentPageIdex;
				currentPageIdex = p;
				updateStyle(lastActivePageNum);
				Background.Animate(0.3f, new Animations.Left(currentPageIdex*-bgOffset)); 
			};

			Label.refreshAllLocalizationLabel += () => {
				// The shadow width is taken from the label's measured text size. The rebuild is
				// therefore deferred until after the current update, once relocalized text can
				// have new widths.
				Application.ExecuteAfterUpdate ( (() => {rebuidPageNameShadows();}) );
			};

		}
		/// <summary>
		/// Resizes each name shadow to the measured label width minus 4px, the same formula the
		/// constructor uses.
		/// </summary>
		public void rebuidPageNameShadows()
		{
			for(int i = 0; i < pageCount; i ++) {
				pageNameShadow[i].Style("width:"+(pageName[i].fontParams.calculatedSize.x-4)+"px;");
			}
		}

		/// <summary>
		/// Recomputes the same left offsets as the constructor, 1% per divider, 28% for the active
		/// page and 17% otherwise, and animates every button and divider to them over 0.1s. Only
		/// the previously active page gets the collapse effects; pages that were already collapsed
		/// are just repositioned.
		/// </summary>
		void updateStyle(int lastActivePageIndex)
		{
			float left = 0;
			for(int i = 0; i < pageCount; i ++) {
				if(i != 0) {
					line[i - 1].Animate(0.1f, new Animations.Left(left*1));
					left += 1;
				}
				if(i == currentPageIdex) {
					buttonBack[i].SetSprite(atlas["back_gradient_highlight"], SpriteSetMode.textureAndSize)
						.SetColor(new Color(1f, 1f, 1f, 1))
						.Style("width:100%;");
					
					button[i].Animate(0.1f, new Animations.Left(left*1),
					                  new Animations.Width(28f));
					
					buttonIconRect[i].Animate(0.1f, new Animations.Scale(new Vector2(1f, 1f)));
					buttonIcon[i].Animate(0.1f, new Animations.Top(0.007f))
						.Style ("center:0px;");
					
					left += 28;

					pageName[i].FadeIn(0.05f, null);
					pageNameShadow[i].FadeIn(0.05f, null);

					if(i != 0) {
						int localArrowIndex1 = i*2 - 1;
						// The arrow first animates in to 1 and fades in. The action passed with it
						// animates the arrow back out to 3.5, the constructor's resting offset,
						// giving a short bounce.
						Action arrowShowAnimation1 = () => arrow[localArrowIndex1].Animate(0.1f, new Animations.Left(3.5f));

						arrow[localArrowIndex1].Animate(0.1f, arrowShowAnimation1, new Animations.Left(1f)).FadeIn(0.01f);
					}
					if(i != pageCount -1) {
						int localArrowIndex2 = i*2;
						Action arrowShowAnimation2 = () => arrow[localArrowIndex2].Animate(0.1f, new Animations.Right(3.5f));
						arrow[localArrowIndex2].Animate(0.1f, arrowShowAnimation2, new Animations.Right(1f)).FadeIn(0.01f);
					}

				} else {

					// If lastActivePageIndex equals currentPageIdex, that page takes the active
					// branch above and nothing is collapsed.
					if(i == lastActivePageIndex) {
						buttonBack[i].SetColor(new Color(1f, 1f, 1f, 0));
						buttonIconRect[i].Animate(0.1f, new Animations.Scale(new Vector2(0.7f, 0.7f)));
						buttonIcon[i].Animate(0.1f, new Animations.Top(0.07f))
							.Style ("center:0px;");
						pageName[i].FadeOut(0.05f, null);
						pageNameShadow[i].FadeOut(0.05f, null);
						if(i != 0)
							arrow[i*2 - 1].FadeOut(0.05f, null);
						if(i != pageCount -1)
							arrow[i*2].FadeOut(0.05f, null);
					}
					button[i].Animate(0.1f, new Animations.Left(left*1),
					                  new Animations.Width(17));

					left += 17;
				}
			}
		}

		/// <summary>
		/// Only records the index; no restyling or background move happens here. A later
		/// onPageChangingStarted treats this value as the previous page when deciding what to
		/// collapse.
		/// </summary>
		public void SwitchPage(int pageIndex)
		{
			if(pageIndex == currentPageIdex)
			{
				return;
			}
			currentPageIdex = pageIndex;
		}
	}

}
