/*
 * Runs the chest-opening screen: a dimmed full-screen overlay that hosts a TexturesSlideShow of
 * chest frames, then one slide per reward, then a grid of all rewards. The constructor builds the
 * frames for the chest type and turns the "prizes" list from data into ChestReward objects. It
 * then wires up the slideshow: taps are forwarded to it, its showPrizes event runs Open, and its
 * onEnded event removes the overlay. Open lays out the reward icons under a title chosen from the
 * best reward tier and reveals them on an ActionSequence, blocking taps until its last step.
 */
using System;
using System.Collections.Generic;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using LanteTra.UI.Font;
using UnityEngine;
using Random = System.Random;

namespace Durak.UI
{
    public class ChestOpening :TexturedRect {
        public ChestOffer.typeChest type;
        /// <summary>
        /// Holds rewards in the order they arrive; Open puts them into its anchors in this same
        /// order, so the first reward always gets the first grid position.
        /// </summary>
        List<ChestReward> rewards = new List<ChestReward>();
        /// <summary>
        /// Highest reward tier seen so far, compared by enum value; Open reads it only to pick the
        /// title sprite.
        /// </summary>
        private ChestReward.typeReward bestTypeReward;
        private TexturesSlideShow slideShow;
        /// <summary>
        /// Cleared while Open's reveal runs so taps do not advance the slideshow; the last step of
        /// Open's sequence sets it back to true.
        /// </summary>
        private bool allowTap = true;
        /// <summary>
        /// Loaded when each instance's fields initialize; the as cast leaves it null if the
        /// resource is not an AudioClip.
        /// </summary>
        AudioClip  chest_all_rewards = Resources.Load("sound/chest_all_rewards") as AudioClip;
        public ChestOpening(Dictionary<string, object> data, ChestOffer.typeChest type, bool startIntermidiatly = true) {
            this.type = type;
            SetName("Rect ChestOpening");
            // Semi-transparent black backdrop covering the screen and appended to the root, with
            // z-index 100 to sit above lower layers.
            Style("width:100%; height:100%; color:#000000C8; z-index:100;").AppendToRoot();
            slideShow = new TexturesSlideShow().Style("width:100%; height:100%;").AppendTo(this) as TexturesSlideShow;
            Atlas atlas = Atlas.Get("chest");
            // Logs the opening under "chests" with the chest type's enum name as the value.
            Metrics.LogEvent("chests", new MetricEventParam("Opened", type.ToString()));
            // Each listed chest type adds five hidden frames to the slideshow in order and sets a
            // sixth as permaChest; a type not listed here adds no frames. Every frame is a centred
            // square 0.3838 of screen height on a side.
            switch (type) {
            case ChestOffer.typeChest.luckychest:
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest4state1"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest4state2"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest4state3"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest4state4"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest4state5"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                // The sixth state is kept apart from the frame sequence as permaChest instead of
                // being added as a slide.
                slideShow.permaChest =
                    new TexturedRect().SetSprite(atlas["chest4state6"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect;
                break;
            case ChestOffer.typeChest.bombardier:
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest5state1"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest5state2"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest5state3"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest5state4"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest5state5"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.permaChest =
                    new TexturedRect().SetSprite(atlas["chest5state6"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect;
                break;
            case ChestOffer.typeChest.beautiful:
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest6state1"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest6state2"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest6state3"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest6state4"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest6state5"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.permaChest =
                    new TexturedRect().SetSprite(atlas["chest6state6"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect;

                break;
            // dayOffer uses the same chest6 sprites as beautiful, so the two chests look the same
            // when opened.
            case ChestOffer.typeChest.dayOffer:
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest6state1"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest6state2"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest6state3"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest6state4"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.Add(
                    new TexturedRect().SetSprite(atlas["chest6state5"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect);
                slideShow.permaChest =
                    new TexturedRect().SetSprite(atlas["chest6state6"], SpriteSetMode.textureAndSize).SetOuter()
                        .Style("width:0.3838sh; height:0.3838sh; middle:0px; center:0px; tint:overlay;color:#fff0;")
                        .Hide().AppendTo(this) as TexturedRect;
                break;
            }
            // Without a "prizes" key no rewards are added, and bestTypeReward keeps the enum's
            // default value.
            if (data.ContainsKey("prizes")) {
                bestTypeReward = ChestReward.typeReward.simple;
                ChestReward reward = null;
                // The value must be a List<object>. Each entry is converted with ToString and
                // looked up, and entries for which Get returns null are skipped without notice.
                foreach (object o in (List<object>)data["prizes"]) {
                    reward = ChestReward.Get(o.ToString());
                    if (reward != null) {
                        rewards.Add(reward);
                        // Reward slides are added after the chest frames, so the slideshow plays
                        // the chest states first and then one slide per reward in list order.
                        slideShow.Add(reward.GetSlide().SetOuter().Hide().AppendTo(this) as ChestRewardsOpening);
                        // Keeps the maximum by enum order. For example, if the enum declares
                        // simple before epic, the prizes simple, epic, simple end with epic.
                        bestTypeReward = reward.type > bestTypeReward ? reward.type : bestTypeReward;
                    }
                }
            }
            // Both handlers are attached before UseChest can be called below, so playback that
            // starts right away already has Open and Remove in place.
            slideShow.showPrizes += Open;
            slideShow.onEnded += Remove;
            // A tap anywhere on the overlay is passed to the slideshow with its touch state,
            // except while allowTap is false.
            onTap += (Element sender, LanteTra.UI.Event e) =>  {
                if (allowTap) {
                    slideShow.tap(e.touchState);
                }
            };
            // When false, nothing plays until the caller invokes Start.
            if (startIntermidiatly) {
                slideShow.UseChest();
            }
        }

        /// <summary>
        /// Starts playback for an overlay built with startIntermidiatly set to false.
        /// </summary>
        public void Start() {
            slideShow.UseChest();
        }

       

        /// <summary>
        /// Adds a reward after construction, in the same way as the prizes loop. Open reads the
        /// rewards list once when it runs, so a reward added later gets a slide but no place in the
        /// grid.
        /// </summary>
        public void AddReward(ChestReward reward)
        {
            if (slideShow != null)
            {
                rewards.Add(reward);
                slideShow.Add(reward.GetSlide().SetOuter().Hide().AppendTo(this) as ChestRewardsOpening);
                bestTypeReward = reward.type > bestTypeReward ? reward.type : bestTypeReward;
            }
        }
        /// <summary>
        /// Builds the reward summary. A title anchor near the top holds the tier title and a
        /// localized label. Below it, six zero-size anchor points form a two-column grid at ±0.076
        /// sh horizontally and -0.2, -0.05 and 0.1 sh vertically. Reward icons fill the anchors in
        /// list order, so the list must hold at most six rewards, one per anchor.
        /// </summary>
        public void Open() {
            Atlas atlas = Atlas.Get("chest_rewards");
            float timeRemove = 0.85f;
            allowTap = false;
            ActionSequence s = new ActionSequence(10);
            TexturedRect anchorTitle = new TexturedRect().Style("center:0sh; top:0.1619sh; width:0px; height:0px;").SetName("anchor").Hide().AppendTo(this) as TexturedRect;
            TexturedRect title = new TexturedRect().Style("width:0.353sh; height:0.0772sh; center:0sh; middle:0sh; z-index:100;").SetOuter().SetName("titleReward").AppendTo(anchorTitle) as TexturedRect;
            // A tier other than these three leaves the title without a sprite.
            switch (bestTypeReward) {
                case ChestReward.typeReward.simple:
                    title.SetSprite(atlas["reward_simple_title"], SpriteSetMode.textureAndSize);
                    break;
                case ChestReward.typeReward.legend:
                    title.SetSprite(atlas["reward_legend_title"], SpriteSetMode.textureAndSize);
                    break;
                case ChestReward.typeReward.epic:
                    title.SetSprite(atlas["reward_epic_title"], SpriteSetMode.textureAndSize);
                    break;
            }
            new Label(new Unit(0.03f, SUnit.screenHeight), TextAlign.center, TextVAlign.top).SetLocalization("reward.prize", false).SetAutosize(true, false).Style("top:0.0157sh; center:0sh; width:0.1379sh; color:#e2e2ff;").AppendTo(title).SetName("rewardInfo");
            TexturedRect[] anchorReward = new TexturedRect[] {
                new TexturedRect().Style("width:0px; height:0px; center:-0.076sh; middle:-0.2sh;").Hide().AppendTo(this) as TexturedRect,
                new TexturedRect().Style("width:0px; height:0px; center:0.076sh; middle:-0.2sh;").Hide().AppendTo(this) as TexturedRect,
                new TexturedRect().Style("width:0px; height:0px; center:-0.076sh; middle:-0.05sh;").Hide().AppendTo(this) as TexturedRect,
                new TexturedRect().Style("width:0px; height:0px; center:0.076sh; middle:-0.05sh;").Hide().AppendTo(this) as TexturedRect,
                new TexturedRect().Style("width:0px; height:0px; center:-0.076sh; middle:0.1sh;").Hide().AppendTo(this) as TexturedRect,
                new TexturedRect().Style("width:0px; height:0px; center:0.076sh; middle:0.1sh;").Hide().AppendTo(this) as TexturedRect
            };
            // The title starts at scale 1.5, so its first step shrinks it to 0.9 and then settles
            // it at 1.0.
            anchorTitle.scale = new Vector2(1.5f, 1.5f);
            int i = 0;
            foreach (ChestReward reward in rewards) {
                reward.GetTexturedRect().Style("center:0sh; middle:0sh;").SetOuter().AppendTo(anchorReward[i]);
                // Each filled anchor starts at 0.8; its reveal step grows it to 1.1 and then back
                // to 1.0.
                anchorReward[i].scale = new Vector2(0.8f, 0.8f);
                i++;
            }
            // An odd count leaves the last reward alone in its row, so it is moved to the
            // horizontal centre. Three rewards give i = 3 and (3 - 1) % 2 == 0, so anchorReward[2]
            // is centred; four give (4 - 1) % 2 == 1, so nothing moves. With no rewards, (-1) % 2
            // is -1 in C#, so no index is used.
            if((i - 1) % 2 == 0) {
                anchorReward[i - 1].center = new Unit(0.0f, SUnit.screenHeight);
            }
            // Step times are fractions of timeRemove: 0.0085, 0.0425, 0.085, 0.1275, 0.17, 0.2125,
            // 0.2975 and 0.51 for the eight steps in order.
            s.Add(timeRemove * 0.01f, () => {
                anchorTitle.Animate(0.001f, new SetVisibility(true))
                        .Animate(0.2f, new Scale(new Vector2(0.9f, 0.9f)))
                        .Animate(0.05f, new Scale(new Vector2(1, 1)));
            });
            // Each reveal step plays the same sound and pops one anchor. All six steps run
            // whatever the reward count, so an anchor with no reward shows nothing but its sound
            // still plays.
            s.Add(timeRemove * 0.05f, () =>  {
                SoundManager.PlayIntarface(chest_all_rewards);
                anchorReward[0]
                    .Animate(0.001f, new SetVisibility(true))
                    .Animate(0.1f, CurvesPrefab.smoothStart, new Scale(new Vector2(1.1f, 1.1f)))
                    .Animate(0.1f, CurvesPrefab.smoothStart, new Scale(new Vector2(1f, 1f)));
            });
            s.Add(timeRemove * 0.1f, () => {
                SoundManager.PlayIntarface(chest_all_rewards);
                anchorReward[1].Animate(0.001f, new SetVisibility(true))
                    .Animate(0.1f, CurvesPrefab.smoothStart, new Scale(new Vector2(1.1f, 1.1f)))
                    .Animate(0.1f, CurvesPrefab.smoothStart, new Scale(new Vector2(1f, 1f)));
            });
            s.Add(timeRemove * 0.15f, () => { 
                SoundManager.PlayIntarface(chest_all_rewards);
                anchorReward[2].Animate(0.001f, new SetVisibility(true))
                                .Animate(0.1f, CurvesPrefab.smoothStart, new Scale(new Vector2(1.1f, 1.1f)))
                                .Animate(0.1f, CurvesPrefab.smoothStart, new Scale(new Vector2(1f, 1f)));
            });
            s.Add(timeRemove * 0.2f, () => { 
                SoundManager.PlayIntarface(chest_all_rewards);
                anchorReward[3].Animate(0.001f, new SetVisibility(true))
                    .Animate(0.1f, CurvesPrefab.smoothStart, new Scale(new Vector2(1.1f, 1.1f)))
                    .Animate(0.1f, CurvesPrefab.smoothStart, new Scale(new Vector2(1f, 1f)));
            });
            s.Add(timeRemove * 0.25f, () => { 
                SoundManager.PlayIntarface(chest_all_rewards);
                anchorReward[4].Animate(0.001f, new SetVisibility(true))
                    .Animate(0.1f, CurvesPrefab.smoothStart, new Scale(new Vector2(1.1f, 1.1f)))
                    .Animate(0.1f, CurvesPrefab.smoothStart, new Scale(new Vector2(1f, 1f)));
            });
            s.Add(timeRemove * 0.35f, () => { 
                SoundManager.PlayIntarface(chest_all_rewards);
                anchorReward[5].Animate(0.001f, new SetVisibility(true))
                    .Animate(0.1f, CurvesPrefab.smoothStart, new Scale(new Vector2(1.1f, 1.1f)))
                    .Animate(0.1f, CurvesPrefab.smoothStart, new Scale(new Vector2(1f, 1f)));
            });
            // This last step comes after the final pop and turns tapping back on, so the next tap
            // reaches the slideshow again.
            s.Add(timeRemove * 0.6f, ()=> {
                allowTap = true;
            });
            // Called only after every step has been added, so it works on the complete list.
            s.CalculateDeleys();
        }
    }
}
