/*
 * Checks the Android expansion-file check, the adaptations to screen, tablet and resolution, and
 * small developer components, each on objects built right in the engine. Made builds an object
 * inactive, lets the test set its fields, then turns it on, so the components start with those
 * fields set. AtlasSwitch keeps the tablet flag and screen size in statics, which Dispose puts
 * back after each test. Several tests read their results from Logs and LevelsLoaded instead of
 * from the objects.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The Android expansion check, device adaptation and the developer helpers.</summary>
public class DeviceTests : GameTest
{
	public override void Dispose()
	{
		// The game keeps these in statics: each test starts on a phone again.
		AtlasSwitch.IsTablet = false;
		AtlasSwitch.ScreenSize = 0f;
		base.Dispose();
	}

	/// <summary>An object with the given components, woken only once the given fields are set.</summary>
	static GameObject Made(string name, Action<GameObject> set, params Type[] components)
	{
		GameObject go = Scenes.Inactive(name, null, null, components);
		set(go);
		go.SetActive(true);
		return go;
	}

	void PutExpansionFile()
	{
		Directory.CreateDirectory(Path.Combine(DataDir, "obb"));
		// An empty file at this path is enough for DownloadObb to find it.
		File.WriteAllText(Path.Combine(DataDir, "obb", "main.1.com.brawler.obb"), "");
	}

	[Fact]
	public void DownloadObbOnAndroidFetchesAndLoadsIntroOnceTheExpansionFileIsThere()
	{
		Application.platform = RuntimePlatform.Android;
		Scenes.Make("Obb", null, null, typeof(DownloadObb));
		Engine.Run(2f);
		// On Android without the file, a fetch is logged and nothing is loaded.
		Assert.Contains(Logs, l => l.Contains("fetching the expansion file"));
		Assert.Empty(LevelsLoaded);
		PutExpansionFile();
		Engine.Run(1f);
		// Within a second of the file appearing, Intro is loaded once.
		Assert.Equal("Intro", Assert.Single(LevelsLoaded));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DownloadObbLoadsIntroAtOnceWithTheFileAndDoesNothingOffAndroid()
	{
		PutExpansionFile();
		Scenes.Make("Obb", null, null, typeof(DownloadObb));
		Engine.Run(2f);
		// Off Android nothing is loaded, even with the file present.
		Assert.Empty(LevelsLoaded);

		Application.platform = RuntimePlatform.Android;
		Scenes.Make("Obb", null, null, typeof(DownloadObb));
		Engine.Step();
		// On Android with the file, Intro loads on the first frame and no fetch is logged.
		Assert.Equal("Intro", Assert.Single(LevelsLoaded));
		Assert.DoesNotContain(Logs, l => l.Contains("fetching"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FrameRateAndAtlasChoicesAndTheObjectForTheResolution()
	{
		Material mat = new Material((Shader)null);
		Made("Frame rate", go => go.GetComponent<FrameRateSet>().mat = mat, typeof(FrameRateSet));
		// The frame rate is set as soon as the object turns on; the material's clip sharpness is
		// set one frame later.
		Assert.Equal(60, Application.targetFrameRate);
		Engine.Step();
		Assert.Equal(new Vector4(2.3f, 5.3f, 0f, 0f), mat.GetVector("_ClipSharpness"));

		// Every device gets the low-colour HD art (ForceHDLowColor is always set).
		AtlasSwitch atlases = Scenes.Atlases();
		Assert.Equal(RunningResolution.HDLC, AtlasSwitch.CurrentResolution);
		Assert.Equal("GUI HDLC", atlases.Atlases[0].dummyAtlas.replacement.name);
		Assert.Equal("GUI HDLC", atlases.Atlases[0].dummyAtlas.replacement.spriteMaterial.mainTexture.name);
		Assert.Equal("Font HDLC", atlases.Fonts[0].dummyFont.replacement.name);
		Material hero = atlases.Materials[0].dummyMaterial;
		Assert.Equal("Hero HDLC", hero.mainTexture.name);
		Assert.Equal("Hero HDLC mask", hero.GetTexture("_Mask").name);
		Assert.Equal("==/Alpha Green", hero.shader.name);
		// The stand-in screen, 1024x768 at 96 dpi, is a 13.3-inch 4:3 screen.
		Assert.True(AtlasSwitch.IsTablet && AtlasSwitch.Is43);
		// The reported screen size equals MaxScreenSize here.
		Assert.Equal(AtlasSwitch.MaxScreenSize, AtlasSwitch.ScreenSize);

		GameObject sd = new GameObject("SD"), hd = new GameObject("HD"), uhd = new GameObject("UHD");
		ResolutionObjectChooser chooser = Made("Chooser", go =>
		{
			ResolutionObjectChooser c = go.GetComponent<ResolutionObjectChooser>();
			c.SDObject = sd;
			c.HDObject = hd;
			c.UHDObject = uhd;
		}, typeof(ResolutionObjectChooser)).GetComponent<ResolutionObjectChooser>();
		// The chooser picks the HD object and leaves only it active.
		Assert.Same(hd, chooser.ChosenObject);
		Assert.True(hd.activeSelf);
		Assert.False(sd.activeSelf || uhd.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void OnATabletButtonsMoveAndGrow()
	{
		Scenes.Atlases(true);
		GameObject play = Made("Play", go =>
		{
			go.GetComponent<TabletRepositioner>().WidgetAnchor = go.GetComponent<UIAnchor>();
			go.GetComponent<TabletRepositioner>().XOffset = 0.2f;
		}, typeof(UIAnchor), typeof(TabletRepositioner), typeof(PlayButtonAndroidRepositioning));
		// Before any frame has run, the Play button's vertical offset is 0.16.
		Assert.Equal(0.16f, play.GetComponent<UIAnchor>().relativeOffset.y);
		GameObject logo = Made("Logo", go => go.GetComponent<TabletResizer>().Scale = 2f, typeof(TabletResizer));
		Engine.Step();
		Assert.True(AtlasSwitch.IsTablet);
		// After one frame on a tablet, the offset x takes the 0.2 XOffset and y becomes 0.145.
		Assert.Equal(new Vector2(0.2f, 0.145f), play.GetComponent<UIAnchor>().relativeOffset);
		// 10 / 11 × 0.02 ≈ 0.0182, so the scale is 2 / 0.9818 ≈ 2.037 on each axis.
		float scale = 2f / (1f - 10f / 11f * 0.02f);
		Assert.Equal(new Vector3(scale, scale, scale), logo.transform.localScale);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WideScreensArePillarboxedTo16By9()
	{
		Screen.width = 2400;
		Screen.height = 1080;
		// 2400 × 1080 is wider than 16:9, whose width at 1080 is 1920.
		Camera game = Made("Game camera", go => { }, typeof(Camera), typeof(CameraAspectRatioRestricter)).GetComponent<Camera>();
		GameObject loading = Scenes.LoadingScreen(null);
		loading.SetActive(true);
		Engine.Step();
		// 1920 / 2400 = 0.8 of the width, with the other 0.2 split as 0.1 on each side.
		Rect boxed = new Rect(0.1f, 0f, 0.8f, 1f);
		Assert.Equal(boxed, game.rect);
		Assert.Equal(boxed, loading.GetComponentInChildren<Camera>().rect);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void GuiPanelsFitTheScreen()
	{
		// 1024 x 768 pixels shown as a GUI 720 units high: 0.9375 units a pixel.
		Made("GUI camera", go => { }, typeof(Camera));
		GameObject root = Made("UI Root", go => go.GetComponent<UIRoot>().manualHeight = 720, typeof(UIRoot));
		GameObject list = Made("List", go =>
		{
			go.transform.parent = root.transform;
			PanelClipping clip = go.GetComponent<PanelClipping>();
			clip.CenterX = 5f;
			clip.RangeX = 1f;
			clip.RangeY = 0.5f;
			go.GetComponent<PanelStaticTimer>().TimeNotStatic = 1f;
			ViewportPointCalculator corners = go.GetComponent<ViewportPointCalculator>();
			corners.TopLeft = Scenes.Make("Top left", go.transform);
			corners.BottomRight = Scenes.Make("Bottom right", go.transform);
			corners.RangeX = corners.RangeY = 1f;
		}, typeof(UIPanel), typeof(PanelClipping), typeof(PanelStaticTimer), typeof(ViewportPointCalculator));
		list.GetComponent<UIPanel>().widgetsAreStatic = true;
		Engine.Step();
		// At 0.9375 units a pixel, 1024 pixels span 960 units; the clip is centred at x = 5, 960
		// wide (RangeX 1) and 360 high (0.5 of 720).
		Assert.Equal(new Vector4(5f, 0f, 960f, 360f), list.GetComponent<UIPanel>().clipRange);
		// With both ranges at 1, the corners sit half the view from the centre: ±480 across and
		// ±360 up and down.
		Assert.Equal(new Vector3(-480f, 360f, 0f), list.GetComponent<ViewportPointCalculator>().TopLeft.transform.localPosition);
		Assert.Equal(new Vector3(480f, -360f, 0f), list.GetComponent<ViewportPointCalculator>().BottomRight.transform.localPosition);
		// One frame in, the panel's widgets are set to not static, and they turn static again
		// after the one second of TimeNotStatic.
		Assert.False(list.GetComponent<UIPanel>().widgetsAreStatic);
		Engine.Run(1f);
		Assert.True(list.GetComponent<UIPanel>().widgetsAreStatic);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FpsMeasurerShowsTheFramesOfEachSecond()
	{
		UILabel label = Scenes.Make("FPS", null, "FPS Label", typeof(UILabel)).GetComponent<UILabel>();
		// Looked up by its name and assembly, "Game".
		Scenes.Make("FPS measurer", null, null, Type.GetType("FPSMeasurer, Game"));
		Engine.Run(1.1f);
		// After the first whole second, the label shows that second's frame count.
		Assert.Equal("31", label.text);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EventListenerTestSetsTheIconAndCountsOneFlickPerPress()
	{
		GameObject attack = Scenes.Make("Attack", null, "AttackButton");
		UISprite icon = Scenes.Make("Icon", null, "WeaponIconUp", typeof(UISprite)).GetComponent<UISprite>();
		GameObject shift = Scenes.Make("Shift", null, "WeaponShiftButton");
		Scenes.Make("Listener test", null, null, typeof(EventListenerTest));
		Engine.Step();
		// On its first frame the listener sets the weapon icon to the axe.
		Assert.Equal("Axe icon", icon.spriteName);
		attack.SendMessage("OnPress", true);
		Assert.Contains("Pressed attack button", Logs);
		shift.SendMessage("OnPress", true);
		// Four drags during the press: three of 6 and one of 20.
		foreach (float y in new[] { 6f, 6f, 6f, 20f })
		{
			shift.SendMessage("OnDrag", new Vector2(0f, y));
		}
		shift.SendMessage("OnPress", false);
		// This drag comes after the release.
		shift.SendMessage("OnDrag", new Vector2(0f, -4f));
		// Each drag prints the total so far and whether a flick is under way.
		Assert.Equal(new[] { "0,False", "6,False", "0,True", "6,True", "0,False" }, Logs.FindAll(l => l.Contains(",")));
		Assert.Empty(Engine.Errors);
	}

	/// <summary>Counts the trigger messages that CollisionDetection passes up to its parent.</summary>
	class TriggerProbe : MonoBehaviour
	{
		/// <summary>
		/// Each count goes up once for each message of that name the object receives.
		/// </summary>
		public int Entered, Exited;
		void TriggerEnter() { Entered++; }
		void TriggerExit() { Exited++; }
	}

	[Fact]
	public void CollisionDetectionPassesTriggersUpToItsParent()
	{
		GameObject parent = Scenes.Make("Enemy", null, null, typeof(TriggerProbe));
		// The sensor is a trigger under the parent, so its messages go up to the parent's probe.
		GameObject sensor = Scenes.Make("Sensor", parent.transform, null, typeof(BoxCollider), typeof(CollisionDetection));
		sensor.GetComponent<BoxCollider>().isTrigger = true;
		GameObject body = Scenes.Make("Body", null, null, typeof(BoxCollider));
		body.transform.position = new Vector3(5f, 0f, 0f);
		Engine.Step();
		body.transform.position = Vector3.zero;
		Engine.Step();
		body.transform.position = new Vector3(5f, 0f, 0f);
		// The body moves from x = 5 onto the sensor and back, one frame at a time, giving one
		// enter and one exit.
		Engine.Step();
		TriggerProbe probe = parent.GetComponent<TriggerProbe>();
		Assert.Equal(1, probe.Entered);
		Assert.Equal(1, probe.Exited);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FrankPlaysTheBirdShowAndMovesByItsRootMotion()
	{
		GameObject frank = Scenes.Inactive("Frank", null, null, typeof(SmoothMoves.BoneAnimation), typeof(Frank));
		SmoothMoves.BoneAnimation ba = frank.GetComponent<SmoothMoves.BoneAnimation>();
		Frank show = frank.GetComponent<Frank>();
		show.frankAnimation = ba;
		// Child of Frank at the path "Root/Motion"; a shadow sprite under "Root/Shadow" is made as
		// well.
		show.Motion = Scenes.Child(frank.transform, "Root/Motion");
		Scenes.Child(frank.transform, "Root/Shadow/Shadow_Sprite");
		frank.SetActive(true);
		show.Motion.localPosition = new Vector3(-0.5f, 0f, 0f);
		Engine.Step();
		Assert.True(ba.IsPlaying("bird idle"));
		Assert.Equal(-0.5f, frank.transform.position.x);
		// After one frame the Motion's local offset of -0.5 has moved Frank himself to x = -0.5,
		// and the Motion is back at the origin.
		Assert.Equal(Vector3.zero, show.Motion.localPosition);
		RunUntil(() => ba.IsPlaying("bird air beep1") || ba.IsPlaying("bird air beep2"), 2.1f);
		// A beep clip starts within 2.1 seconds and the shoot clip within 12.
		RunUntil(() => ba.IsPlaying("bird shoot"), 12f);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WarehouseFrankStandsIdleAndBlinks()
	{
		GameObject frank = Made("Warehouse Frank", go => go.GetComponent<WarehouseFrankDemo>().ActorBA = go.GetComponent<SmoothMoves.BoneAnimation>(),
			typeof(SmoothMoves.BoneAnimation), typeof(WarehouseFrankDemo));
		SmoothMoves.BoneAnimation ba = frank.GetComponent<SmoothMoves.BoneAnimation>();
		Engine.Step();
		Assert.True(ba.IsPlaying("idle no weapons"));
		// He starts in "idle no weapons" and blinks within 2.6 seconds.
		RunUntil(() => ba.IsPlaying("blink"), 2.6f);
		Assert.Empty(Engine.Errors);
	}
}
