using System;
using System.Collections.Generic;
using System.IO;
using LanteTra;
using LanteTra.DataProcess;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Environment = LanteTra.Environment;
using Rect = LanteTra.UI.Rect;

namespace Durak.Tests
{
	/// <summary>The framework's rules the jobs rest on, on LanteTra alone.</summary>
	public class FrameworkTests
	{
		/// <summary>
		/// The framework without the game (inside Isolated.Run): the engine stand-in, a GameObject
		/// "Game" with LanteTra.Application, a 720x1280 screen, the System font, and this screen
		/// pushed by LanteTra's own call. Files (path, text, ...) make a Resources folder of their
		/// own. Touches go through the engine, so GUI.Update dispatches them.
		/// </summary>
		public class Bare : Environment, IDisposable
		{
			/// <summary>
			/// Filled by Engine.onException; Frames asserts it stays empty.
			/// </summary>
			public readonly List<Exception> exceptions = new List<Exception>();
			public readonly GameObject game = new GameObject("Game");
			/// <summary>
			/// A fresh folder per Bare, holding the prefs file and, when files are given, the
			/// resources.
			/// </summary>
			readonly string temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

			public Bare(params string[] files)
			{
				string folder = Game.Resources();
				Directory.CreateDirectory(Path.Combine(temp, "font/common"));
				// Files come in pairs, path then text, so files[i] is a path relative to the new
				// resources folder and files[i + 1] is its content.
				if (files.Length > 0)
				{
					File.Copy(Path.Combine(folder, "font/common/System.fnt"), Path.Combine(temp, "font/common/System.fnt"));
					for (int i = 0; i < files.Length; i += 2)
					{
						string f = Path.Combine(temp, files[i]);
						Directory.CreateDirectory(Path.GetDirectoryName(f));
						File.WriteAllText(f, files[i + 1]);
					}
					// With files given, only System.fnt and those files are resources; otherwise
					// the game's own folder is used.
					folder = temp;
				}
				Engine.SetScreen(720, 1280, 320);
				Engine.resourcesFolder = folder;
				Engine.SetPrefsFile(Path.Combine(temp, "prefs"));
				Engine.onException = exceptions.Add;
				game.AddComponent<LanteTra.Application>();
				LanteTra.Application.InitApplication();
				// Tap zone size is set to 10, which Bubbling's drags rely on: a 6 px move still
				// counts as a tap, a 100 px one doesn't.
				LanteTra.UI.GUI.tapZoneSize = 10;
				LanteTra.UI.Font.Font.AddPixelCorrectFont(null, UnityEngine.Resources.Load<Texture>("font/common/System"),
					UnityEngine.Resources.Load<TextAsset>("font/common/System").text, LanteTra.UI.Font.FontRenderMode.destantionField);
				GUI = new LanteTra.UI.GUI(this);
				// Pushing this environment makes its GUI the active one before the first frame.
				PushEnvironment(this);
				Frames();
			}

			public void Frames(int count = 1)
			{
				for (int i = 0; i < count; i++)
				{
					// Pending replies are awaited before each frame, so a frame sees their
					// results.
					Engine.WaitForReplies(10000);
					Engine.Frame(1f / 40f);
					Assert.Empty(exceptions);
				}
			}

			public void WaitFor(Func<bool> condition)
			{
				for (int i = 0; !condition(); i++)
				{
					// At 1/40 s a frame, 400 frames give the condition 10 s of engine time.
					Assert.True(i < 400, "Timed out");
					Frames();
				}
			}

			/// <summary>Styled, appended (to the root by default) and laid out.</summary>
			public T Add<T>(T e, string style, Element parent = null) where T : Element
			{
				// One frame after appending gives the element its layout, so positions can be read
				// at once.
				e.Style(style).AppendTo(parent ?? GUI.rootNode);
				Frames();
				return e;
			}

			public void Touch(TouchPhase phase, float x, float y)
			{
				// The engine counts y from the bottom and the GUI from the top, so a GUI y of 100
				// becomes 1180.
				Engine.AddTouch(0, new Vector2(x, 1280 - y), phase);
				Frames();
			}

			public void Tap(float x, float y)
			{
				Touch(TouchPhase.Began, x, y);
				Touch(TouchPhase.Ended, x, y);
				// Each touch phase gets a frame of its own, and a third frame lets the tap's
				// handlers run.
				Frames();
			}

