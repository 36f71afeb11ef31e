/*
 * Builds and runs one seat at the card table. The constructor attaches the seat and an empty
 * speech cloud to the holder. SetCurrentPlayer then lays the seat out as the local player near the
 * bottom, or SetPlayer lays it out as an opponent along the top; either one creates the avatar
 * group, the name plate and, for opponents, a card counter. After that, updateCounter rewrites the
 * counter, the message methods show the cloud for a few seconds, and the defence methods scale the
 * avatar group and fade an outline to mark the defender.
 */
using LanteTra.UI;
using LanteTra.UI.Font;
using LanteTra.UI.Animations;
using Durak.Progress;

using Durak.Table;
using Durak.Collections.Intrusives;

namespace Durak.UI {
    public class TablePlayerSlot : Rect {
        /// <summary>
        /// Table that SetPlayer reads the name and avatar from; slot is the index passed to
        /// table.GetPlayer and also goes into the cloud timer names.
        /// </summary>
        Durak.Table.Table table;
        int slot;
        
        Rect avatarContainer;
        TexturedRect avatar;
        TexturedRect name_back, avatar_back;
        TexturedRect avatar_back_outline;
        TexturedRect cardCount_back;
        Label cardCounter;
        Label playerName;        

        /// <summary>
        /// Speech cloud and its text, created in the constructor but given a sprite and position
        /// only by SetCurrentPlayer or SetPlayer.
        /// </summary>
        TexturedRect mess_cloud;
        Label mess_text;

        Font BlocExtCondC;
        Atlas atlas;

        public bool current_player;
        public int opponentSlot;
        public string PlayerID;
        /// <summary>
        /// True while the defence highlight is on, so repeated calls to activateDefSlot or
        /// deactivateDefSlot do not restart the animation.
        /// </summary>
        bool def;

