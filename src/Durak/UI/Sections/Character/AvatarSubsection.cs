/*
 * Shows the player's avatar with a rename field, six category buttons and a paged strip of four
 * item slots. switchSection reads the category's list from PlayerState, sets nullItem, secName,
 * curSecIndex and the page counts, then ShowPage rebuilds the slots. Tapping a slot writes its id
 * into PlayerState.avatar at curSecIndex, calls ChangeAvatar and raises CHANGE with a timestamp.
 * The server request goes out from Update once requestDelay seconds pass, or from sectionIsClosed,
 * whichever comes first. A rename is checked locally and confirmed, then sent as
 * player.ChangePlayerName, and ChangeNameAnswer handles the reply.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LanteTra.Net.Request;
using LanteTra.UI;
using LanteTra.UI.Font;
using Durak.Progress;
using Durak.UI.Windows;
using UnityEngine;
using Rect = LanteTra.UI.Rect;

namespace Durak.UI.Sections.Character
{
	public class AvatarSubsection : Subsection
	{
		private Atlas mm_atlas;
		private Atlas char_atlas;
		private Atlas avatar_atlas;
		/// <summary>
		/// Category number from 1 (hat) to 6 (other). Used as currentSection-1 to index the section
		/// button arrays and as the selector in getSpriteID.
		/// </summary>
		private int currentSection;
		/// <summary>
		/// Index into PlayerState.avatar for the current category: hat 5, hair 4, face 2, mustache
		/// 3, body 1, other 6. Index 0 is read as gender, so no category uses it.
		/// </summary>
		private int curSecIndex;
		private int currentPage;
		/// <summary>
		/// Used for maxPage. The other paging code uses a literal 4, so both must stay equal to the
		/// four ItemsOnPage slots.
		/// </summary>
		private int itemOnPage;
		/// <summary>
		/// Number of slots drawn on the last page, counting the "none" slot. ShowPage and
		/// deactivateItemBacks stop there when currentPage equals maxPage.
		/// </summary>
		private int itemOnLastPage;
		private int maxPage;
		private string gender;
		private string secName;
		/// <summary>
		/// True when the category's first page starts with a "none" slot that stores 0. That slot
		/// shifts every list index in getSpriteID down by one.
		/// </summary>
		private bool nullItem;
		/// <summary>
		/// Set when an avatar change has not been sent yet. Cleared just before changeAvatarRequest
		/// so the change is sent once.
		/// </summary>
		private bool CHANGE;
		/// <summary>
		/// Seconds of no further taps that Update waits before it sends a pending change.
		/// </summary>
		private float requestDelay = 10f;
		private float lastChangeTime;
		
		private TexturedRect AvatarBack;
		private TexturedRect NameBack;
		private Label PlayerName;
		private TexturedRect RenameButton;

		private TexturedRect[] SecButtonBack = new TexturedRect[6];
		private TexturedRect[] SecButtonImg = new TexturedRect[6];
		private Label[] SecButtonLabel = new Label[6];
		
		private Rect SectionsBlock;
		
		private TexturedRect ItemBack;
		private Rect ItemRect;
		private TexturedRect[] ItemsOnPage = new TexturedRect[4];

		private LanteTra.UI.Font.Font BlocExtCondC;
		
		private AudioClip Sound_switchSection;
		private AudioClip Sound_dress;

		private AtlasSprite sprite_ItemBack;
		private AtlasSprite sprite_ItemBackActive;
		private AtlasSprite sprite_NoItemBack;
		private AtlasSprite sprite_NoItemBackActive;

	  private InputField InputName;
		
		public AvatarSubsection(Character_Section character_Section) : base(character_Section)
		{
			mm_atlas = Atlas.Get("mainmenu");
			avatar_atlas = Atlas.Get("avatar");
			char_atlas = Atlas.Get("character");

			BlocExtCondC = LanteTra.UI.Font.Font.Get("BlocExtCondC");
			
			SetName("Avatar_Section");
			
			
			Sound_switchSection = Resources.Load("sound/character.avatar.switch_section") as AudioClip;
			Sound_dress = Resources.Load("sound/character.avatar.dress") as AudioClip;
			
			
			// These start values match what switchSection(1) sets again at the end of the
			// constructor.
			currentSection = 1;
			currentPage = 1;
			
			itemOnPage = 4;
			curSecIndex = 5;
			secName = "hat";
			nullItem = true;
			CHANGE = false;
			
			gender = "male";
			// avatar[0] equal to 0 selects the female sprite set. Any other value keeps male.
			// gender becomes part of every item sprite name.
			if (Durak.Progress.PlayerState.avatar[0] == 0)
			{
				gender = "female";
			}
			
			AvatarBack = new TexturedRect().SetSprite(char_atlas["avatar_back"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("center:-0.13sh;top:0.165sh;")
				.SetName("Avatar Back")
				.AppendTo(this) as TexturedRect;
			
			AvatarRect AvatarPlayer = new AvatarPlayer(0.35f).AppendTo(AvatarBack) as AvatarRect;
			
			NameBack = new TexturedRect().SetSprite(char_atlas["name_back"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("center:-0.132sh;top:0.4sh;z-index:5;")
				.SetName("Name Back")
				.AppendTo(this) as TexturedRect;
			
			RenameButton =  new TexturedRect().SetSprite(char_atlas["rename_button"], SpriteSetMode.textureAndSize, 0, 0)
				.Style ("center:-0.04sh;top:0.39sh;z-index:10;")
				.SetName ("Rename Button")
				.AppendTo (this) as TexturedRect;
			
			InputName = new InputField(BlocExtCondC,0.032f,LanteTra.UI.Font.TextAlign.center)
				.Style("width:100%;height:0.05sh;top:0.0145sh;center:0sh;z-index:1;")
				.SetColor(new Color(0, 0, 0,0))
				.AppendTo(NameBack) as InputField;
			
			InputName.valueLabel.text = PlayerState.name;
			
			// Tapping the field no longer opens editing. Only RenameButton opens it.
			InputName.onTap -= InputName.FieldTap;
			RenameButton.onTap += InputName.FieldTap;
			InputName.onCancel += delegate {
				InputName.valueLabel.SetText(PlayerState.name);
			};

			InputName.onOK += delegate {
				// The name must be a Latin or Cyrillic letter followed by 1 to 15 letters, digits,
				// '-', '_' or '.', so 2 to 16 characters in all. For example "Ivan_1" passes and
				// "1van" fails.
				if(!Regex.IsMatch(InputName.value,@"^[a-zA-ZА-яЁё][a-zA-ZА-яЁё0-9-_\.]{1,15}$"))
				{
					MessageWindow messageBox = new MessageWindow("message.title2", "message.incorrect_format_name", true);
					messageBox.onClose += delegate(Window window) {
						InputName.valueLabel.SetText(PlayerState.name);
					};
					messageBox.CreateButton("button.ok", messageBox.Close);
				}else
				{
					// A valid name still needs confirmation. OK sends the request, and Cancel puts
					// the stored name back in the field.
					MessageWindow messageBox = new MessageWindow("message.title2", "message.text2", true);
					messageBox.CreateButton("button.ok", delegate {
						Api.Execute ("player.ChangePlayerName", ChangeNameAnswer,
							new QueryParam("name",InputName.value));
						messageBox.Close();
					});
				
					messageBox.CreateButton("button.cancel", delegate {
						InputName.valueLabel.SetText(PlayerState.name);
						messageBox.Close();
					});
				}
			};

			
			SectionsBlock = new Rect()
				.Style("width:0.24sh;height:0.37sh;top:0.14sh;center:0.138sh;")
				.SetName("Sections Block")
				.AppendTo(this)
				as Rect;
			
			createSecButton(1);
			createSecButton(2);
			createSecButton(3);
			createSecButton(4);
			createSecButton(5);
			createSecButton(6);
			
			
			
			ItemBack = new TexturedRect().SetSprite(char_atlas["item_back"], SpriteSetMode.textureAndSize, 0, 0)
				.Style("center:0sh;top:0.51sh;")
				.SetName("ItemBack")
				.AppendTo(this) as TexturedRect;
			
			// The arrows stop at page 1 and at maxPage. ShowPage reads currentPage, so it is
			// updated first.
			new LeftWoodButton(delegate
			{
				if (currentPage == 1){ return; }
				currentPage--;
				ShowPage(currentPage);
				
			}).Style("center:-0.237sh;top:0.589sh;z-index:5").AppendTo(this);
			
			new RightWoodButton(delegate
			{
				if (currentPage == maxPage){ return; }
				currentPage++;
				ShowPage(currentPage);
			}).Style("center:0.237sh;top:0.589sh;z-index:5").AppendTo(this);
			
			
			ItemRect = new Rect().Style("width:100%;height:100%;")
				.AppendTo(ItemBack)
				as Rect;
			
			// Four slot backgrounds: normal and active for items, and normal and active for the
			// "none" slot.
			sprite_ItemBack = char_atlas["avatar_item_back"];
			sprite_ItemBackActive = char_atlas["avatar_item_back_active"];
			sprite_NoItemBack = char_atlas["avatar_item_back_none"];
			sprite_NoItemBackActive = char_atlas["avatar_item_back_none_active"];

			// Computes the page counts and draws page 1. It runs last because it needs the section
			// buttons and ItemRect created above.
			switchSection(1);
		}

		public override string subsectionName { get { return "avatar"; } }

		/// <summary>
		/// On ok, "incorrect_format" shows the format message and restores the field. "succes" with
		/// a name stores that name through PlayerState.SetName. Any other answer leaves the typed
		/// text in place. A gold shortage also restores the field, and the remaining codes are only
		/// logged or ignored.
		/// </summary>
		private void ChangeNameAnswer(ApiResponse res)
		{
			switch((ApiErrorCodes)res.responceState)
			{
				case ApiErrorCodes.ok:
					if(res.json.ContainsKey("answer")){
						string answer = res["answer"].ToString();
						if(answer == "incorrect_format"){
							MessageWindow messageBox = new MessageWindow("message.title2", "message.incorrect_format_name", true);
							messageBox.onClose += delegate(Window window) {
								InputName.valueLabel.SetText(PlayerState.name);
							};
							messageBox.CreateButton("button.ok", messageBox.Close);
						}else if(answer == "succes" && res.json.ContainsKey("name")){
							string name = res["name"].ToString();
							PlayerState.SetName(name);
						}
					}
					break;
				case ApiErrorCodes.account_NotEnoughtGold:
					Debug.Log("table.joinLobby1vs1 => Не достатоно денег");
					MessageWindow localMessageBox = new MessageWindow("message.title2", "window.notcrystal.text",true);
					localMessageBox.onClose += delegate(Window window) {
						InputName.valueLabel.SetText(PlayerState.name);
					};

					localMessageBox.CreateButton("button.ok", localMessageBox.Close);
					break;
				case ApiErrorCodes.invaludRequest:
					Debug.Log("table.joinLobby1vs1 => invaludRequest");
					break;
			}
		}
		
		/// <summary>
		/// Removes all slot elements, then draws up to four slots for currentPage. Slot i is placed
		/// at center -0.25+i*0.1sh, which gives -0.15, -0.05, 0.05 and 0.15.
		/// </summary>
		private void ShowPage(int page_num)
		{
			ItemRect.EachChildren(delegate (Element element){	
				element.Remove();
				element = null;
			},false);
			
			for(int i = 1; i < 5; i++)
			{
				// On the last page the loop stops after itemOnLastPage slots. For example, size 6
				// gives maxPage 2 and itemOnLastPage 2, so page 2 draws two slots.
				if (i > itemOnLastPage && (currentPage == maxPage))
				{
					break;
				}
				
				// The first slot of page 1 in a "none" category shows the empty choice. It is
				// highlighted while this category's avatar value is 0.
				if(nullItem && currentPage == 1 && i == 1)
				{
					
					if(Durak.Progress.PlayerState.avatar[curSecIndex] == 0)
					{
						ItemsOnPage[i-1] = new TexturedRect().SetSprite(sprite_NoItemBackActive, SpriteSetMode.textureAndSize, 0, 0)
							.Style("center:" + (-0.25f + i * 0.1f) + "sh;middle:0sh;")
							.SetName (name)
							.AppendTo(ItemRect) as TexturedRect;
					}
					else
					{
						ItemsOnPage[i-1] = new TexturedRect().SetSprite(sprite_NoItemBack, SpriteSetMode.textureAndSize, 0, 0)
							.Style("center:" + (-0.25f + i * 0.1f) + "sh;middle:0sh;")
							.SetName (name)
							.AppendTo(ItemRect) as TexturedRect;
					}
					// A copy of the slot index for the closure. The handler runs later, when i no
					// longer has this value.
					int slotIndex = i-1;
					ItemsOnPage[i-1].OnTap (delegate {
						PlayerState.avatar[curSecIndex] = 0;
						
						PlayerState.ChangeAvatar ();
						SoundManager.PlayIntarface(Sound_dress,1f,false,0f,1f);
						
						CHANGE = true;
						lastChangeTime = Time.realtimeSinceStartup;
						
						ItemsOnPage[slotIndex].SetSprite(sprite_NoItemBackActive, SpriteSetMode.textureAndSize, 0, 0);
						deactivateItemBacks(slotIndex);
					});
					continue;
				}
				
				int sprite_id = getSpriteID(i);
				
				// Builds a sprite name such as hat_male_3. If the avatar atlas lacks it, the slot
				// is not drawn, and ItemsOnPage keeps the earlier, removed element.
				string sprite_name = secName + "_" + gender + "_" + sprite_id;
				
				if(avatar_atlas.ContainsSprite(sprite_name))
				{
					if(Durak.Progress.PlayerState.avatar[curSecIndex] == sprite_id)
					{
						ItemsOnPage[i-1] = new TexturedRect().SetSprite(sprite_ItemBackActive, SpriteSetMode.textureAndSize, 0, 0)
							.Style("center:" + (-0.25f + i * 0.1f) + "sh;middle:0sh;")
							.SetName (sprite_name)
							.AppendTo(ItemRect) as TexturedRect;
					}
					else
					{
						ItemsOnPage[i-1] = new TexturedRect().SetSprite(sprite_ItemBack, SpriteSetMode.textureAndSize, 0, 0)
							.Style("center:" + (-0.25f + i * 0.1f) + "sh;middle:0sh;")
							.SetName (sprite_name)
							.AppendTo(ItemRect) as TexturedRect;
					}
					
					TexturedRect itemIcon = new TexturedRect().SetSprite(avatar_atlas[sprite_name], SpriteSetMode.textureAndSize, 0, 0)
						.Style("center:0sh;middle:0sh;")
						.SetName (sprite_name)
						.AppendTo(ItemsOnPage[i-1])	as TexturedRect;
					
					float h = itemIcon.height.value;
					float w = itemIcon.width.value;
					float max_size = 0.08f;
					float scale = 1f;
					
					// Shrinks the icon to at most 0.08sh on its longer side. A 0.1 by 0.05 icon
					// gets scale 0.8 and becomes 0.08 by 0.04. A square icon is scaled by its height.
					if(h > max_size || w > max_size)
					{
						if(h >= w){
							scale = max_size/h;
						}
						if(w > h){
							scale = max_size/w;
						}
						h *= scale;
						w *= scale;
						itemIcon.Style("width:" + w + "sh;height:" + h +"sh;");
					}
					
					itemIcon.Render_Correction(RMode_Correction.alphaSmoothStep).SetAlphaSmoothStep(0.01f,0.05f);
					
					int slotIndex = i-1;
					ItemsOnPage[i-1].OnTap(delegate {
						// Stores the chosen id, applies it locally and plays a sound. It then
						// restarts the send countdown and moves the highlight to this slot.
						PlayerState.avatar[curSecIndex] = sprite_id;
						
						PlayerState.ChangeAvatar();
						SoundManager.PlayIntarface(Sound_dress,1f,false,0f,1f);
						
						CHANGE = true;
						lastChangeTime = Time.realtimeSinceStartup;
						
						ItemsOnPage[slotIndex].SetSprite(sprite_ItemBackActive, SpriteSetMode.textureAndSize, 0, 0);
						deactivateItemBacks(slotIndex);
					});
				}
			}
		}
		
		/// <summary>
		/// Resets every drawn slot to its inactive background except the one just picked. Slots
		/// past itemOnLastPage on the last page, and slots left empty for a missing sprite, were
		/// not created in this pass, so they are skipped.
		/// </summary>
		private void deactivateItemBacks(int except_item)
		{
			for(int i = 0; i < 4;i++)
			{
				if ((i >= itemOnLastPage) && (currentPage == maxPage))
				{
					break;
				}
				
				if (i == except_item || ItemsOnPage[i] == null || ItemsOnPage[i].removed)
				{
					continue;
				}
				
				// The "none" slot has its own inactive sprite, so it is not reset to the item
				// background.
				if(nullItem && i == 0 && currentPage == 1)
				{
					ItemsOnPage[i].SetSprite(sprite_NoItemBack, SpriteSetMode.textureAndSize, 0, 0);
				}
				else
				{
					ItemsOnPage[i].SetSprite(sprite_ItemBack, SpriteSetMode.textureAndSize, 0, 0);
				}
			}
		}
		
		/// <summary>
		/// Maps slot i (1-based) on currentPage to a position in the category's owned list, then
		/// returns the id stored there. For example, with nullItem on page 2, slot 1 gives 4, minus
		/// 1 for the "none" slot, so index 3, the fourth entry. Page 1 slot 2 gives index 0. If
		/// currentSection is outside 1 to 6, it returns 1.
		/// </summary>
		private int getSpriteID(int i)
		{
			int id = (currentPage-1)*4 + i - 1;
			
			if (nullItem) {
				id--;
			}
			
			
			int sprite_id = 1;
			switch(currentSection)
			{
				case 1:
					sprite_id = Durak.Progress.PlayerState.hat[id];
					break;
				case 2:
					sprite_id = Durak.Progress.PlayerState.hair[id];
					break;
				case 3:
					sprite_id = Durak.Progress.PlayerState.face[id];
					break;
				case 4:
					sprite_id = Durak.Progress.PlayerState.beard[id];
					break;
				case 5:
					sprite_id = Durak.Progress.PlayerState.body[id];
					break;
				case 6:
					sprite_id = Durak.Progress.PlayerState.other[id];
					break;
			}
			return sprite_id;
		}
		
		private void createSecButton(int button_num)
		{
			string sec_img = string.Empty;
			string loc_name = string.Empty;
			
			switch(button_num)
			{
				case 1:
					sec_img = "icon_hat";
					loc_name =  "character.setting.hat";
					break;
				case 2:
					sec_img = "icon_hair";
					loc_name =  "character.setting.hair";
					break;
				case 3:
					sec_img = "icon_eyes";
					loc_name =  "character.setting.face";
					break;
				case 4:
					// Category 4 shows mustache when avatar[0] is 1 and decor otherwise.
					// switchSection still uses secName "mustache" for its sprite names.
					if (Durak.Progress.PlayerState.avatar[0] == 1){
						sec_img = "icon_mustache";
						loc_name =  "character.setting.mustache";
					}else{
						sec_img = "icon_decor";
						loc_name =  "character.setting.decor";
					}
					break;
				case 5:
					sec_img = "icon_clothes";
					loc_name =  "character.setting.clothes";
					break;
				case 6:
					sec_img = "icon_other";
					loc_name =  "character.setting.other";
					break;
			}
			
			string button_back_sprite_name = "unactive_button";
			string color = "e2e2ff";
			// Only the button of currentSection starts highlighted. During construction that is
			// button 1.
			if(button_num == currentSection){
				button_back_sprite_name = "active_button";
				color = "2c8800";
			}
			
			// Buttons are stacked 0.06sh apart, starting at 0.004sh. Tapping one plays a sound and
			// switches to that category.
			SecButtonBack[button_num-1] = new TexturedRect().SetSprite(char_atlas[button_back_sprite_name], SpriteSetMode.textureAndSize, 0, 0)
				.Style("top:" + ((button_num-1)*0.06f + 0.004f) + "sh;left:0.012sh;z-index:80;")
				.SetName ("SectionButtonBack " + button_num)
				.AppendTo(SectionsBlock)
				.OnTap (delegate {
					SoundManager.PlayIntarface(Sound_switchSection,1f,false,0f,1f);
					switchSection(button_num);
				}) as TexturedRect;
			
			
			
			SecButtonImg[button_num - 1] = new TexturedRect().SetSprite(char_atlas[sec_img], SpriteSetMode.textureAndSize, 0, 0)
				.Style("top:" + ((button_num-1)*0.06f) + "sh;left:0sh;z-index:81;")
				.SetName ("SectionButtonImg " + button_num)
				.AppendTo(SectionsBlock) as TexturedRect;
			
			
			
			SecButtonLabel[button_num-1] =  new LanteTra.UI.Label(new Unit(0.03f, SUnit.screenHeight), TextAlign.left, TextVAlign.top).SetAutosize(true,false)
				.SetLocalization(loc_name)
				.Style ("top:0.003sh;left:0.06sh;width:0.3sh;color:#" + color + ";")
				.AppendTo (SecButtonBack[button_num-1])
				.SetName ("SecButtonLabel " + button_num) as LanteTra.UI.Label;
		}
		
		private void switchSection(int button_num)
		{
			// The highlights are swapped only when the category changes. Tapping the current
			// category still resets it to page 1 and redraws.
			if(currentSection != button_num){
				SecButtonBack[currentSection-1].SetSprite(char_atlas["unactive_button"], SpriteSetMode.textureAndSize, 0, 0);
				SecButtonBack[button_num-1].SetSprite(char_atlas["active_button"], SpriteSetMode.textureAndSize, 0, 0);
				
				SecButtonLabel[currentSection-1].Style("color:#e2e2ff;");
				SecButtonLabel[button_num-1].Style("color:#2c8800;");
			}
			
			currentPage = 1;
			currentSection = button_num;
			
			int size = 0;
			switch(currentSection)
			{
				// Categories with a "none" slot add one to size. Face and body have no "none"
				// slot.
				case 1: 
					size = Durak.Progress.PlayerState.hat.Count + 1;
					nullItem = true;
					secName = "hat";
					curSecIndex = 5;
					break;
				case 2: 
					size = Durak.Progress.PlayerState.hair.Count + 1;
					secName = "hair";
					nullItem = true;
					curSecIndex = 4;
					break;
				case 3: 
					size = Durak.Progress.PlayerState.face.Count;
					nullItem = false;
					secName = "face";
					curSecIndex = 2;
					break;
				case 4: 
					size = Durak.Progress.PlayerState.beard.Count + 1;
					nullItem = true;
					secName = "mustache";
					curSecIndex = 3;
					break;
				case 5: 
					size = Durak.Progress.PlayerState.body.Count;
					nullItem = false;
					secName = "body";
					curSecIndex = 1;
					break;
				case 6: 
					size = Durak.Progress.PlayerState.other.Count + 1;
					nullItem = true;
					secName = "other";
					curSecIndex = 6;
					break;
			}
			
			// Page count rounds size/4 up. For example, size 9 gives maxPage 3 and itemOnLastPage
			// 1, and size 8 gives 2 and 4. An empty face list gives size 0, then maxPage 1 (C#
			// -1/4 is 0) and itemOnLastPage 0, so nothing is drawn.
			maxPage = (size - 1) / itemOnPage + 1;
			itemOnLastPage = size - ((maxPage-1) * 4);
			ShowPage(1);
		}
		
		/// <summary>
		/// Sends the whole avatar array packed by getAvatarUlong. The reply is only logged, and
		/// CHANGE is not raised again on failure.
		/// </summary>
		private void changeAvatarRequest()
		{
			Api.Execute(
				"player.changeAvatar",
				delegate(ApiResponse res)
				{
					switch((ApiErrorCodes)res.responceState){
						case ApiErrorCodes.ok:
							Debug.Log("player.changeAvatar => ok");
							break;
						case ApiErrorCodes.invaludRequest:
							Debug.Log("player.changeAvatar => invaludRequest");
							break;
					}
				},
				new QueryParam("avatar",PlayerState.getAvatarUlong(PlayerState.avatar))
			);
		}
		/// <summary>
		/// Closing the section sends a pending change at once, without waiting for requestDelay.
		/// </summary>
		public override void sectionIsClosed ()
		{
			base.sectionIsClosed ();
			Debug.Log("sectionIsClosed | CHANGE: " + CHANGE);
			if (CHANGE) {
				CHANGE = false;
				changeAvatarRequest ();
			}
		}

		public override void Update(){
			base.Update ();
			// Every tap resets lastChangeTime, so the request goes out 10 seconds after the last
			// of a series of taps.
			if(CHANGE && lastChangeTime + requestDelay < Time.realtimeSinceStartup){
				CHANGE = false;
				changeAvatarRequest ();
			}
		}
	}
}