			/// <summary>Down, moved in 8 frames, lifted.</summary>
			public void Drag(float x1, float y1, float x2, float y2)
			{
				Touch(TouchPhase.Began, x1, y1);
				// Step s lies s/8 of the way; from (350,350) to (350,450) the first move is at
				// (350,362.5).
				for (int s = 1; s <= 8; s++)
					Touch(TouchPhase.Moved, x1 + (x2 - x1) * s / 8, y1 + (y2 - y1) * s / 8);
				Touch(TouchPhase.Ended, x2, y2);
				Frames();
			}

			public bool Shows(string text)
			{
				bool found = false;
				// Only a label that is really visible and has exactly this text counts.
				GUI.rootNode.EachChildren(e => found |= e is Label l && l.realVisible && l.text == text, true);
				return found;
			}

			public void Dispose()
			{
				Directory.Delete(temp, true);
			}
		}

		class Screen : Environment
		{
			/// <summary>
			/// A minimal environment with its own GUI, for pushing and replacing in Screens.
			/// </summary>
			public Screen() { GUI = new LanteTra.UI.GUI(this); }
		}

		[Fact]
		public void Json_reads_nested_values_with_integral_numbers_and_refuses_malformed_text()
		{
			// Numbers that fit an int stay int, larger ones become long and then ulong; a fraction
			// or exponent gives a double, so 1e2 reads as 100.0.
			var o = (IDictionary<string, object>)Json.Parse(" {\"a\":[1,-2,3000000000,18446744073709551615,2.5,1e2],\"s\":\"q\\\"\\n\\u0416/\",\"t\":true,\"n\":null} ");
			Assert.Equal(new List<object> { 1, -2, 3000000000L, 18446744073709551615UL, 2.5, 100.0 }, o["a"]);
			Assert.Equal("q\"\n\u0416/", o["s"]);
			Assert.Equal(true, o["t"]);
			Assert.Null(o["n"]);
			// A trailing comma, a missing comma or colon, an open string, a cut literal, text
			// after the value and empty input all throw FormatException.
			foreach (string bad in new[] { "{\"a\":1,}", "[1 2]", "{\"a\" 1}", "\"open", "tru", "{} x", "" })
				Assert.Throws<FormatException>(() => Json.Parse(bad));
		}

		[Fact]
		public void Layout_places_by_units_anchors_and_insets_and_crops_to_the_parent() { Isolated.Run(typeof(FrameworkTests), nameof(Layout)); }

		static void Layout()
		{
			using (Bare bare = new Bare())
			{
				TexturedRect p = bare.Add(new TexturedRect(), "left:100px;top:200px;width:400px;height:300px;z-index:3;");
				// 50% of the parent's 400 px width is 200; 0.1sh of the 1280 px screen is 128;
				// right 10px gives x 400-10-200 = 190; bottom 10% of 300 is 30, so y 300-30-128 =
				// 142.
				Element a = bare.Add(new TexturedRect(), "width:50%;height:0.1sh;right:10px;bottom:10%;", p);
				// Centred with offsets: x (400-100)/2+20 = 170, y (300-40)/2-10 = 120.
				Element b = bare.Add(new TexturedRect(), "width:100px;height:40px;center:20px;middle:-10px;", p);
				// The four numbers go top, right, bottom, left: size (100-6-8, 40-5-7) = (86, 28),
				// position (10+8, 20+5) = (18, 25); z-index adds 4 to the parent's.
				Element c = bare.Add(new TexturedRect(), "width:100px;height:40px;left:10px;top:20px;pixel-correction:5,6,7,8;z-index:4;", p);
				// Running from 350 to 450, it is cropped at the parent's right edge at 400, so its
				// point at 420 misses.
				Element d = bare.Add(new TexturedRect(), "width:100px;height:50px;left:350px;top:0px;", p);
				// SetOuter exempts the element from the parent's crop, so a point at 420 still
				// hits.
				Element outer = bare.Add(new TexturedRect().SetOuter(), "width:100px;height:50px;left:350px;top:60px;", p);
				// Stacked: the next one starts below the first one's bottom inset, 0.025sh = 32 px
				bare.Add(new TexturedRect(), "position:top;left:0px;top:0px;width:10px;height:40px;pixel-correction:0,0,0.025,0#sh;", p);
				Element stacked = bare.Add(new TexturedRect(), "position:top;left:0px;top:0px;width:10px;height:10px;", p);
				Vector2 o = p.v2Position;
				Assert.Equal(o.y + 40, stacked.v2Position.y);
				Assert.Equal(new Vector2(200, 128), a.v2Size);
				// Positions are relative to the parent's v2Position, read as o.
				Assert.Equal(o + new Vector2(190, 142), a.v2Position);
				Assert.Equal(o + new Vector2(170, 120), b.v2Position);
				Assert.Equal(new Vector2(86, 28), c.v2Size);
				Assert.Equal(o + new Vector2(18, 25), c.v2Position);
				Assert.Equal(p.curentZIndex + 4, c.curentZIndex);
				Assert.Equal(o.x + 400, d.cropRect.right);
				Assert.True(d.TestPoint(o + new Vector2(390, 10)));
				Assert.False(d.TestPoint(o + new Vector2(420, 10)));
				Assert.True(outer.TestPoint(o + new Vector2(420, 70)));
				// Hidden: no layout until shown
				a.Hide();
				a.width = new Unit(60);
				// Scrolling the parent by 50 lifts its visible children: b's y goes from 120 to
				// 70.
				p.scrollY = 50;
				bare.Frames();
				// a keeps its old 200 px width while hidden.
				Assert.Equal(200, a.v2Size.x);
				Assert.Equal(o.y + 70, b.v2Position.y);
				a.Show();
				bare.Frames();
				Assert.Equal(new Vector2(60, 128), a.v2Size);
				// Once shown, a is laid out with width 60: x 400-10-60 = 330, y 142 less the 50 px
				// scroll = 92.
				Assert.Equal(o + new Vector2(330, 92), a.v2Position);
			}
		}

