/*
 * Plays the game without a screen. Each test resets the static state that scenes share, loads a
 * scene by index through Engine, and feeds typed command lines through Program.Do while frames
 * step; it then asserts on objects looked up by name. Game pins the ground spawner to level
 * platforms with one fixed gap before the first frame, so that runs repeat. PickUp reseeds Random
 * on each frame until the door panel appears, so the seed fixes which power comes. Parallel runs
 * are turned off because the engine, time scale, gravity, prefs and the audio start log are static
 * and would clash between tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test opens a scene that example/ builds and plays it with the lines a person types.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this puts back the statics that tests change.
    /// It sets a fresh prefs file, normal time, and downward gravity, which a Reverse Gravity test
    /// flips. It also sets the screen and quality that the menu tests read back, clears the quit
    /// and pause flags, and seeds Random with 5 so that spawns repeat. Scenes.Register comes after
    /// these are set.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.path = Path.GetTempFileName();
        Time.timeScale = 1;
        Physics2D.gravity = new Vector2(0, -9.81f);
        Screen.SetResolution(1920, 1080, true);
        QualitySettings.SetQualityLevel(2);
        Application.quitRequested = false;
        PauseMenu.isPaused = false;
        Random.InitState(5);
        Scenes.Register();
    }

    static void Open(int scene)
    {
        // One frame is run after loading, so the scene has started before a test looks at its
        // objects.
        Engine.Load(scene);
        Engine.Step(Program.Frame);
    }

    /// <summary>The game scene with level ground and every gap the given width.</summary>
    static GroundSpawer Game(int gap)
    {
        Engine.Load(1);
        GroundSpawer spawner = Get<GroundSpawer>("GroundSpawner");
        // The limits are set after Load but before the first Step, so the first platforms already
        // use them. A gap of 0 gives one unbroken floor. A gap of 6 lets the player fall, as the
        // kill zone test relies on.
        spawner.minGap = spawner.maxGap = gap;
        spawner.minY = spawner.maxY = 0;
        Engine.Step(Program.Frame);
        return spawner;
    }

    static void Do(params string[] lines)
    {
        // Each command must reply with the empty string, and any error text fails the test and
        // shows that text. Tests that expect an error call Program.Do directly.
        foreach (string line in lines)
            Assert.Equal("", Program.Do(line));
    }

    /// <summary>
    /// Takes the first object with that name among all engine objects, active or not. First throws
    /// when there is none, while GameObject.Find gives null in the door tests.
    /// </summary>
    static GameObject Find(string name) => Engine.objects.First(o => o.name == name);
    static T Get<T>(string name) => Find(name).GetComponent<T>();
    static Transform Player => Find("Player").transform;
    static Rigidbody2D Body => Get<Rigidbody2D>("Player");
    /// <summary>
    /// Names of sources started since the log was last cleared. Tests clear AudioSource.started
    /// before a step that must play nothing.
    /// </summary>
    static List<string> Sounds => AudioSource.started.Select(s => s.name).ToList();

    [Fact]
    public void MainMenuOpensWithSavedSettingsSwitchesPanelsAndQuits()
    {
        PlayerPrefs.SetFloat("Volume", -12);
        Open(0);
        Assert.True(Find("MainPanel").activeSelf);
        Assert.False(Find("OptionsPanel").activeSelf);
        // The -12 saved before Open reaches the mixer, so the menu reads prefs while it loads.
        Assert.Equal(-12, Scenes.mixer.values["Volume"]);
        Assert.Equal(new[] { "1280 x 720", "1920 x 1080", "1920 x 1080" }, Get<TMP_Dropdown>("ResolutionDropdown").options);
        // Index 2 is the last entry and the second 1920 x 1080. It is expected as current after
        // the constructor set that resolution.
        Assert.Equal(2, Get<TMP_Dropdown>("ResolutionDropdown").value);
        Assert.Equal("High", Get<TMP_Dropdown>("GraphicsDropdown").caption);
        Do("options");
        Assert.True(Find("OptionsPanel").activeSelf);
        Assert.False(Find("MainPanel").activeSelf || Find("BindPanel").activeSelf);
        Do("close");
        // Closing options brings back BindPanel as well as MainPanel, though opening options hid
        // both.
        Assert.True(Find("MainPanel").activeSelf && Find("BindPanel").activeSelf);
        Assert.False(Find("OptionsPanel").activeSelf);
        Do("quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void MenuSettingsApplyAndPlayLoadsTheGameWithTheVolume()
    {
        Open(0);
        Do("options", "volume -20", "graphics 0", "fullscreen off", "resolution 0");
        Assert.Equal("resolution takes 0 to 2", Program.Do("resolution 3"));
        Assert.Equal(-20, PlayerPrefs.GetFloat("Volume"));
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.False(Screen.fullScreen);
        Assert.Equal(1280, Screen.currentResolution.width);
        // At 0.9 s after play, the menu animator runs and the scene is still 0; by 1.1 s scene 1
        // is loaded. The mixer is set to 0 in between, so -20 afterwards shows that the game scene
        // took the volume from prefs.
        Do("close", "play", "wait 0.9");
        Assert.True(Get<Animator>("Menu").enabled);
        Assert.Equal(0, Engine.scene);
        Scenes.mixer.SetFloat("Volume", 0);
        Do("wait 0.2");
        Assert.Equal(1, Engine.scene);
        Assert.Equal(-20, CameraMovement._PlayerVolume);
        Assert.Equal(-20, Scenes.mixer.values["Volume"]);
    }

    [Fact]
    public void PauseMenuStopsTimeAndEscapeResumesExceptFromSettings()
    {
        Open(1);
        Do("press escape", "wait 0.1");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Find("PausePanel").activeSelf);
        Assert.False(Get<Button>("PauseButton").interactable);
        Assert.True(Get<AudioSource>("Main Camera").paused);
        // Escape with the settings panel open leaves time stopped. The volume and resolution set
        // there reach CameraMovement, prefs and the screen.
        Do("settings", "press escape", "volume -8", "resolution 0");
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(-8, CameraMovement._PlayerVolume);
        Assert.Equal(-8, PlayerPrefs.GetFloat("Volume"));
        Assert.Equal(720, Screen.currentResolution.height);
        Do("close");
        Assert.True(Find("PausePanel").activeSelf);
        Assert.False(Find("SettingsPanel").activeSelf);
        // Escape from the pause panel restarts time and music. The pause and resume commands do
        // the same.
        Do("press escape", "wait 0.1");
        Assert.Equal(1, Time.timeScale);
        Assert.True(Get<AudioSource>("Main Camera").isPlaying);
        Do("pause");
        Assert.Equal(0, Time.timeScale);
        Do("resume");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void EscapeTogglesTheGameStateWithOneEventPerChange()
    {
        Open(1);
        // The state is made Running before the handler is added, so the first escape is a real
        // change and only changes after this point are logged.
        GameStateManager.Instance.SetState(GameState.Running);
        var changes = new List<GameState>();
        GameStateManager.GameStateChangeHandler log = changes.Add;
        GameStateManager.Instance.OnGameStateChanged += log;
        Do("press escape");
        Assert.Equal(GameState.Paused, GameStateManager.Instance.CurrentGameState);
        Do("press escape");
        // The second escape has already toggled back to Running, so this sets the current state
        // again. The log must then hold just Paused and Running, with no event for the repeat.
        GameStateManager.Instance.SetState(GameState.Running);
        GameStateManager.Instance.OnGameStateChanged -= log;
        Assert.Equal(new[] { GameState.Paused, GameState.Running }, changes);
    }

    [Fact]
    public void PoolerHandsOutTheSameFreeCopyUntilItIsActivated()
    {
        // Scene -1 is loaded with a prefab made in code. Pool size 1 and one frame let the pool
        // build its copy before it is asked.
        Open(-1);
        var prefab = new GameObject("Piece", true);
        ObjectPooler pool = new GameObject("Pool").AddComponent<ObjectPooler>();
        pool.pooledObject = prefab;
        pool.numberOfObject = 1;
        Engine.Step(Program.Frame);
        GameObject first = pool.GetPooledGameobject();
        Assert.False(first.activeSelf);
        // The same inactive copy comes back until the caller activates it. After that a new
        // inactive copy is made, not the prefab itself, even though the pool was sized 1.
        Assert.Same(first, pool.GetPooledGameobject());
        first.SetActive(true);
        GameObject second = pool.GetPooledGameobject();
        Assert.NotSame(first, second);
        Assert.NotSame(prefab, second);
        Assert.False(second.activeSelf);
    }

    [Fact]
    public void StartingHoldsThePlayerFor1Point2Seconds()
    {
        Open(1);
        // At 1.15 s movement is still off and x is 0. By 1.25 s the player has moved, so the hold
        // ends between the two.
        Do("wait 1.15");
        Assert.False(Get<PlayerMovment>("Player").enabled);
        Assert.Equal(0, Player.position.x);
        Do("wait 0.1");
        Assert.True(Player.position.x > 0);
    }

    [Fact]
    public void PlayerRunsAndScoresWhileTheCameraFollowsWithMusic()
    {
        Game(0);
        Do("wait 2");
        Transform camera = Find("Main Camera").transform;
        // The offset taken at 2 s must still hold at 3 s: the camera keeps a fixed x distance
        // behind the player, and its y stays 1.
        Vector3 offset = camera.position - Player.position;
        Do("wait 1");
        Assert.Equal(10, Body.velocity.x, 3);
        // The score shows the whole part of x. For example, x 30.7 shows "30".
        Assert.Equal(((int)Player.position.x).ToString(), Get<TextMeshProUGUI>("Score").text);
        Assert.Equal(Color.cyan, Get<TextMeshProUGUI>("Score").color);
        Assert.Equal(offset.x, camera.position.x - Player.position.x, 3);
        Assert.Equal(1, camera.position.y);
        Assert.True(Get<AudioSource>("Main Camera").isPlaying);
        // From 499.5, 0.2 s at speed 10 passes x 500. Speed must then be above 10, so the player
        // speeds up once past that mark.
        Player.position = new Vector3(499.5f, Player.position.y);
        Do("wait 0.2");
        Assert.True(Body.velocity.x > 10.01f);
    }

    [Fact]
    public void JumpWorksOnlyOnTheGround()
    {
        Game(0);
        Do("wait 1.5");
        Assert.True(Get<Button>("JumpButton").interactable);
        Do("press space");
        // A jump sets y speed to 8 at once. After 0.2 s in the air the button is off, neither the
        // key nor a click plays a sound, and the jump command replies with an error.
        Assert.Equal(8, Body.velocity.y);
        Assert.Contains("JumpSound", Sounds);
        Do("wait 0.2");
        Assert.False(Get<Button>("JumpButton").interactable);
        AudioSource.started.Clear();
        Do("press space", "click");
        Assert.Empty(Sounds);
        Assert.Equal("JumpButton is not interactable", Program.Do("jump"));
        // About 2 s later the player is on the ground again, and a click or the jump command each
        // give y speed above 7.
        Do("wait 2", "click");
        Assert.True(Body.velocity.y > 7);
        Do("wait 2", "jump");
        Assert.True(Body.velocity.y > 7);
    }

    [Fact]
    public void DashIsALevelBurstWithACooldown()
    {
        Game(0);
        Do("wait 1.5");
        float start = Player.position.x;
        Do("press e", "wait 0.4");
        // A dash fixes velocity at (24, 0). Over 0.4 s that is 24 × 0.4 = 9.6 units, above the 9
        // asserted.
        Assert.Equal(24, Body.velocity.x);
        Assert.Equal(0, Body.velocity.y);
        Assert.True(Player.position.x - start > 9);
        Assert.True(Get<TrailRenderer>("Player").emitting);
        Assert.Contains("DashSound", Sounds);
        // By 0.6 s the dash is over: the trail is off, speed is back to 10, and the button is off.
        // Pressing e does nothing until, 1 s later, the dash command works again.
        Do("wait 0.2");
        Assert.False(Get<TrailRenderer>("Player").emitting);
        Assert.Equal(10, Body.velocity.x);
        Assert.False(Get<Button>("DashButton").interactable);
        AudioSource.started.Clear();
        Do("press e");
        Assert.Empty(Sounds);
        Do("wait 1", "dash");
        Assert.True(Get<TrailRenderer>("Player").emitting);
    }

    [Fact]
    public void HoldingTheRightButtonFallsFast()
    {
        Open(1);
        // Holding the right button sets gravityScale to 5, and release sets 1 again.
        Do("wait 1.5", "hold", "wait 0.2");
        Assert.Equal(5, Body.gravityScale);
        Do("release");
        Assert.Equal(1, Body.gravityScale);
    }

    [Fact]
    public void PlatformsHaveRandomGapsAndHeightsAndAreReused()
    {
        Open(1);
        GroundSpawer spawner = Get<GroundSpawer>("GroundSpawner");
        Do("wait 4");
        List<Transform> laid = Engine.objects.Where(o => o.activeSelf && o.GetComponent<GroundDestroyer>() != null).Select(o => o.transform).OrderBy(t => t.position.x).ToList();
        Assert.True(laid.Count > 3);
        Assert.True(laid.Select(t => t.position.y).Distinct().Count() > 1);
        for (int i = 1; i < laid.Count; i++)
        {
            // The gap is centre distance minus both half widths. For example, centres 0 and 13
            // with widths 10 give 13 - 5 - 5 = 3, which must lie within minGap to maxGap.
            float gap = laid[i].position.x - laid[i].GetComponent<BoxCollider2D>().size.x / 2 - laid[i - 1].position.x - laid[i - 1].GetComponent<BoxCollider2D>().size.x / 2;
            Assert.InRange(gap, spawner.minGap, spawner.maxGap);
        }
        // After 20 s on level ground, every active piece is at or right of DestroyPoint. The piece
        // count stays under (spawner x - 20) / 10, so pieces are reused rather than made new for
        // each platform.
        spawner = Game(0);
        Do("wait 20");
        List<GameObject> pieces = Engine.objects.Where(o => o.GetComponent<GroundDestroyer>() != null).ToList();
        Assert.All(pieces.Where(p => p.activeSelf), p => Assert.True(p.transform.position.x >= Find("DestroyPoint").transform.position.x));
        Assert.True(pieces.Count < (spawner.transform.position.x - 20) / 10);
    }

    [Fact]
    public void FallingOntoTheKillZoneEndsTheGameAndKeepsTheHighScore()
    {
        Game(6);
        // This loop has no frame limit; it ends only when isGameOver is set.
        while (!PlayerMovment.isGameOver)
            Engine.Step(Program.Frame);
        int score = PlayerMovment.score;
        Assert.True(score > 15);
        Assert.True(Find("GameOverPanel").activeSelf && Find("HighScoreParticles").activeSelf);
        Assert.False(Get<TextMeshProUGUI>("Score").enabled);
        Assert.Equal(" Score:" + score, Get<TextMeshProUGUI>("LastScore").text);
        Assert.Equal("High Score: " + score, Get<TextMeshProUGUI>("HighScore").text);
        // The first run's score is a new high, so both sounds come last. At 1.9 s the music plays
        // again; by 2.1 s two escapes have stopped the music and time.
        Assert.Equal(new[] { "GameOverSound", "HighScoreSound" }, Sounds.TakeLast(2));
        Assert.Equal(0, Body.velocity.x);
        Do("wait 1.9");
        Assert.True(Get<AudioSource>("Main Camera").isPlaying);
        Do("wait 0.2", "press escape", "press escape");
        Assert.False(Get<AudioSource>("Main Camera").isPlaying);
        Assert.Equal(0, Time.timeScale);
        // Restart brings time back to 1 and hides the panel. The new spawner is pinned to gap 6
        // again. This run ends within 6 s without beating the first score, so there are no
        // particles or sound, and the text keeps the old score.
        Do("restart");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Find("GameOverPanel").activeSelf);
        GroundSpawer again = Get<GroundSpawer>("GroundSpawner");
        again.minGap = again.maxGap = 6;
        again.minY = again.maxY = 0;
        AudioSource.started.Clear();
        Do("wait 6");
        Assert.True(Find("GameOverPanel").activeSelf);
        Assert.False(Find("HighScoreParticles").activeSelf);
        Assert.DoesNotContain("HighScoreSound", Sounds);
        Assert.Equal("High Score: " + score, Get<TextMeshProUGUI>("HighScore").text);
    }

    /// <summary>Runs level ground until the player touches a power-up, seeding Random just before so that the doors and the power are known.</summary>
    static GroundSpawer PickUp(int seed, GroundSpawer spawner)
    {
        // First waits for the spawner to place a power-up. Then it reseeds Random before every
        // frame until the door panel exists, so the draws made on the frame of the touch start
        // from the seed.
        while (spawner.powerUpCollection.Count == 0)
            Engine.Step(Program.Frame);
        while (GameObject.Find("DoorPanel") == null)
        {
            Random.InitState(seed);
            Engine.Step(Program.Frame);
        }
        return spawner;
    }

    [Fact]
    public void APowerUpComesOnceAtATimeAndEndsWhenRunPast()
    {
        GroundSpawer spawner = Game(0);
        // No power-up exists at 14.9 s. The one placed later sits one unit above the centre of a
        // Ground10 piece and is the only PowerUp object.
        Do("wait 14.9");
        Assert.Empty(spawner.powerUpCollection);
        PickUp(2, spawner);
        Vector3 at = spawner.powerUpCollection[0].transform.position;
        Assert.Contains(Engine.objects, o => o.name == "Ground10" && o.activeSelf && o.transform.position.x == at.x && o.transform.position.y + 1 == at.y);
        Assert.Equal(new[] { "PowerUp" }, Engine.objects.Where(o => o.GetComponent<PowerUp>() != null).Select(o => o.name));
        // With seed 2, door0 plays WrongDoorSound and gives movement back. Running past then
        // removes the power-up within 2.5 s, and another is placed within the next 16 s.
        Do("door0", "wait 2");
        Assert.Contains("WrongDoorSound", Sounds);
        Assert.True(Get<PlayerMovment>("Player").enabled);
        Do("wait 2.5");
        Assert.Empty(spawner.powerUpCollection);
        Assert.DoesNotContain(Engine.objects, o => o.GetComponent<PowerUp>() != null);
        Do("wait 16");
        Assert.Single(spawner.powerUpCollection);
    }

    [Fact]
    public void PickingUpStopsThePlayerAndTheRightDoorShowsTheEffect()
    {
        GroundSpawer spawner = PickUp(1, Game(0));
        // With seed 1, the touch stops the player, hides the power-up sprite and puts DoorPanel
        // under Canvas. Door2 changes colour by 1.1 s, and door0 gives the correct-door sound.
        Assert.False(Get<PlayerMovment>("Player").enabled);
        Assert.Equal(0, Body.velocity.x);
        Assert.False(spawner.powerUpCollection[0].GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(Find("Canvas").transform, Find("DoorPanel").transform.parent);
        Color before = Get<Image>("Door2").color;
        Do("wait 1.1");
        Assert.NotEqual(before, Get<Image>("Door2").color);
        Do("door0");
        // After a choice, all three doors are locked. 2 s later the panel is gone, movement is
        // back, and PowerParticles stay on for about 2 s more.
        Assert.All(new[] { "Door0", "Door1", "Door2" }, d => Assert.False(Get<Button>(d).interactable));
        Do("wait 2");
        Assert.Null(GameObject.Find("DoorPanel"));
        Assert.True(Get<PlayerMovment>("Player").enabled);
        Assert.True(Find("PowerParticles").activeSelf);
        Assert.Contains("CorrectDoorSound", Sounds);
        Do("wait 2.1");
        Assert.False(Find("PowerParticles").activeSelf);
    }

    [Theory]
    [InlineData(2, "Bigger ME")]
    [InlineData(7, "Smaller ME")]
    [InlineData(6, "Reverse Gravity")]
    public void EachPowerIsNamedForTenSecondsThenUndone(int seed, string power)
    {
        // With each of these seeds, door1 gives a power; 2.3 s later it is named and applied. That
        // means scale 3 or 1/3, or upward gravity with the vignette and the animator's gravity
        // flag on. After 10 s all of it is undone and PowerOverSound plays, and the power-up
        // object is gone 1 s after that.
        GroundSpawer spawner = PickUp(seed, Game(0));
        Do("door1", "wait 2.3");
        Assert.Equal(power, Get<TextMeshProUGUI>("PowerName").text);
        Assert.True(Get<TextMeshProUGUI>("PowerName").enabled);
        VolumeComponent vignette = Get<Volume>("PostProcessing").profile.components[0];
        Assert.Equal(power == "Bigger ME" ? 3 : power == "Smaller ME" ? 1 / 3f : 1, Player.localScale.x, 4);
        Assert.Equal(power == "Reverse Gravity", Physics2D.gravity.y > 0);
        Assert.Equal(power == "Reverse Gravity", vignette.active);
        Assert.Equal(power == "Reverse Gravity", Get<Animator>("Player").flags.GetValueOrDefault("gravity"));
        Do("wait 10");
        Assert.Equal(1, Player.localScale.x, 4);
        Assert.True(Physics2D.gravity.y < 0);
        Assert.False(vignette.active);
        Assert.False(Get<TextMeshProUGUI>("PowerName").enabled);
        Assert.Contains("PowerOverSound", Sounds);
        Assert.Single(spawner.powerUpCollection);
        Do("wait 1");
        Assert.Empty(spawner.powerUpCollection);
        Assert.DoesNotContain(Engine.objects, o => o.GetComponent<PowerUp>() != null);
    }
}
