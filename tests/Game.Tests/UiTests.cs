/*
 * Each test builds its scene objects, steps the engine loop and feeds touches through the
 * TestScene helpers, then checks component state. Touch offsets are pixels from screen centre, and
 * the TouchInput camera maps one world unit to a pixel, so a collider of size 100 at the origin
 * covers offsets from -50 to 50. Probe records the messages a scene object receives, so tests can
 * check what a component sent. Tests that call NoErrors also fail on any exception or error logged
 * since the constructor ran.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static TestScene;

// The UI layer: the input user and buttons, options toggles, text binding, scenery animation,
// and the rules they rest on (bitmap geometry, paged lists, masks).
[Collection("Engine")]
public class UiTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every fact starts from its own fresh engine
	/// and empty save file.
	/// </summary>
	public UiTests()
	{
		// With keepErrors, error-level logs also go into Errors, so NoErrors fails on them as well
		// as on exceptions.
		Fresh("ui", keepErrors: true);
	}

	/// <summary>Records the messages a scene object gets.</summary>
	public class Probe : MonoBehaviour
	{
		/// <summary>
		/// Entries are appended in arrival order; the tests compare the whole list or its last
		/// entry.
		/// </summary>
		public List<string> got = new List<string>();
		/// <summary>
		/// The name is "Option" plus the toggle's optionName plus "Changed", which is the message
		/// the toggle test expects.
		/// </summary>
		void OptionHidePopUpsChanged() { got.Add("OptionHidePopUpsChanged"); }
		/// <summary>
		/// Records the page number each list entry is set up to show.
		/// </summary>
		void OnSetUpPage(TFPages.SetupPage setup) { got.Add("page " + setup.page); }
	}

	/// <summary>
	/// Builds only the hit area, centred on the origin; callers add the components that handle the
	/// press.
	/// </summary>
	static GameObject Button(string name, float size)
	{
		GameObject b = new GameObject(name);
		b.AddComponent<BoxCollider>().size = new Vector3(size, size, 1);
		return b;
	}

	[Fact]
	public void TouchPressAndReleaseOverAButtonReachesItsHandler()
	{
		UIUser user = TouchInput();
		GameObject b = Button("Check", 100);
		UIButton button = b.AddComponent<UIButton>();
		UIButtonCheck check = b.AddComponent<UIButtonCheck>();
		// One step lets the new components start before any touch arrives.
		EngineLoop.Step(1);

		// (10, -10) lies well inside the 100-wide box.
		Touch(10, -10);
		// Pressed holds the object under the finger while the touch is down.
		Assert.Same(b, user.Pressed);
		Assert.Equal(UIButton.UIButtonState.Pressed, button.State);
		Lift();
		Assert.True(check.IsChecked);
		Assert.Equal(UIButton.UIButtonState.Normal, button.State);
		NoErrors();
	}

	[Fact]
	public void PressReleasedOffTheButtonCancelsIt()
	{
		TouchInput();
		GameObject b = Button("Check", 100);
		UIButton button = b.AddComponent<UIButton>();
		UIButtonCheck check = b.AddComponent<UIButtonCheck>();
		EngineLoop.Step(1);

		Touch(0, 0);
		// The finger moves to 300, past the box's half width of 50, so the release happens off the
		// button.
		Touch(300, 0);
		Lift();
		Assert.False(check.IsChecked);
		Assert.Equal(UIButton.UIButtonState.Normal, button.State);
	}

	[Fact]
	public void LayersOutsideTheUserMaskTakeNoInput()
	{
		UIUser user = TouchInput();
		GameObject b = Button("Check", 100);
		b.layer = 8;
		UIButtonCheck check = b.AddComponent<UIButtonCheck>();
		// Only layer 8 is masked out, and that is the button's layer.
		user.LayerMask = ~(1 << 8);
		EngineLoop.Step(1);

		Touch(0, 0);
		Assert.Null(user.Pressed);
		Lift();
		Assert.False(check.IsChecked);
	}

	[Fact]
	public void OptionToggleStoresTheOptionAndSendsItsChangedMessage()
	{
		TouchInput();
		GameObject b = Button("HidePopUps", 100);
		FEToggleOption toggle = b.AddComponent<FEToggleOption>();
		toggle.yes = new GameObject("Yes");
		toggle.no = new GameObject("No");
		toggle.optionName = "HidePopUps";
		GameObject options = new GameObject("Options");
		Probe probe = options.AddComponent<Probe>();
		// The changed message goes to the object with this name, where the Probe records it.
		toggle.callbackObjectName = "Options";
		EngineLoop.Step(1);

		Touch(0, 0);
		Lift();
		// A stored default of 1 would make this read 1, so reading 0 shows the toggle wrote the
		// option as off.
		Assert.Equal(0, TDPlayerPrefs.GetInt("Option_HidePopUps", 1));
		Assert.False(FEToggleOption.GetOption("HidePopUps", 1));
		Assert.False(toggle.yes.activeSelf);
		Assert.True(toggle.no.activeSelf);
		Assert.Equal(new[] { "OptionHidePopUpsChanged" }, probe.got);
	}

	// A value bound by path ("Object.member") shows in a CCText through its formatter.
	static BindTextMesh BoundText(FEInfoBarComponent bound)
	{
		// The object is named "Bar" to match the first part of the path "Bar.width".
		BindRoot.Instance.bindableObjects.Add(new BindRoot.Bindable { gameObject = bound.gameObject, type = "FEInfoBarComponent" });
		GameObject label = new GameObject("Label");
		label.AddComponent<CCText>();
		// The distance formatter reads the value as metres.
		BindFormatDistance metres = label.AddComponent<BindFormatDistance>();
		BindTextMesh bind = label.AddComponent<BindTextMesh>();
		bind.path = "Bar.width";
		bind.formatter = metres;
		return bind;
	}

	[Fact]
	public void TextBindingPutsTheBoundValueIntoTheText()
	{
		FEInfoBarComponent bar = new GameObject("Bar").AddComponent<FEInfoBarComponent>();
		bar.width = 2.5f;
		BindTextMesh bind = BoundText(bar);
		EngineLoop.Step(1);
		// Distances show in imperial units until the units toggle is used.
		Assert.Equal("8'2\"", bind.GetComponent<CCText>().Text);

		bar.width = 0.25f;
		// This refresh runs the binds without stepping the engine.
		BindTextMesh.UpdateBinds();
		// 0.25 m is about 9.8 in, which rounds to 10 in.
		Assert.Equal("10\"", bind.GetComponent<CCText>().Text);
	}

	[Fact]
	public void EditedBoundTextWritesTheTypedValueBack()
	{
		TouchInput();
		FEInfoBarComponent bar = new GameObject("Bar").AddComponent<FEInfoBarComponent>();
		BindTextMesh bind = BoundText(bar);
		bind.allowEdit = true;
		bind.gameObject.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		EngineLoop.Step(1);

		Touch(0, 0);
		Lift();
		// The keyboard starts from the shown text (0").
		Input.Type("\b\b7\n");
		EngineLoop.Step(1);
		Assert.Equal(7f, bar.width);
		// 7 m is about 7.66 yd, shown to one decimal place.
		Assert.Equal("7.7yd", bind.GetComponent<CCText>().Text);
	}

	[Fact]
	public void DraggingAPagedListFollowsThePointerAndSettlesOnAPage()
	{
		TouchInput();
		GameObject list = Button("List", 400);
		TFPages pages = list.AddComponent<TFPages>();
		Probe[] entries = new Probe[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject entry = new GameObject("Entry" + i);
			entry.transform.parent = list.transform;
			entries[i] = entry.AddComponent<Probe>();
		}
		// There are five pages but only three entries, so the entries are reused as pages scroll;
		// at first two pages are in view and the spare entry is hidden.
		pages.numPages = 5;
		EngineLoop.Step(1);
		Assert.Equal(new[] { "page 0" }, entries[0].got);
		Assert.Equal(new[] { "page 1" }, entries[1].got);
		Assert.False(entries[2].gameObject.activeSelf);

		// Pages lie 100 down from each other: a pull of 150 up scrolls 1.5 pages on.
		Touch(0, 0);
		Touch(0, 150);
		// The comparison is to 3 decimal places, since the drag can leave a small fractional
		// error.
		Assert.Equal(1.5f, pages.curPage, 3);
		Lift();
		EngineLoop.Step(30);
		// Thirty steps after release the list has settled on the whole page 2.
		Assert.Equal(2f, pages.curPage);
		Assert.Equal("page 2", entries[2].got[entries[2].got.Count - 1]);
		// Entry 0 has been reused for page 3, and entry 1 has scrolled out of view and is hidden.
		Assert.Equal("page 3", entries[0].got[entries[0].got.Count - 1]);
		Assert.False(entries[1].gameObject.activeSelf);
	}

	[Fact]
	public void TwoFingersHeldStillOnTheLevelKeepTheZoom()
	{
		// A loaded level's camera with its state machine and the scroll-zoom area, which the state
		// machine turns on.
		RideLevelTests.Level().mgr.FinishLoad();
		TouchInput();
		Camera cam = new GameObject("MainCamera").AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 20;
		cam.transform.position = new Vector3(0, 0, -10);
		cam.gameObject.AddComponent<PlayMakerFSM>().FsmName = "MainCamera";
		GameObject area = new GameObject("ScrollZoomWorld");
		area.layer = LayerMask.NameToLayer("MainGameCamera_UInput");
		area.AddComponent<BoxCollider>();
		TFScrollZoomWorld world = area.AddComponent<TFScrollZoomWorld>();
		world.camera = cam;
		EngineLoop.Step(1);
		// Scroll-zoom is turned on only after the first step, once the camera's state machine
		// exists.
		world.EnableScrollWorld(true);
		EngineLoop.Step(1);

		// Two fingers go down 200 apart and stay still.
		Input.touches = new[] { new Touch { fingerId = 0, position = new Vector2(540, 360) }, new Touch { fingerId = 1, position = new Vector2(740, 360) } };
		// 540 and 740 are 100 px either side of the screen centre at 640. With no movement the gap
		// between them never changes.
		EngineLoop.Step(10);
		// The size stays at 20, so fingers held still cause no zoom.
		Assert.Equal(20f, cam.orthographicSize);
	}

	[Fact]
	public void StretchQuadDrawsATrimmedBitmapTurnedOnItsSide()
	{
		TDBitmap bitmap = ScriptableObject.CreateInstance<TDBitmap>();
		bitmap.sizeInTexels = new Vector2(100, 50);
		bitmap.trimRect = new Rect(10, 5, 80, 40);
		bitmap.uvRect = new Rect(0, 0, 0.5f, 0.25f);
		TDQStretch quad = new GameObject("Quad").AddComponent<TDQStretch>();
		quad.TransformMode = TDBitmap.TransformModes.FlippedX;
		quad.Bitmap = bitmap;

		// FlippedX turns the 100 by 50 bitmap on its side, so its default size becomes 50 by 100.
		Assert.Equal(new Vector2(50, 100), quad.DefaultSize);
		Mesh mesh = quad.GetComponent<MeshFilter>().mesh;
		// The 80 by 40 trim rectangle, turned on its side, is 40 by 80, giving corners at ±20 and
		// ±40. The trim leaves 10 texels on each side in x and 5 in y, so the quad stays centred.
		Assert.Equal(new[] { new Vector3(-20, 40, 0), new Vector3(20, 40, 0), new Vector3(-20, -40, 0), new Vector3(20, -40, 0) }, mesh.vertices);
		// The corners of uvRect are permuted across the four vertices, which is how the turn shows
		// in the texture mapping.
		Assert.Equal(new[] { new Vector2(0, 0.25f), new Vector2(0, 0), new Vector2(0.5f, 0.25f), new Vector2(0.5f, 0) }, mesh.uv);
		// A trimmed bitmap cannot tile.
		quad.TileX = true;
		Assert.False(quad.TileX);
	}

	// A run's score list slides each score in from the left to its place, the next run's results
	// too.
	[Fact]
	public void ScoreListSlidesItsScoresInOnEachShowing()
	{
		GuiCamera();
		GameObject list = new GameObject("ScoresList");
		// The object stays inactive while its fields are set, so its components start with the
		// links already in place.
		list.SetActive(false);
		list.AddComponent<TFPages>();
		FEScoresList scores = list.AddComponent<FEScoresList>();
		scores.scoreChangeFSM = list.AddComponent<PlayMakerFSM>();
		scores.scoreChangeFSM.FsmVariables.Add(new HutongGames.PlayMaker.FsmFloat("scoreCurrentTar"));
		scores.scoreChangeFSM.FsmVariables.Add(new HutongGames.PlayMaker.FsmBool("scoreFinishedAddingElements"));
		scores.cameraMask = Child<UtilsCameraMask>(null, "Mask");
		scores.cameraMask.maskArea = Child<BoxCollider>(null, "MaskArea");
		FEScoreListEntry entry = Child<FEScoreListEntry>(list, "Entry");
		entry.text = Child<CCText>(entry.gameObject, "Text");
		entry.icon = Child<TDQStretch>(entry.gameObject, "Icon");
		list.SetActive(true);
		EngineLoop.Step(1);
		List<TFJumpStats.ScoreElement> elements = new List<TFJumpStats.ScoreElement> {
			new TFJumpStats.ScoreElement { name = "Jump", baseScore = 10, multiplier = 1 } };

		// A second run checks that showing the scores again starts the slide from the left once
		// more.
		for (int run = 0; run < 2; run++)
		{
			scores.BeginShowingScores(elements);
			EngineLoop.Step(5);   // the score is set up and on its way in
			float early = entry.text.transform.localPosition.x;
			EngineLoop.Step(30);
			// It came from about 20 to the left of where it rests, the place the scene gave it.
			Assert.Equal(0f, entry.text.transform.localPosition.x);
			Assert.InRange(early, -25f, -15f);
		}
		NoErrors();
	}

	// The tap hint's ring shows on its frame and fades out over the swap.
	[Fact]
	public void TapHintRingShowsAndFadesOut()
	{
		GameObject hint = new GameObject("FingerTap");
		// The hint is wired up while inactive, so FingerTap starts with its textures and ring
		// already set.
		hint.SetActive(false);
		hint.AddComponent<TDQStretch>();
		FingerTap tap = hint.AddComponent<FingerTap>();
		tap.textures = new TDBitmap[2];
		tap.swapRate = 0.2f;
		TDQuad ring = Child<TDQuad>(hint, "Ring");
		ring.gameObject.AddComponent<MeshRenderer>();
		ring.gameObject.AddComponent<UtilsColor>();
		tap.scaleUpTexture = ring.transform;
		hint.SetActive(true);
		EngineLoop.Step(15);   // past the swap to the ring's frame, half way through its fade

		NoErrors();
		// An alpha strictly between 0.1 and 0.9 shows the ring is partway through its fade,
		// neither hidden nor fully shown.
		Assert.InRange(ring.Color.a, 0.1f, 0.9f);
	}

	[Fact]
	public void SceneryAnimationRunsItsUpdates()
	{
		GameObject bob = new GameObject("Buoy");
		bob.AddComponent<ObjectBobbing>().rotate = true;
		GameObject sea = new GameObject("Sea");
		// A real material gives the texture offset somewhere to be stored and read back.
		sea.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
		sea.AddComponent<AnimateTextureOffset>().scrollDirection = AnimateTextureOffset.ScrollDirection.Both;
		GameObject star = new GameObject("Star");
		star.AddComponent<SpinningBackground>();
		GameObject cam = new GameObject("Cam");
		cam.AddComponent<Camera>().orthographicSize = 18;
		GameObject sky = new GameObject("Sky");
		sky.AddComponent<TFSkyScale>().camera = cam.GetComponent<Camera>();
		// Ten steps give each animation time to move away from its starting state.
		EngineLoop.Step(10);

		NoErrors();
		// These checks only test that each value has changed from its start, not by how much.
		Assert.NotEqual(Vector3.zero, bob.transform.localPosition);
		Assert.NotEqual(Vector2.zero, sea.GetComponent<MeshRenderer>().materials[0].GetTextureOffset("_MainTex"));
		Assert.NotEqual(0f, star.transform.eulerAngles.z);
		// With the camera's orthographic size at 18, the test expects the sky to be scaled to 2 in
		// x.
		Assert.Equal(2f, sky.transform.localScale.x);
	}
}