		[Fact]
		public void A_tap_goes_to_the_top_element_and_bubbles_until_stopped_while_a_drag_is_no_tap() { Isolated.Run(typeof(FrameworkTests), nameof(Bubbling)); }

		static void Bubbling()
		{
			using (Bare bare = new Bare())
			{
				var log = new List<string>();
				bool stop = false;
				// p spans 101..501 on screen, over 201..301 at z-index 5, and c 101..301.
				Element p = bare.Add(new Rect(), "left:101px;top:101px;width:400px;height:400px;");
				Element over = bare.Add(new Rect(), "left:100px;top:100px;width:100px;height:100px;z-index:5;", p);
				Element c = bare.Add(new Rect(), "left:0px;top:0px;width:200px;height:200px;", p);
				// outer spans x 351..451, y 101..151, beyond c's right edge but not cropped.
				Element outer = bare.Add(new Rect().SetOuter(), "left:250px;top:0px;width:100px;height:50px;", c);
				// This one, at y 161..211, lies beyond c's edge and is cropped, so taps there
				// reach p instead.
				bare.Add(new Rect(), "left:250px;top:60px;width:100px;height:50px;", c).OnTap((s, e) => log.Add("cropped"));
				p.OnTap((s, e) => log.Add("P")).OnFingerDrag((s, e) => log.Add("drag"));
				over.OnTap((s, e) => log.Add("over"));
				outer.OnTap((s, e) => log.Add("outer"));
				c.OnTap((s, e) =>
				{
					log.Add("C");
					if (stop)
						e.StopPropagation();
				});
				bare.Tap(250, 250);
				bare.Tap(400, 400);
				bare.Tap(150, 150);
				bare.Tap(375, 125);
				bare.Tap(375, 185);
				// Traced: over's higher z-index wins at (250,250) and bubbles to its parent p;
				// (400,400) is only p; (150,150) is c then p; (375,125) is outer, c, p; (375,185)
				// misses the cropped child, so only p.
				Assert.Equal(new[] { "over", "P", "P", "C", "P", "outer", "C", "P", "P" }, log);
				log.Clear();
				// From here c stops propagation, so its tap no longer reaches p.
				stop = true;
				bare.Tap(150, 150);
				bare.Tap(250, 250);
				// With c ignoring events, a tap on it falls through to p.
				c.IgnoreEvents();
				bare.Tap(150, 150);
				// A 100 px drag fires p's drag handler and no tap; the 6 px one stays within the
				// tap zone and counts as a tap on p.
				bare.Drag(350, 350, 350, 450);
				bare.Drag(350, 350, 356, 350);
				Assert.Equal(new[] { "C", "over", "P", "P", "drag", "P" }, log);
			}
		}

		[Fact]
		public void Animations_run_one_segment_after_another_with_callbacks_also_on_hidden_elements() { Isolated.Run(typeof(FrameworkTests), nameof(Animations)); }

