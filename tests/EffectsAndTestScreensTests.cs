/*
 * Drives the game in two ways. Full runs go through PlayerProcess.Run with a command script, and
 * Screen picks out the screen shown after a given command. In-process checks use View, which boots
 * the engine on a new data folder and instantiates a prefab from Resources so its components can
 * be advanced with Engine.Frame and Engine.Step. At finds a component by child path, Frame reads
 * UiSpriteAnim's private frame index by reflection, and Over samples a value once per frame,
 * keeping only changes. The pop-up and lightmap checks set static state (ActivePopUp,
 * LevelPrefabName) before acting, because both are shared across instances.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static PlayerProcess;

/// <summary>Stage and fighter effects, screen helpers, pop-ups, utilities and the test screens.</summary>
public class EffectsAndTestScreensTests
{
    /// <summary>An empty scene holding one of the game's views.</summary>
    static GameObject View(string path)
    {
        // A new data folder per view keeps saved prefs from one check out of the next.
        Engine.Boot("none", NewDataFolder(), 1);
        Engine.Screen();
        // Instantiate returns a scene copy, so the checks move and step that copy while the loaded
        // prefab stays unchanged.
        return (GameObject)Object.Instantiate(Resources.Load<GameObject>(path));
    }

    /// <summary>
    /// The path may hold slashes, as in "NeonSign/Sparks". If no child matches, FindChild gives
    /// null and the GetComponent call throws, so a renamed child fails loudly here.
    /// </summary>
    static T At<T>(GameObject root, string path) where T : Component => root.transform.FindChild(path).GetComponent<T>();

    /// <summary>
    /// frameIndex is private, so it is read by reflection. If the field is renamed, GetField
    /// returns null and the GetValue call throws.
    /// </summary>
    static int Frame(UiSpriteAnim anim) => (int)typeof(UiSpriteAnim).GetField("frameIndex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(anim);

    /// <summary>The values a reading takes frame after frame, repeats dropped.</summary>
    static List<T> Over<T>(int frames, System.Func<T> read)
    {
        // The loop's iterator calls Engine.Frame after each body, so the first reading is taken
        // before any frame and exactly `frames` frames pass. On a change, read runs a second time
        // in the same frame to store the value, so read must have no side effects. Example:
        // readings 1, 1, 2, 2, 1 give [1, 2, 1].
        var seen = new List<T>();
        for (int i = 0; i < frames; i++, Engine.Frame())
            if (seen.Count == 0 || !seen[^1].Equals(read())) seen.Add(read());
        return seen;
    }

    [Fact]
    public void FightEquipsWeaponsAndShowsStatsAndCameras()
    {
        // Goes from the lobby to stage 1 level 1, starts the fight, then toggles the first
        // camera's GUI button on and off a frame apart.
        string output = Run(NewDataFolder(), "wait 3; click ComicsSkip; click PlayButton; wait 3; click Stage1; click Level_1; click PlayButton; wait 4; gui Cam #0: on; wait 1; gui Cam #0: off");
        // Screen returns the text shown after the named command, here the 4-second wait once the
        // fight has started.
        string fight = Screen(output, "wait 4");
        Assert.Contains("Nothing to destroy! No weapons in Left Hand!\nNothing to destroy! No weapons in Right Hand!\n", fight);
        Assert.Contains("[sound] Sparks", fight);
        Assert.Contains("fpsInfo: FPS: 30.00\nmemoInfo: MEM (mono): ", fight);
        // Both cameras' toggles are drawn and the GUI counts two cameras once the fight scene is
        // up.
        Assert.Contains("[gui button] Cam #0: on\n[gui button] Cam #1: on\n[gui] <color=yellow>Cameras count: 2", fight);
        // Checks the order in the whole output: something is deactivated before the one-frame
        // wait, and once the Cam #0 off button is drawn, Main Camera is set active again.
        Assert.Matches("SetActive: False\n(.*\n)*> wait 1\n(.*\n)*\\[gui button\\] Cam #0: off\n(.*\n)*Main Camera SetActive: True", output);
    }

    [Fact]
    public void TestScreensRunTheirButtons()
    {
        string output = Run(NewDataFolder(), "wait 3; scene TestScreens; gui test push all; wait 1; gui UpgradeNotification; gui SHow; gui CancelUpgradeNotification; gui Get Language; gui Get Language ISO3; gui Get Language localize; click ShowPushButton; click FacebookShareButton; gui Init Data; gui Save in client; scene TestScreens; gui Restore from client");
        // This local At shadows the static At<T> helper for the rest of the method and only looks
        // up screens by command.
        string At(string command) => Screen(output, command);
        Assert.Contains("OnGUI | Connect\n", At("gui test push all"));
        // Within one second the connection completes, and the Auth and TestRequest GUI steps
        // follow Connect in that order.
        Assert.Matches("Connected\n(.*\n)*OnGUI \\| Auth\n(.*\n)*OnGUI \\| TestRequest\n", At("wait 1"));
        Assert.Contains("LocalNotify.SetNotification(111102, 69000,", At("gui UpgradeNotification"));
        // The shown notification is logged as an error line that starts with the same id, 111102,
        // passed to SetNotification.
        Assert.Matches("\\[error\\] 111102\\|\\d+\\|0\\|WU_JING", At("gui SHow"));
        Assert.Contains("LocalNotify.CancelNotification(111102)", At("gui CancelUpgradeNotification"));
        // The three language buttons print a two-letter code, a three-letter code, and one of the
        // game's own localization names.
        Assert.Matches("\\[gui\\] [a-z]{2}\n", At("gui Get Language"));
        Assert.Matches("\\[gui\\] [a-z]{3}\n", At("gui Get Language ISO3"));
        Assert.Matches("\\[gui\\] (eng|chi1|chi2)\n", At("gui Get Language localize"));
        Assert.Contains("text: push-", At("click ShowPushButton"));
        Assert.Contains("Sharing with Facebook!", At("click FacebookShareButton"));
        Assert.DoesNotContain("charId", Screen(output, "scene TestScreens"));
        // After the scene reload, Restore from client prints the values that Init Data made and
        // Save in client stored.
        Assert.Contains("[gui] charId: qwerty1, extraHealth: 11, maxLife: 2232.4\n", At("gui Restore from client"));
    }

    [Fact]
    public void StageViewsRunTheirEffects()
    {
        GameObject stage = View("Stages/Stage01");
        Light lamp = At<Light>(stage, "StreetLamp");
        // Over 30 frames the lamp starts below 2, peaks at 2 and ends at 1, all within 3 decimals.
        List<float> light = Over(30, () => lamp.intensity);
        Assert.True(light[0] < 2f);
        Assert.Equal(2f, light.Max(), 3);
        Assert.Equal(1f, light[^1], 3);
        // Within 150 frames the neon sign's renderer is off at least once. The flicker also emits
        // at least 10 sparks and plays the Sparks sound.
        Assert.Contains(false, Over(150, () => At<MeshRenderer>(stage, "NeonSign").enabled));
        Assert.True(At<ParticleSystem>(stage, "NeonSign/Sparks").particleCount >= 10);
        Assert.Contains("[sound] Sparks", Engine.Screen());

        // After the stage turns 90° about y, Skyline's world rotation stays near identity (w above
        // 0.99999), so it holds its world orientation.
        stage.transform.rotation = Quaternion.Euler(0, 90, 0);
        Engine.Frame();
        Assert.True(stage.transform.FindChild("Skyline").rotation.w > 0.99999f);
        ParticleSystem smoke = At<ParticleSystem>(stage, "DistantSmoke");
        // Turning the smoke object off and on again clears the 5 particles emitted just before.
        smoke.Emit(5);
        smoke.gameObject.SetActive(false);
        smoke.gameObject.SetActive(true);
        Assert.Equal(0, smoke.particleCount);

        stage = View("Stages/Stage02");
        Transform tree = stage.transform.FindChild("Tree"), leaf = tree.GetChild(0);
        tree.position = new Vector3(3, 4, 0);
        // More than 20 distinct rotations in 30 frames shows the tree keeps moving, and its scale
        // is no longer one.
        Assert.True(Over(30, () => tree.rotation).Count > 20);
        Assert.NotEqual(Vector3.one, tree.localScale);
        // Unity's Vector3 == compares approximately, unlike an exact Assert.Equal. The lantern
        // sits one unit below the tree's (3, 4, 0).
        Assert.True(new Vector3(3, 3, 0) == tree.FindChild("Lantern").position);
        Assert.Equal(tree, leaf.parent);
        // After 0.6 s the first leaf is detached from the tree.
        Engine.Step(0.6f);
        Assert.Null(leaf.parent);
        // The expected offset works out to -1 + 0.32 = -0.68, compared to 3 decimals.
        Assert.Equal(-1f + 0.2f * 1.6f, At<MeshRenderer>(stage, "Stream").material.GetTextureOffset("_Mask").x, 3);

        stage = View("Stages/Stage03");
        Transform trail = stage.transform.FindChild("Banner/Tip/Trail");
        stage.transform.FindChild("CableEnd").position = new Vector3(5, 2, 0);
        LineHandler handler = stage.GetComponentInChildren<LineHandler>();
        Engine.Frame();
        // After one frame the trail is unparented from the banner tip. It moves for a while (more
        // than 10 positions in 60 frames), then stays put (one position over the next 30).
        Assert.Null(trail.parent);
        Assert.True(Over(60, () => trail.position).Count > 10);
        Assert.Single(Over(30, () => trail.position));
        // The cable's line runs from the origin to where CableEnd was moved.
        Assert.Equal(new[] { Vector3.zero, new Vector3(5, 2, 0) }, At<LineRenderer>(stage, "Cable").positions);
        // A destroyed Unity object compares equal to null through Unity's == overload while the C#
        // reference stays set, so Assert.Null would not see it.
        Assert.True(handler == null);
    }

    [Fact]
    public void FighterWeaponsOnHotspotsAndNoneFromTheBundle()
    {
        GameObject fighter = View("Fighters/Fighter");
        Weapons weapons = fighter.GetComponent<Weapons>();
        // The right hotspot is found from the left one: up twice to Body, then down into
        // RightHand.
        Transform left = fighter.transform.FindChild("Body/LeftHand/LeftWeaponHotspot"), right = left.parent.parent.FindChild("RightHand/RightWeaponHotspot");
        weapons.SetWeaponStyle("STYLE_2");
        // STYLE_2 puts a baton on each hand.
        weapons.EquipWeapon(Weapons.WeaponsAssignments.BOTH);
        Assert.Equal("Baton(Clone)", left.GetChild(0).name);
        Assert.Equal("Baton(Clone)", right.GetChild(0).name);
        // Equipping LEFT under STYLE_3 clears both hotspots, including the right hand that BOTH
        // filled before.
        weapons.SetWeaponStyle("STYLE_3");
        weapons.EquipWeapon(Weapons.WeaponsAssignments.LEFT);
        Assert.Equal(0, left.children.Count + right.children.Count);

        // Without a network the bundle load fails: nothing is attached and the error names the
        // bundle path.
        weapons.StartCoroutine(weapons.LoadAssetBundleWeapon());
        Engine.Step(0.2f);
        Assert.Empty(right.children);
        Assert.Contains("weapons/baton_weapon.unity3d: no network", Engine.Screen());
    }

    [Fact]
    public void LightMapOnlyWhereTheLevelHasOne()
    {
        View("Fighters/Fighter");
        // Lightmaps are emptied first so that only what the manager adds is seen. LevelPrefabName
        // is static and takes effect as soon as the component is added, because each assert
        // follows AddComponent with no frame in between.
        LightmapSettings.lightmaps = new LightmapData[0];
        ScenesLightMapManager.LevelPrefabName = "Stages/Stage02";
        new GameObject("LightMap").AddComponent<ScenesLightMapManager>();
        // Stage02 has no lightmap, so the list stays empty. Stage01 gets exactly one entry with
        // its far map.
        Assert.Empty(LightmapSettings.lightmaps);
        ScenesLightMapManager.LevelPrefabName = "Stages/Stage01";
        ScenesLightMapManager manager = new GameObject("LightMap").AddComponent<ScenesLightMapManager>();
        Assert.Equal("Stage01_LightMap_Far", LightmapSettings.lightmaps.Single().lightmapFar.name);

        // The bundle URL is built from the stage name and index 0. With no network the error is
        // logged after it.
        manager.StartCoroutine(manager.LightMapBundle("Stage01", 0));
        Engine.Step(0.2f);
        Assert.Matches("Url: http://assets.example/AssetBundles/android/lightmaps/Stage01-lightmap-0.unity3d\n.*\n\\[error\\] LightMap Bundle Errorno network", Engine.Screen());
    }

    [Fact]
    public void LoadingScreenAnimatesFitsAndCutsBars()
    {
        GameObject loading = View("Scenes/Loading");
        ((RectTransform)loading.transform).sizeDelta = new Vector2(1600, 900);
        RectTransform background = (RectTransform)loading.transform.FindChild("Background");
        background.sizeDelta = new Vector2(1280, 720);
        UiSpriteAnim anim = At<UiSpriteAnim>(loading, "Animation");
        Engine.Frame();
        Assert.Equal(new Vector2(1600, 900), background.sizeDelta);
        // Over drops repeats, so these are frame indices in order, not timings. The first
        // animation wraps from 2 back to 0, while Art/Loading2 runs 0→3 and back down.
        Assert.Equal(new[] { 0, 1, 2, 0, 1 }, Over(18, () => Frame(anim)).Take(5));
        anim = new GameObject("Anim2").AddComponent<UiSpriteAnim>();
        anim.folderName = "Art/Loading2";
        Assert.Equal(new[] { 0, 1, 2, 3, 2, 1, 0, 1 }, Over(30, () => Frame(anim)).Take(8));

        TempTextureProgress life = At<TempTextureProgress>(loading, "LifeBar");
        // A progress of 0.37 gives a 23-pixel-wide sprite.
        life.progress = 0.37f;
        Engine.Frame();
        Assert.Equal(23f, life.lifeProgress.sprite.rect.width);
        Sprite bar = life.lifeProgress.sprite;
        // At zero progress the previous sprite is destroyed (seen only through Unity's == null)
        // and replaced by a 1-pixel-wide one.
        life.progress = 0f;
        Engine.Frame();
        Assert.True(bar == null);
        Assert.Equal(1f, life.lifeProgress.sprite.rect.width);

        SpriteCutter cutter = At<SpriteCutter>(loading, "MaskProgress/ProgressBar");
        // A quarter width gives a 16-pixel strip at x 48, ending at x 64. At zero width the
        // sprite's texture is 1 pixel wide.
        cutter.ResizeWidth(0.25f);
        Assert.Equal(new Rect(48, 0, 16, 64), cutter.Img.sprite.rect);
        cutter.ResizeWidth(0f);
        Assert.Equal(1, cutter.Img.sprite.texture.width);
    }

    [Fact]
    public void ReleaseFixResetsTheButtonOncePointerIsOutside()
    {
        // The fighter view only serves as a host object, renamed MainMenuCanvas and given a
        // Canvas, RectTransform and Animator.
        GameObject canvas = View("Fighters/Fighter");
        canvas.name = "MainMenuCanvas";
        ReleaseButtonFix fix = canvas.AddComponent<ReleaseButtonFix>();
        fix.MainMenuCanvas = canvas.AddComponent<Canvas>();
        fix.buttonRect = canvas.AddComponent<RectTransform>();
        fix.buttonRect.sizeDelta = new Vector2(200, 100);
        Animator animator = canvas.AddComponent<Animator>();
        Engine.Frame();
        // While the 200×100 rect stays where it was, 0.3 s pass with no animator calls. Once the
        // rect moves to (500, 300), the next 0.2 s bring a Normal trigger followed by a Normal
        // play.
        fix.OnReleaseButton();
        Engine.Step(0.3f);
        Assert.Empty(animator.calls);
        fix.buttonRect.position = new Vector3(500, 300, 0);
        Engine.Step(0.2f);
        Assert.Equal(new[] { "trigger Normal", "play Normal" }, animator.calls);
    }

    [Fact]
    public void PopUpsOneQuestionAtATimeNewestClosedFirst()
    {
        View("Fighters/Fighter");
        // ActivePopUp is static and may hold pop-ups from earlier views, so it is cleared first.
        PopUpCaller.ActivePopUp.Clear();
        var calls = new List<string>();
        // The second question has null callbacks, so the No then Yes clicks record only the first
        // question's callbacks, in click order. The first question's title is still on screen
        // afterwards.
        PopUpCaller.ShowQuestionPopUp("Buy?", "Yes", "No", () => calls.Add("yes"), () => calls.Add("no"));
        PopUpCaller.ShowQuestionPopUp("Other?", "Ok", "Cancel", null, null);
        Engine.Click("NoButton");
        Engine.Click("YesButton");
        Assert.Equal(new[] { "no", "yes" }, calls);
        Assert.Contains("QuestionTitleText: Buy?\n", Engine.Screen());

        // The quit pop-up's close action is ClosePopUp. Closing it removes only that pop-up and
        // leaves the earlier question showing. The last ClosePopUp removes the question too.
        PopUpCaller.ShowApplicationQuit("Quit", "Leave?", "Ok", null, PopUpCaller.ClosePopUp);
        Engine.Click("CloseButton");
        string screen = Engine.Screen();
        Assert.DoesNotContain("Leave?", screen);
        Assert.Contains("Buy?", screen);
        PopUpCaller.ClosePopUp();
    }

    [Fact]
    public void UtilitiesFormatTimesAndShiftTheClock()
    {
        // 3725 s is 1 h 2 min 5 s, so "1:02:05". With the fifth flag false, 7 s prints as "0:07".
        // 90000 s is 25 h, and 90000 − 86400 = 3600 prints as "1:00:00", so hours wrap at 24.
        Assert.Equal("1:02:05", Utilities.GetHoursMinutesSecondsInStr(3725, ":", false, true));
        Assert.Equal("0:07", Utilities.GetHoursMinutesSecondsInStr(7, ":", false, true, false));
        Assert.Equal("1:00:00", Utilities.GetHoursMinutesSecondsInStr(90000, ":", false, true));
        // The shift is the current time in whole seconds plus 60. The range 59–61 allows for a
        // second boundary between the two clock reads.
        Assert.InRange(Utilities.GetTimeShiftInSeconds(60) - System.DateTime.Now.Ticks / System.TimeSpan.TicksPerSecond, 59, 61);
    }

    [Fact]
    public void NaturalSortNumbersAndDescending()
    {
        string[] keys = { "LEVEL_10", "LEVEL_9", "LEVEL_ 1", "STAR_2", "LEVEL_" };
        var ascending = new NaturalSortComparer<string>();
        // Digit runs compare as numbers, so 9 comes before 10. "LEVEL_ 1" sorts first, "LEVEL_"
        // with no number follows the numbered keys, and "STAR_2" comes last. Passing false
        // reverses that order exactly.
        Assert.Equal(new[] { "LEVEL_ 1", "LEVEL_9", "LEVEL_10", "LEVEL_", "STAR_2" }, keys.OrderBy(k => k, ascending));
        Assert.Equal(new[] { "STAR_2", "LEVEL_", "LEVEL_10", "LEVEL_9", "LEVEL_ 1" }, keys.OrderBy(k => k, new NaturalSortComparer<string>(false)));
        IComparer<string> compare = ascending;
        // "LEVEL_1" and "LEVEL_ 1" compare equal through the IComparer interface.
        Assert.Equal(0, compare.Compare("LEVEL_1", "LEVEL_ 1"));
        Assert.True(compare.Compare("a99999999999", "a100000000000") > 0);
    }
}
