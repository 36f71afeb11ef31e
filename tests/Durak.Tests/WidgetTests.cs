/*
 * Drives LanteTra widgets, resource bundles, the VK social layer, HTTP requests and the datagram
 * builder straight from test code, mostly inside a Bare host that lays out styled elements, feeds
 * touches and steps frames. Every Fact except the datagram test runs its body through
 * Isolated.Run. Layout, callbacks and animations take effect on later frames, so each change is
 * followed by Frames or WaitFor before the asserts. The VK test starts a local game server, then
 * points the API at a raw TCP listener that scripts four replies.
 */
using System;
using System.Collections.Generic;
using LanteTra;
using LanteTra.Net;
using LanteTra.Net.Sockets;
using LanteTra.UI;
using LanteTra.UI.Advanced;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Bare = Durak.Tests.FrameworkTests.Bare;
using Environment = LanteTra.Environment;

namespace Durak.Tests
{
	/// <summary>LanteTra's parts the game doesn't reach, each driven from a caller's code.</summary>
	public class WidgetTests
	{
		/// <summary>
		/// One 256 by 256 texture backs every sprite and panel here, so the uv offsets below divide
		/// pixels by 256.
		/// </summary>
		static readonly Texture2D sheet = new Texture2D(256, 256);

		/// <summary>
		/// Five steps give values 0 to 4; the bar keeps 20 px of padding at each end and the knob
		/// is 32 px wide.
		/// </summary>
		class Slider : IntSlider
		{
			public Slider() : base(5)
			{
				SetStretch(new Unit(10), new Unit(20), new AtlasSprite("bar", sheet, 0, 0, 200, 40, 256, 256), new Unit(4, SUnit.nSpace));
				SetTics(new Unit(2), new AtlasSprite("tic", sheet, 0, 50, 4, 10, 256, 256));
				SetRunner(new Unit(0), new AtlasSprite("knob", sheet, 0, 100, 32, 32, 256, 256));
			}

			/// <summary>
			/// Exposes runner so the test can read where the knob was placed.
			/// </summary>
			public Element knob { get { return runner; } }
		}

		[Fact]
		public void An_int_slider_steps_its_value_and_runner_under_the_finger() { Isolated.Run(typeof(WidgetTests), nameof(IntSliderDrag)); }