		static void Animations()
		{
			using (Bare bare = new Bare())
			{
				var log = new List<string>();
				string box = "left:0px;top:0px;width:10px;height:10px;";
				Element e = bare.Add(new TexturedRect(), box), hidden = bare.Add(new TexturedRect(), box).Hide();
				// Segments run one after another: the move right starts only when the move down
				// ends, each callback at its segment's end.
				e.Animate(0.2f, () => log.Add("down"), new Top(100)).Animate(0.2f, () => log.Add("right"), new Left(40));
				// The element is shown after 0.06 s and then fades out over 0.1 s, though it
				// starts hidden.
				hidden.Animate(0.06f, new SetVisibility(true)).FadeOut(0.1f, () => log.Add("faded"));
				bare.Frames(4);
				// After 4 frames, 0.1 s of the 0.2 s move down has passed, so top lies near 50.
				Assert.InRange(e.top.value, 40, 60);
				Assert.Equal(0, e.left.value);
				Assert.True(hidden.realVisible);
				bare.Frames(5);
				// By 9 frames (0.225 s) the fade ended at 0.16 s and the move down at 0.2 s, so
				// their callbacks come in that order.
				Assert.Equal(new[] { "faded", "down" }, log);
				Assert.Equal(100, e.top.value);
				Assert.InRange(e.left.value, 0.1f, 20);
				// The finished fade-out leaves the element hidden with alpha 0.
				Assert.False(hidden.realVisible);
				Assert.Equal(0, hidden.color.a);
				e.Animate(1f, new Top(300)).Animate(1f, () => log.Add("stopped"));
				e.StopAnimation(true);
				// StopAnimation(true) completes every queued segment at once, running their
				// callbacks in queue order and leaving left 40 and top 300.
				Assert.Equal(new[] { "faded", "down", "right", "stopped" }, log);
				Assert.Equal(new Vector2(40, 300), new Vector2(e.left.value, e.top.value));
				// A sprite clip of frames 4..13 set to frame 7
				bare.Add(new TexturedRect().PrepareAnimator(out SpriteAnimator sprite), box);
				// A 64x64 texture of 16x16 frames; the clip covers frames 4 to 13.
				sprite.clip = new SpriteClip(4, 13, 1f, new Texture2D(64, 64), new Vector2(16, 16));
				sprite.currentFrame = 7;
				Assert.Equal(7, sprite.currentFrame);
			}
		}

		[Fact]
		public void A_timer_fires_once_after_its_delay_and_a_new_one_of_the_same_name_replaces_it() { Isolated.Run(typeof(FrameworkTests), nameof(Timers)); }

		static void Timers()
		{
			using (Bare bare = new Bare())
			{
				var log = new List<string>();
				new Timer(0.1f, () => log.Add("first"), "t");
				// A timer of the same name replaces the earlier one, so "first" never fires.
				new Timer(0.2f, () => log.Add("second"), "t");
				new Timer(0f, () =>
				{
					log.Add("outer");
					// A timer made inside a firing callback does not fire in that same frame.
					new Timer(0f, () => log.Add("inner"), "u");
				}, "u");
				bare.Frames();
				Assert.Equal(new[] { "outer" }, log);
				// After 7 frames (0.175 s) the 0.2 s timer hasn't fired yet.
				bare.Frames(6);
				Assert.Equal(new[] { "outer", "inner" }, log);
				// After 10 frames (0.25 s) the 0.2 s timer has fired once.
				bare.Frames(3);
				Assert.Equal(new[] { "outer", "inner", "second" }, log);
				// Ten more frames add nothing: each timer fires only once.
				bare.Frames(10);
				Assert.Equal(3, log.Count);
			}
		}

		[Fact]
		public void Screens_push_pop_and_replace_and_escape_runs_the_top_action_until_it_agrees() { Isolated.Run(typeof(FrameworkTests), nameof(Screens)); }

		static void Screens()
		{
			using (Bare bare = new Bare())
			{
				var log = new List<string>();
				Screen b = new Screen(), c = new Screen();
				Environment.PushEnvironment(b);
				bare.Frames();
				Assert.Same(b, Environment.current);
				Assert.Same(b.GUI, LanteTra.UI.GUI.active);
				// The covered environment's root stays in place but isn't really visible.
				Assert.False(bare.GUI.rootNode.realVisible);
				Environment.PopEnvironment();
				bare.Frames();
				Assert.Same(bare, Environment.current);
				// Popping removes the popped environment and shows the one below again.
				Assert.True(b.removed);
				Assert.True(bare.GUI.rootNode.realVisible);
				bool agree = false;
				bare.PushEscapeAction(() => { log.Add("bottom"); return true; });
				// Escape actions run top first; one returning false stays on the stack, as the
				// first escape shows.
				bare.PushEscapeAction(() => { log.Add("top"); return agree; });
				// The first Escape key press finds the top action refusing; the second finds it
				// agreeing, which takes it off.
				for (int i = 0; i < 2; i++)
				{
					Engine.KeyDown(KeyCode.Escape);
					bare.Frames(2);
					agree = true;
				}
				bare.Escape();
				// The first call runs the bottom action; with none left, the second adds nothing
				// to the log.
				bare.Escape();
				bare.Frames();
				Assert.Equal(new[] { "top", "top", "bottom" }, log);
				Environment.ReplaceEnvironment(c);
				bare.Frames();
				Assert.Same(c, Environment.current);
				// Replacing removes the current environment instead of keeping it below.
				Assert.True(bare.removed);
				Environment.PopEnvironment();
				bare.Frames();
				// Popping the only environment leaves none current.
				Assert.Null(Environment.current);
			}
		}

