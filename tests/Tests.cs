/*
 * xUnit tests drive the example through command strings passed to Example.Run. They check the
 * scene, UI panels, prefs, physics bodies and player state through GameObject lookups and static
 * instances. The constructor points PLAYERPREFS at a new temp file before calling Example.Start.
 * The assembly attribute turns off parallel runs because every test reads and writes the same
 * static state, such as Host.objects, Time.timeScale, Screen and Console.Out. The helper
 * properties are expression-bodied, so they look objects up again on every read and see whatever
 * the latest scene holds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example afresh, with prefs of its own, and plays it by its commands.
public class Tests
{
    public Tests()
    {
        // The GUID gives each test a path that differs from every other test's, and it is set
        // before Example.Start is called.
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs"));
        Example.Start();
    }

    /// <summary>
    /// Passes the lines to Example.Run one by one in the given order; with no lines it does
    /// nothing.
    /// </summary>
    private static void Run(params string[] _lines) => Array.ForEach(_lines, Example.Run);
    private static MainUI Menu => GameObject.Find("Canvas").GetComponent<MainUI>();
    /// <summary>
    /// Slots are counted from 1 in the order their clones sit in Host.objects, and ElementAt throws
    /// when fewer than _id panels exist.
    /// </summary>
    private static SaveUI Slot(int _id) => Host.objects.Where(g => g.name == "SavePanel(Clone)").ElementAt(_id - 1).GetComponent<SaveUI>();
    private static GameObject Player => GameObject.Find("Player");
    private static Rigidbody2D Body => Player.GetComponent<Rigidbody2D>();
    private static GameManager Manager => GameManager.instance;
    private static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// The order is menu, play, settings, credits, and every assert on Panels compares a four-flag
    /// array in that order.
    /// </summary>
    private static bool[] Panels => new[] { Menu.Menu, Menu.Play, Menu.Settings, Menu.Credits }.Select(p => p.activeSelf).ToArray();

    /// <summary>
    /// Uses the steps that DevMenuChangesLevelAndKeepsAPosition checks: create save 1, open the dev
    /// menu, type the level name, press Change Level, then wait 10.
    /// </summary>
    private static void Level(string _name) => Run("click Play", "click Create 1", "key LeftShift F7", "type " + _name, "gui Change Level", "wait 10");

    [Fact]
    public void MainMenuOpensWithDefaultsSlotsAndSettings()
    {
        Assert.Equal(new[] { true, false, false, false }, Panels);
        Assert.Equal((0.5f, 1, 1), (PlayerPrefs.GetFloat("volume"), PlayerPrefs.GetInt("bossHealthBar"), PlayerPrefs.GetInt("music")));
        // Each slot is summed up as its left offset plus its label, so a wrong order or spacing
        // fails here; the slots sit 335 apart around 0.
        Assert.Equal(new[] { "-335 Save 1", "0 Save 2", "335 Save 3" }, new[] { 1, 2, 3 }.Select(i => Slot(i).GetComponent<RectTransform>().offsetMin.x + " " + Slot(i).SaveID.text));
        Assert.Equal(new[] { "1280 X 720", "1920 X 1080", "2560 X 1440" }, Menu.resolutionsUI.options.Select(o => o.text));
        // Index 1 is 1920 X 1080 in the list checked above.
        Assert.Equal((1, 0.5f), (Menu.resolutionsUI.value, Menu.volumeUI.value));
        Assert.True(Menu.fullscreenUI.isOn && Menu.bossHealthBarUI.isOn && Menu.musicUI.isOn);
    }

    [Fact]
    public void MenuButtonsShowTheirPanelAlone()
    {
        Run("click Settings");
        Assert.Equal(new[] { false, false, true, false }, Panels);
        Run("click Back", "click Credits");
        Assert.Equal(new[] { false, false, false, true }, Panels);
        Run("click Back");
        Assert.Equal(new[] { true, false, false, false }, Panels);
    }

    [Fact]
    public void SettingsChangeTheScreenMusicAndPreferences()
    {
        // Fullscreen and both toggles start on, so one click each turns them off; resolution index
        // 0 is 1280 X 720.
        Run("click Settings", "click Fullscreen", "set Resolution 0", "set Volume 0.8", "click BossHealthBar", "click Music");
        Assert.Equal((false, 1280, 720), (Screen.fullScreen, Screen.width, Screen.height));
        Assert.Equal((0.8f, 0.8f), (SoundPlayer.instance.audioSource.volume, PlayerPrefs.GetFloat("volume")));
        Assert.Equal((0, 0, false), (PlayerPrefs.GetInt("bossHealthBar"), PlayerPrefs.GetInt("music"), SoundPlayer.instance.audioSource.isPlaying));
        // A second click turns music on again, and the source must be playing once more.
        Run("click Music");
        Assert.True(SoundPlayer.instance.audioSource.isPlaying);
    }

    [Fact]
    public void SaveSlotsCreateLoadAndDelete()
    {
        Run("click Play", "click Create 2");
        Assert.Equal(("Level1", 2, 0), (Scene, Manager.saveID, Manager.numberOfDeaths));
        // R counts as a death, so slot 2 shows 1 once the menu is back.
        Run("key R", "key Escape", "click BackToMenu", "click Play");
        Assert.Equal("1", Slot(2).Deaths.text);
        Assert.True(Slot(2).LastSave.text != "" && Slot(2).Load.activeSelf && Slot(2).Delete.activeSelf && !Slot(2).Create.activeSelf);

        // A new save starts from no deaths after another slot was played.
        Run("click Create 1");
        Assert.Equal((1, 0), (Manager.saveID, Manager.numberOfDeaths));
        Run("key Escape", "click BackToMenu", "click Play", "click Load 2");
        // Loading slot 2 brings back its one death, which was kept apart from slot 1's zero.
        Assert.Equal(("Level1", 2, 1), (Scene, Manager.saveID, Manager.numberOfDeaths));
        Run("key Escape", "click BackToMenu", "click Play", "click Delete 2");
        Assert.True(Slot(2).Create.activeSelf && !Slot(2).Load.activeSelf);
        // After deleting, slot 2's CurrentLevel_2 pref reads as an empty string.
        Assert.Equal("", PlayerPrefs.GetString("CurrentLevel_2"));
    }

    [Fact]
    public void PlayerWalksFacesItsWayAndJumpsTwice()
    {
        Run("click Play", "click Create 1", "key A 10");
        // After key A 10 the player sits at x -1.2, rounded to two places, and scale x -1 mirrors
        // it to face left.
        Assert.Equal((-1.2f, -1f), (MathF.Round(Player.transform.position.x, 2), Player.transform.localScale.x));
        // A is held through a single Host.Frame so that the walking flag is read while the key is
        // still down.
        Host.held.Add(KeyCode.A);
        Host.Frame();
        Assert.True(Player.transform.Find("Body").GetComponent<Animator>().GetBool("isWalking"));

        Run("key Space", "key Space");
        // After the second press the rise is 4.8 to two places; a third press must fall short of
        // 4.5, so only two jumps count.
        Assert.Equal(4.8f, Body.velocity.y, 2);
        Run("key Space");
        Assert.True(Body.velocity.y < 4.5f);
        // Off a ledge, one jump is left.
        Run("wait 50", "key D 65", "key Space");
        Assert.Equal(4.8f, Body.velocity.y, 2);
        Run("key Space");
        Assert.True(Body.velocity.y < 4.5f);
    }

    [Fact]
    public void SpaceOnARotatorTurnsGravityAndThePlayer()
    {
        Run("click Play", "click Create 1", "key A 50", "key Space", "wait 100");
        // 19.62 is twice the 9.81 of Physics.gravity, so with gravity scale 1 the body nets 9.81
        // upward, and z 180 shows the player upside down.
        Assert.Equal(new Vector2(0f, 19.62f), Player.GetComponent<ConstantForce2D>().force);
        Assert.Equal((180f, 7.5f), (MathF.Round(Player.transform.rotation.eulerAngles.z), Player.transform.position.y));
    }

    [Fact]
    public void JumperWalksChargesJumpsLandsAndShoots()
    {
        Level("Level2");
        Run("key D 10");
        Assert.Equal(0.9f, Player.transform.position.x, 2);
        Run("key Space D 10");
        // With Space held, the body carries the Jumper material and moves 4.5 sideways while
        // rising at 4.
        Assert.Equal((4.5f, "Jumper"), (Body.velocity.x, Body.sharedMaterial.name));
        Assert.Equal(4f, Body.velocity.y, 2);
        Run("wait 60");
        // Once landed, the body is at rest and back on the Normal material.
        Assert.Equal((Vector2.zero, "Normal"), (Body.velocity, Body.sharedMaterial.name));
        // Held past full charge, the jump goes at 9.
        Run("key W 24");
        Assert.InRange(Body.velocity.y, 8f, 9f);
        // The fall at 40 is set by hand; one frame must bring the downward speed under 22.
        Body.velocity = new Vector2(0f, -40f);
        Host.Frame();
        Assert.True(Body.velocity.y > -22f);

        Run("wait 150", "key A", "key F", "key F");
        // A was pressed last, so the bullet flies left at -15, and two F presses leave exactly one
        // bullet.
        Assert.Equal(-15f, Assert.Single(Object.FindObjectsOfType<Bullet>()).GetComponent<Rigidbody2D>().velocity.x);
        Run("wait 100");
        Assert.Empty(Object.FindObjectsOfType<Bullet>());
    }

    [Fact]
    public void RollerRollsCappedAndJumpsFromTheGround()
    {
        Level("Level3");
        Run("key Space");
        float jump = Body.velocity.y;
        Run("key Space");
        // The second Space comes in the air, so the rise must be lower than the first jump's.
        Assert.True(jump > 5f && Body.velocity.y < jump);
        Run("wait 60", "key D 50");
        Assert.Equal(11.5f, Body.velocity.x, 2);
        Body.velocity = new Vector2(30f, 0f);
        Host.Frame();
        // A speed of 30 set by hand must drop to exactly 20.25 after one frame.
        Assert.Equal(20.25f, Body.velocity.x);
    }

    [Theory]
    [InlineData("Level1")]
    [InlineData("Level2")]
    [InlineData("Level3")]
    public void SpikesKillThePlayerAndRRestarts(string _level)
    {
        Level(_level);
        // The bullet is made by hand with no gravity, so it stays in flight until something
        // removes it.
        var bullet = new GameObject("Bullet");
        bullet.AddComponent<Rigidbody2D>().gravityScale = 0f;
        bullet.AddComponent<Bullet>();
        // The test expects (15, -2) to kill the player in all three levels.
        Player.transform.position = new Vector3(15f, -2f);
        Run("wait 50");
        Assert.True(LevelUI.instance.deathScreen.activeSelf && GameObject.Find("BloodSpawner(Clone)"));
        Assert.Equal(RigidbodyConstraints2D.FreezeAll, Body.constraints);
        // The clip name is the substring sought inside "12345", so a name made of a run of those
        // digits, such as "3", passes.
        Assert.Contains(Player.GetComponent<AudioSource>().clip.name, "12345");
        // Only Player clears the bullets in flight.
        Assert.Equal(_level != "Level1", (bool)bullet);
        Run("key Escape", "key R");
        Assert.False(LevelUI.instance.deathScreen.activeSelf);
        // The one death is counted in the manager and in slot 1's prefs, and time runs again after
        // R.
        Assert.Equal((1, 1, 1f), (Manager.numberOfDeaths, PlayerPrefs.GetInt("NumberOfDeaths_1"), Time.timeScale));
    }

    [Fact]
    public void PauseMenuStopsTimeResumesAndGoesBack()
    {
        Run("click Play", "click Create 1", "key Escape", "key D 10");
        // Pausing stops time and frees the cursor, so D for 10 frames leaves x at 0.
        Assert.Equal((0f, true, CursorLockMode.None), (Time.timeScale, Cursor.visible, Cursor.lockState));
        Assert.Equal(0f, Player.transform.position.x);
        Run("key Escape");
        Assert.Equal((1f, false, CursorLockMode.Locked), (Time.timeScale, Cursor.visible, Cursor.lockState));
        Run("key Escape", "click Resume");
        // The pause menu field is named puaseMenu as written.
        Assert.False(LevelUI.instance.puaseMenu.activeSelf || Time.timeScale == 0f);
        Run("key Escape", "click BackToMenu");
        Assert.Equal(("MainMenu", 1f), (Scene, Time.timeScale));
    }

    [Fact]
    public void BossHealthBarShowsAndScalesUnlessOff()
    {
        Run("click Play", "click Create 1");
        // 120 is the full health, so the bar starts at scale 1, and 30 left gives 30 / 120 = 0.25.
        LevelUI.instance.InitHealth(120f);
        Assert.Equal((true, 1f), (LevelUI.instance.bossHealth.activeSelf, LevelUI.instance.bossHealthRect.localScale.x));
        LevelUI.instance.UpdateHealth(30f);
        Assert.Equal(0.25f, LevelUI.instance.bossHealthRect.localScale.x);
        PlayerPrefs.SetInt("bossHealthBar", 0);
        Run("key R");
        LevelUI.instance.InitHealth(120f);
        // With the pref at 0 and the level restarted by R, InitHealth must leave the bar hidden.
        Assert.False(LevelUI.instance.bossHealth.activeSelf);
    }

    [Fact]
    public void CameraFollowsThePlayerWithinWidenedBounds()
    {
        // 1200 by 800 gives the aspect 1.5 used in the expected camera x.
        Screen.SetResolution(1200, 800, true);
        Run("click Play", "click Create 1");
        Player.transform.position = new Vector3(19f, 0.5f);
        Run("wait 60");
        // Aspect 1.5 widens the bounds by (1.778612 - 1.5) * 5.
        Assert.Equal(15.39f, GameObject.Find("Main Camera").transform.position.x, 2);
        // The camera stays at y 0 even though the player is at 0.5.
        Assert.Equal(0f, GameObject.Find("Main Camera").transform.position.y);
    }

    [Fact]
    public void DevMenuChangesLevelAndKeepsAPosition()
    {
        Run("click Play", "click Create 1", "key LeftShift F7");
        // Host.gui holds the drawn GUI text, in which the button shows as <Change Level>.
        Assert.True(Cursor.visible && Host.gui.Contains("<Change Level>"));
        Run("gui Save", "key D 10", "gui Load");
        // Save, then walking, then Load puts the player back at x 0.
        Assert.Equal(0f, Player.transform.position.x);
        Run("type Nowhere", "gui Change Level");
        // An unknown level name keeps the scene at Level1 yet is still stored as slot 1's current
        // level.
        Assert.Equal(("Level1", "Nowhere"), (Scene, PlayerPrefs.GetString("CurrentLevel_1")));
        Run("type Level3", "gui Change Level");
        Assert.Equal(("Level3", "Level3"), (Scene, Manager.currentLevel));
    }

    [Fact]
    public void ExitQuitsFromTheMenuAndThePauseMenu()
    {
        Run("click Exit");
        Assert.True(Host.quit);
        // The example is started again, so the pause-menu Exit is checked on its own run, apart
        // from the menu Exit.
        Example.Start();
        Run("click Play", "click Create 1", "key Escape", "click Exit");
        Assert.True(Host.quit);
    }

    [Theory]
    [InlineData("Level1", "(0.00, 0.00, 0.00) size (0.35, 0.03, 0.00)")]
    [InlineData("Level2", "(0.00, -0.05, 0.00) size (0.70, 0.20, 1.00)")]
    [InlineData("Level3", "(0.00, -0.03, 0.00) size (0.65, 0.08, 0.00)")]
    public void GizmosDrawTheGroundChecks(string _level, string _cube)
    {
        Level(_level);
        // Console output is caught in a StringWriter only around show, and then the old writer is
        // put back for later tests.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        Run("show");
        Console.SetOut(console);
        // Each level's ground check must appear as a wire cube with its own centre and size;
        // Level2's is the one with z size 1.
        Assert.Contains("wire cube at " + _cube, output.ToString());
    }
}