		static void IntSliderDrag()
		{
			using (Bare bare = new Bare())
			{
				Slider slider = bare.Add(new Slider(), "left:101px;top:101px;width:400px;");
				// Checks the vertex count of the mesh built for the bar, tics and knob.
				Assert.Equal(24, slider.gameObject.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
				// The drag ends at x 420, and the value follows that end point.
				bare.Drag(140, 110, 420, 110);
				// 320 of 400 px gives step 3 of 0..4; the runner's centre sits on it, 90 px a step past the 20 px padding
				Assert.Equal(3, slider.value);
				// (400 - 2 × 20) / 4 = 90 px a step, so step 3 puts the knob's centre 270 px past
				// the padding; the half-knob term moves it to the knob's left edge.
				Assert.Equal(100 + Mathf.Floor(20 - 32f / 1334 * 1280 / 2 + 90 * 3), slider.knob.v2Position.x);
				// Widened to 500 px, the runner keeps to step 3, now 115 px a step
				slider.Style("width:500px;");
				// The new width applies only on the next frame, so layout must run before the knob
				// is read.
				bare.Frames();
				Assert.Equal(100 + Mathf.Floor(20 - 32f / 1334 * 1280 / 2 + 115 * 3), slider.knob.v2Position.x);
			}
		}

		[Fact]
		public void A_vertical_scrolling_zone_follows_the_finger_flings_stops_on_a_touch_and_springs_back() { Isolated.Run(typeof(WidgetTests), nameof(Scrolling)); }

		static void Scrolling()
		{
			using (Bare bare = new Bare())
			{
				ScrollingZoneVertical zone = bare.Add(new ScrollingZoneVertical(), "left:101px;top:101px;width:300px;height:400px;");
				TexturedRect content = bare.Add(new TexturedRect(), "left:0px;top:0px;width:100%;height:1200px;", zone);
				// The content is three times the zone's 400 px height, which gives it room to
				// scroll.
				zone.scrollingZoneSize = 1200;
				// The finger moves up from 450 to 200 in 25 px steps.
				bare.Touch(TouchPhase.Began, 250, 450);
				for (int y = 425; y >= 225; y -= 25)
					bare.Touch(TouchPhase.Moved, 250, y);
				bare.Touch(TouchPhase.Ended, 250, 200);
				// The drag starts 25 px in, past the tap zone; the finger's speed carries on
				Assert.InRange(zone.scrollY, 201, 260);
				// Two frames let the fling carry on before a new touch catches it.
				bare.Frames(2);
				// A touch during a fling stops the scroll at once; ten more frames must not move
				// it.
				bare.Touch(TouchPhase.Began, 250, 300);
				float stopped = zone.scrollY;
				Assert.InRange(stopped, 230, 320);
				bare.Frames(10);
				Assert.Equal(stopped, zone.scrollY);
				// The zone's top is at 100, so the content sits at 100 minus the scroll, floored
				// to a whole pixel.
				Assert.Equal(Mathf.Floor(100 - stopped), content.v2Position.y);
				bare.Touch(TouchPhase.Ended, 250, 300);
				// Returns to the top so that the next pull goes past it.
				zone.SetScrolling(0);
				// The finger moves down from 200 to 400 in 40 px steps.
				bare.Touch(TouchPhase.Began, 250, 200);
				for (int y = 240; y <= 400; y += 40)
					bare.Touch(TouchPhase.Moved, 250, y);
				// Pulled past the top: the content stays and squashes
				Assert.Equal(0, zone.scrollY);
				// The squash shows as a y factor just below 1 in the shader's mesh-modifier
				// vector.
				Assert.InRange(content.material.GetVector("_MeshModifMatrix").y, 0.9f, 0.99f);
				bare.Touch(TouchPhase.Ended, 250, 400);
				bare.Frames(10);
				// Ten frames after the release the spring-back has finished and the modifier is
				// back at rest.
				Assert.Equal(new Vector4(1, 1, 0, 0), content.material.GetVector("_MeshModifMatrix"));
				Assert.Equal(0, zone.scrollY);
			}
		}

		[Fact]
		public void A_panel_keeps_its_borders_and_stretches_the_middle() { Isolated.Run(typeof(WidgetTests), nameof(PanelMesh)); }

		static void PanelMesh()
		{
			using (Bare bare = new Bare())
			{
				// An 8 px border on a uv rect from u 0 to 0.5 and from v 1 down to 0.5.
				Panel panel = new Panel(new Unit(8)).SetTexture(sheet, new StyleRect(0, 1, 0.5f, 0.5f, SUnit.uv), new Unit(8));
				bare.Add(panel, "left:0px;top:0px;width:100px;height:60px;");
				// The nine-slice mesh is a 4 by 4 vertex grid: index 5 is the inner corner near
				// the origin, 10 is the inner far corner and 15 is the outer far corner.
				Mesh mesh = panel.gameObject.GetComponent<MeshFilter>().sharedMesh;
				Assert.Equal(new Vector3(8, 8, 0), mesh.vertices[5]);
				Assert.Equal(new Vector3(92, 52, 0), mesh.vertices[10]);
				// The inner corner's uv lies 8 texels of 256 inside the rect's 0.5 edges.
				Assert.Equal(new Vector2(0.5f - 8f / 256, 0.5f + 8f / 256), mesh.uv[10]);
				// Widening moves only the far columns; the borders stay at 8 px and the middle
				// stretches.
				panel.Style("width:200px;");
				bare.Frames();
				Assert.Equal(new Vector3(192, 52, 0), mesh.vertices[10]);
				Assert.Equal(new Vector3(200, 60, 0), mesh.vertices[15]);
				Assert.Equal(new Vector3(8, 8, 0), mesh.vertices[5]);
				// A pixel rect (top-left origin) gives its own uv, not the last panel's
				StyleRect px = new StyleRect(128, 128, 256, 256);
				Func<Element, Vector2[]> uv = e => e.gameObject.GetComponent<MeshFilter>().sharedMesh.uv;
				Assert.Equal(new Vector2(1 - 8f / 256, 8f / 256), uv(new Panel(new Unit(8)).SetTexture(sheet, px, new Unit(8)))[10]);
				Assert.Equal(new Vector2(1 - 8f / 256, 0), uv(new StretchHorizontal(new Unit(8)).SetTexture(sheet, px, new Unit(8)))[6]);
				Assert.Equal(new Vector2(1, 8f / 256), uv(new StretchVertical(new Unit(8)).SetTexture(sheet, px, new Unit(8)))[5]);
				// No texture anywhere and a pixel cap: nothing to measure, nothing changes
				new StretchHorizontal(new Unit(8)).SetTexture(null, new StyleRect(0, 1, 1, 0, SUnit.uv), new Unit(8));
				new StretchVertical(new Unit(8)).SetTexture(null, new StyleRect(0, 1, 1, 0, SUnit.uv), new Unit(8));
			}
		}

		[Fact]
		public void A_cached_object_gets_its_own_mesh_back_after_shared_ones_and_leaves_those_whole() { Isolated.Run(typeof(WidgetTests), nameof(SharedMeshes)); }

		static void SharedMeshes()
		{
			// A mesh object starts with its own mesh; each ChangeMesh with true swaps in a mesh it
			// does not own.
			CashedObject o = new CashedObject(CashedObjectContent.MeshObject);
			Mesh own = o.mesh, first = new Mesh { vertices = new[] { Vector3.one } };
			o.ChangeMesh(first, true);
			o.ChangeMesh(new Mesh(), true);
			// Release must give back the original mesh and leave the shared ones unchanged, so
			// first keeps its single vertex.
			o.Release();
			Assert.Same(own, o.mesh);
			Assert.Single(first.vertices);
		}

		[Fact]
		public void A_perspective_pivot_tilts_its_target_and_children_around_its_own_position() { Isolated.Run(typeof(WidgetTests), nameof(Perspective)); }

		static void Perspective()
		{
			using (Bare bare = new Bare())
			{
				TexturedRect target = bare.Add(new TexturedRect(), "left:101px;top:101px;width:200px;height:100px;");
				TexturedRect child = bare.Add(new TexturedRect(), "left:0px;top:0px;width:50px;height:50px;", target);
				// The pivot is styled at the target's centre, 101 + 200/2 and 101 + 100/2, which
				// the shader reads as (200, 150).
				PerspectivePivot pivot = bare.Add(new PerspectivePivot(target), "left:201px;top:151px;width:0px;height:0px;");
				pivot.Enable();
				// A rotation of 60 gives cos 60° = 0.5 as the x factor on both the target and its
				// child.
				pivot.pivotRotation = new Vector2(0, 60);
				bare.Frames();
				foreach (TexturedRect e in new[] { target, child })
				{
					Assert.Equal(0.5f, e.material.GetVector("_MeshModifMatrix").x, 4);
					Assert.Equal(new Vector4(200, 150, 1, 0), e.material.GetVector("_MeshModifPivot"));
				}
				// Once disabled, the pivot no longer pushes its rotation, so the child keeps the
				// last tilt.
				pivot.Disable();
				pivot.pivotRotation = Vector2.zero;
				bare.Frames();
				Assert.Equal(0.5f, child.material.GetVector("_MeshModifMatrix").x, 4);
			}
		}

		[Fact]
		public void Resource_bundles_give_a_scene_sounds_and_textures_and_are_released_when_unloaded() { Isolated.Run(typeof(WidgetTests), nameof(Bundles)); }

		static void Bundles()
		{
			// Bare takes pairs of file path and content: a scene prefab with a root and a lamp at
			// height 3, plus two empty sound files.
			using (Bare bare = new Bare("bundles/scene/_main.prefab.txt", ". 0 0 0\nlamp 0 3 0", "bundles/sound/snd-menu/click.wav", "", "bundles/sound/snd-menu/open.ogg", ""))
			{
				BundleDescriptor scene = null;
				// The callback does not fire until a frame has passed.
				BundleManager.LoadBundle("res:scene", "scene", b => scene = b);
				Assert.Null(scene);
				bare.Frames();
				// Setting the scene a second time replaces the first object, which Unity then
				// reports as destroyed.
				bare.SetScene(scene);
				GameObject first = bare.sceneGO;
				bare.SetScene(scene);
				bare.Frames();
				Assert.False(first);
				Assert.True(bare.sceneGO.activeSelf);
				Assert.Equal(new Vector3(0, 3, 0), bare.sceneGO.transform.Find("lamp").position);
				// Pushing another environment hides the scene, and popping it shows the scene
				// again.
				Environment.PushEnvironment(new Environment());
				bare.Frames();
				Assert.False(bare.sceneGO.activeSelf);
				Environment.PopEnvironment();
				bare.Frames();
				Assert.True(bare.sceneGO.activeSelf);
				Texture2D back = scene.GetObject<Texture2D>("back");
				CachManager.SetTexture("back", back);
				Assert.Same(back, CachManager.GetTexture("back"));
				// Removing the scene also unloads its bundle, so a reload gives a fresh texture
				// object.
				bare.RemoveScene();
				Assert.Null(bare.sceneGO);
				Assert.False(BundleManager.BundleExists("scene"));
				BundleManager.LoadBundle("res:scene", "scene", b => scene = b);
				bare.Frames();
				Assert.NotSame(back, scene.GetObject<Texture2D>("back"));
				bool ready = false, heard = false;
				// Both loads of one sound asset get their callbacks after a frame, and by the
				// second one menu.click is loaded.
				CachManager.LoadSoundAsset("menu", () => ready = true);
				CachManager.LoadSoundAsset("menu", () => heard = CachManager.ContainsSound("menu.click"));
				bare.Frames();
				Assert.True(ready && heard);
				Assert.Equal("open", CachManager.GetSound("menu.open").name);
				Assert.True(CachManager.ContainsSound("menu.click"));
				// Unloading the asset drops its sounds and its bundle together.
				CachManager.UnloadSoundAsset("menu");
				Assert.False(CachManager.ContainsSound("menu.click"));
				Assert.False(BundleManager.BundleExists("snd-menu"));
				// Five requests, one more than run at once: the waiting one reads no progress yet, and
				// failed loads are not cached, so a later request loads again.
				RequestManager.staticServers = new[] { "http://127.0.0.1:1" };
				var loads = new List<LanteTra.Net.Request.Asset>();
				var got = new List<AssetBundle>();
				for (int i = 0; i < 5; i++)
					loads.Add(LanteTra.Net.Request.Asset.Get("b" + i, got.Add));
				Assert.Equal(0f, loads[4].progress);
				// Every request's callback fires once its load fails.
				bare.WaitFor(() => got.Count == 5);
				Assert.NotNull(LanteTra.Net.Request.Asset.Get("b0", got.Add));
			}
		}

		[Fact]
		public void VK_logs_in_through_the_server_and_gets_users_friends_and_payments_from_the_page() { Isolated.Run(typeof(WidgetTests), nameof(VK)); }

		static void VK()
		{
			// Port 0 lets the system pick a free port; a fixed seed and no bot delay keep the
			// server's play repeatable.
			GameServer.Server server = new GameServer.Server(new GameServer.ServerSettings { Port = 0, Seed = 7, BotDelay = 0 });
			server.Start();
			try
			{
				using (Bare bare = new Bare())
				{
					// The fake page answers user lookups, friend lists and payments from these
					// tables.
					VKPage page = new VKPage(bare.game);
					page.users[12] = new[] { "Ivan", "Petrov" };
					page.users[34] = new[] { "Anna", "Smirnova" };
					page.friends.Add(34);
					RequestManager.apiServer = "http://127.0.0.1:" + server.Port + "/";
					// The launch arguments must be in place before Init reads them.
					LanteTra.Application.execitionArgumants["viewer_id"] = "12";
					LanteTra.Application.execitionArgumants["api_id"] = "1";
					LanteTra.Application.execitionArgumants["auth_key"] = "key";
					SocialAPI.Init();
					AuthorizationResult? auth = null;
					SocialAPI.current.Authorization((r, res) => auth = r);
					bare.WaitFor(() => auth != null);
					Assert.Equal(AuthorizationResult.ok, auth);
					Assert.StartsWith("u", RequestManager.clientStringId);
					SocialAPI.UserData user = null;
					// The user is fetched once, and User_GetData then returns that same object.
					SocialAPI.current.Users_ProcessData(12, u => user = u);
					bare.WaitFor(() => user != null);
					Assert.Equal("Ivan Petrov", user.name + " " + user.sname);
					Assert.Same(user, SocialAPI.current.User_GetData(12));
					List<SocialAPI.UserData> friends = null;
					SocialAPI.current.Friends_GetApps(l => friends = l);
					bare.WaitFor(() => friends != null);
					Assert.Equal("Anna", Assert.Single(friends).name);
					// An answer without a list gives no friends.
					friends = null;
					SocialAPI.current.Friends_GetApps(l => friends = l);
					// Raising the list event with an empty dictionary answers the pending request.
					EvensManager.RiceEvent("IceSDK.VK.FriendsListCom", new Dictionary<string, object>());
					Assert.Empty(friends);
					List<SocialAPI.PaymentResult> paid = new List<SocialAPI.PaymentResult>();
					// With paymentAccepted still false the first payment fails; once it is set,
					// the second succeeds.
					SocialAPI.current.StartPayment("gold", 10, "Gold", "", "", paid.Add);
					bare.WaitFor(() => paid.Count == 1);
					page.paymentAccepted = true;
					SocialAPI.current.StartPayment("gold", 10, "Gold", "", "", paid.Add);
					bare.WaitFor(() => paid.Count == 2);
					Assert.Equal(new[] { SocialAPI.PaymentResult.failed, SocialAPI.PaymentResult.success }, paid);
					// A failed download and a reply that is no image give no texture.
					var textures = new List<object>();
					// The server's root reply is not an image and gives null; the replace aimed at
					// a port with nothing listening reports false.
					new LanteTra.Net.Request.Texture("http://127.0.0.1:" + server.Port + "/", textures.Add);
					new LanteTra.Net.Request.TextureReplace("http://127.0.0.1:1/", new Texture2D(8, 8), ok => textures.Add(ok));
					bare.WaitFor(() => textures.Count == 2);
					Assert.Contains(null, textures);
					Assert.Contains(false, textures);
					// A result without "res" and an event that is no object are answered and the queue goes
					// on; the same call signed with another key gets another signature.
					var fake = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
					fake.Start();
					var seen = new List<string>();
					System.Threading.Tasks.Task.Run(() =>
					{
						foreach (string body in new[] { "{\"result\":{}}", "{\"result\":{\"res\":0},\"events\":[1]}", "{\"result\":{\"res\":0}}", "{\"result\":{\"res\":0}}" })
							using (var c = fake.AcceptTcpClient())
							using (var r = new System.IO.StreamReader(c.GetStream()))
							{
								// Keeps the request line, which carries the signed query, and
								// skips the headers up to the blank line.
								seen.Add(r.ReadLine());
								while (r.ReadLine() != "") { }
								// Each reply closes its connection, so the next request is
								// accepted anew.
								c.GetStream().Write(System.Text.Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\nContent-Length: " + body.Length + "\r\n\r\n" + body));
							}
					});
					RequestManager.apiServer = "http://127.0.0.1:" + ((System.Net.IPEndPoint)fake.LocalEndpoint).Port + "/";
					var states = new List<int>();
					for (int i = 0; i < 4; i++)
					{
						// The fourth call signs with a different secret key from the first three.
						RequestManager.secretkey = i < 3 ? 0 : 0x01010101u;
						LanteTra.Net.Request.Api.Execute("system.Ping", r => states.Add(r.responceState));
					}
					bare.WaitFor(() => states.Count == 4);
					fake.Stop();
					// The missing res gives state 255, and the stray event does not keep the later
					// calls from reading 0.
					Assert.Equal(new[] { 255, 0, 0, 0 }, states);
					// The last two calls differ only in key, so their sig values must differ.
					Assert.NotEqual(seen[2].Split("&sig=")[1], seen[3].Split("&sig=")[1]);
				}
			}
			finally
			{
				server.Stop();
			}
		}

		[Fact]
		public void A_datagram_holds_the_driver_id_checksum_type_and_little_endian_payload()
		{
			DatagrammBuilder builder = new DatagrammBuilder(0);
			builder.Reset();
			// An empty build after Reset; bytes 8 and 9 of each datagram hold the checksum.
			byte[] empty = (byte[])builder.GetDatargamm(0, 0).Clone();
			Assert.Equal(new byte[] { 0xCC, 0xFF }, empty[8..10]);
			// Layout: an 8-byte driver id, a 2-byte checksum, the type byte, then the payload, all
			// little-endian: 8 + 2 + 1 + 1 + 1 + 2 + 4 + 8 = 27.
			byte[] data = builder.SetType(7).WriteByte(0xAB).WriteSByte(-1).WriteShort(0x1234).WriteInt32(-2).WriteUInt64(0x0102030405060708).GetDatargamm(0x1122334455667788, 99);
			Assert.Equal(27, builder.GetLength());
			Assert.Equal(new byte[] { 0x88, 0x77, 0x66, 0x55, 0x44, 0x33, 0x22, 0x11 }, data[0..8]);
			// -1 as one byte is 0xFF, and -2 as four bytes is FE FF FF FF.
			Assert.Equal(new byte[] { 7, 0xAB, 0xFF, 0x34, 0x12, 0xFE, 0xFF, 0xFF, 0xFF, 8, 7, 6, 5, 4, 3, 2, 1 }, data[10..27]);
			byte[] sum = data[8..10];
			Assert.Equal(sum, builder.GetDatargamm(0x1122334455667788, 99)[8..10]);
			// 0x10063 is 99 + 65536, so the checksum must depend on that argument beyond its low
			// 16 bits.
			Assert.NotEqual(sum, builder.GetDatargamm(0x1122334455667788, 0x10063)[8..10]);
			builder.SetType(6);
			// Changing only the type changes the checksum, so the checksum covers the type byte.
			Assert.NotEqual(sum, builder.GetDatargamm(0x1122334455667788, 99)[8..10]);
		}
	}
}