		[Fact]
		public void Localization_joins_continued_lines_skips_comments_and_answers_UNDEF_for_a_missing_key() { Isolated.Run(typeof(FrameworkTests), nameof(Local)); }

		static void Local()
		{
			// A comment line, a continued line, a key with no text, one with only a comment, a
			// format string, and a key given in both files.
			using (Bare bare = new Bare("local/xx/GUI/a.txt", "# title Not a key\ngreet Hello\n-> world\nab\nnone #undef\nfmt {0} of {1}\nover first",
				"local/xx/GUI/b.txt", "over second\r\n"))
			{
				Localization.ParceResourceFolder("ru", "local/xx/GUI");
				Label label = bare.Add(new Label().SetLocalization("greet"), "width:300px;height:100px;");
				// A line starting "->" continues the previous value after a newline.
				Assert.Equal("Hello\nworld", label.text);
				Assert.False(Localization.StringExists("ab") || Localization.StringExists("none"));
				// The key given in both files takes b.txt's value, without its trailing CR LF.
				Assert.Equal("second", Localization.GetString("over"));
				Assert.Equal("1 of 2", Localization.GetFormatetString("fmt", 1, 2));
				// A missing key reads as "#UNDEF#".
				Assert.Equal("#UNDEF#", Localization.GetString("missing"));
				bare.Frames();
				// After a frame a visible label reports the missing key by name.
				Assert.True(bare.Shows("Local string 'missing' undefined"));
				// A removed label no longer follows the language
				label.Remove();
				Localization.Clear();
				Label.LanguageChanged();
				Assert.Equal("Hello\nworld", label.text);
			}
		}

		[Fact]
		public void Text_aligns_to_the_bottom_or_middle_wraps_words_with_their_positions_and_mirrors_right_to_left() { Isolated.Run(typeof(FrameworkTests), nameof(Text)); }

		static void Text()
		{
			using (Bare bare = new Bare())
			{
				// System font glyphs: one char size tall, 0.75 wide after a 1/16 bearing, advance 0.875;
				// "A" 30x40 at the area's right and bottom, then middle
				Label label = bare.Add(new Label(new Unit(40), LanteTra.UI.Font.TextAlign.right, LanteTra.UI.Font.TextVAlign.bottom).SetText("A"), "width:200px;height:100px;");
				Mesh mesh = label.gameObject.GetComponent<MeshFilter>().sharedMesh;
				// With char size 40, the glyph is 30 wide after a 2.5 bearing and advances 35;
				// right-aligned its pen starts at 165, spanning 167.5..197.5, centre 182.5;
				// bottom-aligned it spans y 60..100, centre 80.
				Assert.Equal(new Vector3(182.5f, 80, 0), mesh.bounds.center);
				LanteTra.UI.Font.Font.SetTextDiretcion(LanteTra.UI.Font.TextDirection.rightToLeft);
				label.SetVAlign(LanteTra.UI.Font.TextVAlign.middle).SetText("A<*", true);
				// Right to left, the centre x stays 182.5, and middle alignment puts the glyph at
				// y 30..70, centre 50.
				Assert.Equal(new Vector3(182.5f, 50, 0), mesh.bounds.center);
				LanteTra.UI.Font.Font.SetTextDiretcion(LanteTra.UI.Font.TextDirection.leftToRight);
				// The word wraps at its fourth b; the position map (pen after each character) follows it
				label.fontParams.charPosition = new Vector2[64];
				label.fontParams.generatePositionMap = true;
				label.SetAlign(LanteTra.UI.Font.TextAlign.left).SetText("a bbbbbbbbbb", true);
				Vector2[] map = label.fontParams.charPosition;
				// "a" and the space each advance 35, so the pen stands at 70; the long word moves
				// to the next line, 40 px down, where the first b ends at 35 and the fourth at
				// 140.
				Assert.Equal(new[] { new Vector2(70, 0), new Vector2(35, 40), new Vector2(140, 40) }, new[] { map[1], map[2], map[5] });
			}
		}
	}
}