        /// <summary>
        /// Only attaches the seat and creates the empty cloud; SetCurrentPlayer or SetPlayer must
        /// follow before the defence methods run, because those methods use avatarContainer and
        /// avatar_back_outline.
        /// </summary>
        public TablePlayerSlot(Durak.Table.Table table, Element holder, int slot) {
            UnityEngine.Debug.Log("Создаём слот");

            BlocExtCondC = Font.Get("BlocExtCondC");
            atlas = Atlas.Get("game");

            this.table = table;
            this.slot = slot;
            this.def = false;

            this.AppendTo(holder);

            // The cloud is a child of holder, not of this seat, so it is positioned in the holder
            // and is not scaled with the avatar group.
            this.mess_cloud = new TexturedRect().AppendTo(holder).SetName("Mess Cloud") as TexturedRect;
            this.mess_text = new Label(new Unit(0.033f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).AppendTo(mess_cloud).SetName("Mess Text") as Label;
        }

        public void SetCurrentPlayer(string playerId) {
            UnityEngine.Debug.Log("SetCurrentPlayer (playerId: " + playerId + ")");
            PlayerID = playerId;
            current_player = true;

            // Fixed size and position for the local player's seat, near the bottom and left of
            // centre.
            Style("width:0.14sh;height:0.14sh;bottom:0.137sh;center:-0.212sh;").SetOuter().SetName("Player slot");

            // Индикатор карт владельца
            cardCounter = null;
            cardCount_back = null;
            
            // Оболочка для аватара
            this.avatarContainer = new Rect().Style("center:0sh;middle:0sh;width:1px;height:1px;")
                .SetOuter().SetName("AvatarContainer").AppendTo(this) as Rect;

            this.avatar_back_outline = new TexturedRect()
                .SetSprite(atlas["avatar_back_outline"])
                .Style("middle:0.0089sh;center:-0.0005sh;").SetOuter()
                .AppendTo(avatarContainer).SetName("avatar_back_outline") as TexturedRect;
            // The outline starts fully transparent and becomes visible only through
            // activateDefSlot's opacity animation.
            avatar_back_outline.SetColor(new UnityEngine.Color(1, 1, 1, 0));

            // Задняя оболочка аватара
            this.avatar_back = new TexturedRect()
                .SetSprite(atlas["op_avatar_back"])
                .SetOuter()
                .Style("middle:0.011sh;center:0sh;z-index:2;")
                .AppendTo(avatarContainer).SetName("avatar_back") as TexturedRect;
            
            
            // Аватар владельца
            this.avatar = new AvatarPlayer(0.181f)
                .Style("top:-0.085sh;center:0sh;z-index:3;").SetOuter()
                .AppendTo(avatarContainer) as TexturedRect;


            // Плашка с именем
            this.name_back = new TexturedRect()
                .SetSprite(atlas["op_name_back"])
                .Style("top:0.036sh;center:0sh;z-index:4;").SetOuter()
                .AppendTo(avatarContainer).SetName("name_back") as TexturedRect;

            // The local player's name comes from PlayerState rather than from the table.
            this.playerName = new Label(BlocExtCondC, new Unit(0.0115f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetText(PlayerState.name)
                .Style("width:100%;center:0sh;top:0.009sh;").SetOuter()
                .SetName("LABEL: player name")
                .AppendTo(name_back) as Label;

            
            mess_cloud.SetSprite(atlas["pl_mess_cloud"])
                .Style("bottom:0.256sh;center:-0.193sh;z-index:10;").Hide();

            mess_text.Style("top:0.002sh;center:0sh;color:#79577e;width:100%;");
        }


        public void SetPlayer(string playerId, int opp_num) {
            UnityEngine.Debug.Log("SetPlayer (playerId: " + playerId + ", opp_num: " + opp_num + ")");
            PlayerID = playerId;
            current_player = false;
            opponentSlot = opp_num;

            // Opponents sit along the top with their centre at 0.18*opponentSlot - 0.177 sh, so
            // slot 1 lands at 0.003 sh, about the middle, and slot 2 at 0.183 sh; each step moves
            // 0.18 sh to the right.
            Style("width:0.2sh;height:0.15sh;top:0.002sh;center:" + (0.18f * opponentSlot - 0.177f) + "sh;").SetOuter().SetName("Opponent: " + opponentSlot + " slot (" + playerId + ")");

            // Плашка с количеством карт
            this.cardCount_back = new TexturedRect()
                .SetSprite(atlas["op_card_counter"])
                .Style("top:0.056sh;left:0.119sh;").AppendTo(this).SetName("cardCount_back") as TexturedRect;
            

            // Оболочка для аватара
            this.avatarContainer = new Rect().Style("center:0sh;middle:0sh;width:1px;height:1px;")
                .SetOuter().SetName("AvatarContainer").AppendTo(this) as Rect;

            this.avatar_back_outline = new TexturedRect()
                .SetSprite(atlas["avatar_back_outline"])
                .Style("middle:0.0055sh;center:-0.0295sh;z-index:2;").SetOuter()
                .AppendTo(avatarContainer).SetName("avatar_back_outline") as TexturedRect;
            avatar_back_outline.SetColor(new UnityEngine.Color(1, 1, 1, 0));

            // Задняя оболочка аватара
            this.avatar_back = new TexturedRect()
                .SetSprite(atlas["op_avatar_back"]).Style("middle:0.0073sh;center:-0.03sh;z-index:3;").SetOuter()
                .AppendTo(avatarContainer).SetName("avatar_back") as TexturedRect;
            

            // Аватар владельца
            this.avatar = new AvatarRect(PlayerState.getAvatarArray(table.GetPlayer(slot).avatar), 0.181f, 2)
                .Style("top:-0.089sh;center:-0.03sh;z-index:4;").SetOuter()
                .AppendTo(avatarContainer) as TexturedRect;


            // Плашка с именем
            this.name_back = new TexturedRect()
                .SetSprite(atlas["op_name_back"])
                .Style("top:0.0324sh;center:-0.03sh;z-index:5;").SetOuter()
                .AppendTo(avatarContainer).SetName("name_back") as TexturedRect;

            // Like the avatar above, the name is read from table.GetPlayer(slot), using the
            // constructor's slot index rather than playerId.
            this.playerName = new Label(BlocExtCondC, new Unit(0.0115f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetText(table.GetPlayer(slot).name)
                .Style("width:100%;center:0sh;top:0.009sh;").SetOuter()
                .SetName("LABEL: player name")
                .AppendTo(name_back) as Label;

            // Плашка с количеством карт
            this.cardCounter = new Label(BlocExtCondC, new Unit(0.026f, SUnit.screenHeight), TextAlign.center, TextVAlign.top)
                .SetText("x0").Style("center:0sh;top:0.01sh;")
                .SetName("LABEL: card counter label").AppendTo(cardCount_back) as Label;
            // The counter starts as x0 with a green stroke until updateCounter replaces the text.
            cardCounter.SDF_Effect_Stroke(new UnityEngine.Color(0f, 0.5f, 0f),0.1f, 0.7f);


            mess_cloud.SetSprite(atlas["op_mess_cloud"])
                .Style("top:0.135sh;center:-0.19sh;z-index:10;")
                .Hide();

            mess_text.Style("top:0.015sh;center:0sh;color:#79577e;width:100%;");
        }


        /// <summary>
        /// Writes the count after an x, so 7 becomes x7; on the local player's seat cardCounter
        /// stays null and nothing happens.
        /// </summary>
        public void updateCounter(int count) {
            if (this.cardCounter != null) this.cardCounter.SetText("x" + count);
        }






        //Реплики игроков
        public void ShowPlayerMessage(int mess_index) {
            string text = string.Empty;
            
            // Only the check and put codes choose a localization key; any other code leaves text
            // at its initial value.
            switch (mess_index) {
                case PlayerMessages.check: 
                    text = "pvp.check";
                break;

                case PlayerMessages.put: 
                    text = "pvp.put";
                break;
            }
            mess_text.SetLocalization(text);
            
            // The cloud fades in over 0.5 s, stays 2 s after the fade-in ends, then fades out over
            // 0.5 s, about 3 s in all.
            mess_cloud.FadeIn(0.5f, () => {
                new LanteTra.Timer(2, () => { 
                    mess_cloud.FadeOut (0.5f); 
                }, "player_mess_" + slot);
            });
        }








        // Защита
        public void deactivateDefSlot() {
            if (def) {
                // The highlight is undone only if it is on: the group scales back to normal in 0.2
                // s and the outline fades away.
                avatarContainer.Animate(0.2f, new Scale(new UnityEngine.Vector2(1, 1)));
                avatar_back_outline.Animate(0.3f, new Opacity(0));
            }
            def = false;
        }

        public void activateDefSlot() {
            if (!def) {
                // Enlarges the avatar group slightly, 1.11 wide and 1.1 high, and fades the
                // outline in, only when the highlight was off.
                avatarContainer.Animate(0.3f, new Scale(new UnityEngine.Vector2(1.11f, 1.1f)));
                avatar_back_outline.Animate(0.3f, new Opacity(1));
            }
            def = true;
        }




        public void SetEmpty() {}
        public void ShowTextBaloon(string text) {
            // The same cloud and timing as ShowPlayerMessage, with the text given as it is.
            mess_text.SetText(text);
            mess_cloud.FadeIn(0.5f, () => {
                new LanteTra.Timer(2, () => { mess_cloud.FadeOut(0.5f); }, "player_baloon_" + slot);
            });
        }
    }
}
