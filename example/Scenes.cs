/*
 * Builds each scene in code for Engine.Load: Register stores Menu and Game as the builders for
 * indices 0 and 1. Each builder makes objects through Obj, Panel, Text, Sound and Box, then fills
 * script fields, private ones included, by name through Engine.Set. Engine.Load sets its loading
 * flag around the builder, so no Awake runs until all objects exist and are wired, and fields can
 * be filled in any order. Templates made with the prefab flag, namely the ground pieces and the
 * power-up with its doors, stay out of the scene until copied with Instantiate. The settings
 * controls and the static mixer are shared by both scenes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;

/// <summary>
/// Builds in code the objects of the game's two scenes, index 0 the main menu and 1 the game, with
/// the field values the scripts read, as loading the scene would. Art is left out.
/// </summary>
public static class Scenes
{
    /// <summary>The one mixer asset both scenes use.</summary>
    public static readonly AudioMixer mixer = new AudioMixer();
    /// <summary>
    /// Ground pieces sit on layer 8, and the player's ground mask is 1 &lt;&lt; 8 = 256, so the two
    /// must change together.
    /// </summary>
    const int groundLayer = 8;

    public static void Register()
    {
        // These indices match the ones Program's controls table and SceneManager.LoadScene use.
        Engine.scenes[0] = Menu;
        Engine.scenes[1] = Game;
    }

    static void Menu()
    {
        GameObject menu = Obj("Menu");
        // The menu's Animator starts disabled, so Show's animation list leaves it out.
        menu.AddComponent<Animator>().enabled = false;
        GameObject main = Panel("MainPanel", menu, true, "PlayButton", "OptionsButton", "QuitButton");
        GameObject options = Panel("OptionsPanel", menu, true, "CloseButton");
        GameObject bind = Panel("BindPanel", menu, true);
        Text("Bindings", bind, "Space or click: jump | E: dash | hold right button: fast fall | Escape: pause");
        Mainmenu mainmenu = menu.AddComponent<Mainmenu>();
        // Each name must be a field on Mainmenu or a base class; a wrong name lets the lookup run
        // past object and throw when the scene loads.
        Engine.Set(mainmenu, "optionPanel", options, "mainMenuPanel", main, "bindPanel", bind);
        // Settings returns a flat name, value array, which passes straight in as Set's params.
        Engine.Set(mainmenu, Settings(options));
    }

    static void Game()
    {
        // Camera at (5, 1, -10); the children below are placed relative to it and follow its
        // position.
        GameObject camera = Obj("Main Camera", null, 5, 1, -10);
        CameraMovement follow = camera.AddComponent<CameraMovement>();
        camera.AddComponent<Camera>();
        Sound(camera, "Music").playOnAwake = true;
        Obj("DestroyPoint", camera, -20);
        Obj("PowerParticles", camera).SetActive(false);
        // GroundPoint's world x is 5 + 20 = 25, ahead of the camera, while DestroyPoint sits 20
        // behind at -15.
        GameObject groundPoint = Obj("GroundPoint", camera, 20);
        GameObject killZone = Obj("KillZone", camera, 0, -10);
        killZone.tag = "Gameover";
        // A 400-wide trigger 10 units below the camera, tagged Gameover.
        Box(killZone, 400, 2).isTrigger = true;

        GameObject player = Obj("Player");
        player.tag = "Player";
        player.AddComponent<Rigidbody2D>();
        Box(player, 1, 1);
        player.AddComponent<Animator>();
        player.AddComponent<TrailRenderer>();
        PlayerMovment movement = player.AddComponent<PlayerMovment>();
        // Movement starts disabled, so it gets no Update until something enables it.
        movement.enabled = false;
        Engine.Set(follow, "Player", player);

        // Centred at (5, -1) and 30 wide, it spans x -10 to 20 with its top at -0.5.
        Box(Obj("StartGround", null, 5, -1), 30, 1).gameObject.layer = groundLayer;

        GroundSpawer spawner = Obj("GroundSpawner", null, 20, -1).AddComponent<GroundSpawer>();
        spawner.groundPoint = groundPoint.transform;
        // Two pools, with templates 6 and 10 wide.
        spawner.groundPooler = new[] { Pool(spawner, 6), Pool(spawner, 10) };
        spawner.powerUpCollection = new List<GameObject>();
        spawner.minGap = 1;
        spawner.maxGap = 3;
        spawner.minY = -1;
        spawner.maxY = 2;
        // Made as a prefab, like DoorPanel below, whose doors inherit the flag; none of them is in
        // the scene until copied, so the door commands answer "not shown" until then.
        GameObject powerUp = new GameObject("PowerUp", true);
        powerUp.AddComponent<SpriteRenderer>();
        Box(powerUp, 1, 1).isTrigger = true;
        PowerUp power = powerUp.AddComponent<PowerUp>();
        power.doorPanal = new GameObject("DoorPanel", true);
        for (int i = 0; i < 3; i++)
        {
            GameObject door = Obj("Door" + i, power.doorPanal);
            door.AddComponent<Animator>();
            door.AddComponent<Button>();
            // Each door gets its index 0 to 2 and its own Image as backgroundDoor.
            Engine.Set(door.AddComponent<Door>(), "doorNumber", i, "backgroundDoor", door.AddComponent<Image>());
        }
        Engine.Set(power, "powerUpSound", Sound(powerUp, "PowerUpSound"), "gravitySound", Sound(powerUp, "GravitySound"),
            "powerOverSound", Sound(powerUp, "PowerOverSound"), "correctDoor", Sound(powerUp, "CorrectDoorSound"), "wrongDoor", Sound(powerUp, "WrongDoorSound"));
        spawner.powerUps = powerUp;

        Engine.Set(Obj("Starting").AddComponent<Starting>(), "player", player);
        Obj("PauseController").AddComponent<PauseController>();

        GameObject canvas = Obj("Canvas");
        // The pause button is a panel carrying its own Button and the PauseMenu script, which is
        // why the controls table targets the object PauseButton.
        GameObject pauseButton = Panel("PauseButton", canvas, true);
        pauseButton.AddComponent<Button>();
        PauseMenu pause = pauseButton.AddComponent<PauseMenu>();
        // The pause and settings panels start hidden, so their buttons answer "not shown" until
        // the game is paused.
        pause.pausePanal = Panel("PausePanel", canvas, false, "ResumeButton", "SettingsButton", "QuitButton");
        pause.settingPanal = Panel("SettingsPanel", canvas, false, "CloseButton");
        Engine.Set(pause, Settings(pause.settingPanal));
        movement.scoreUI = Text("Score", canvas, "0");
        Button jump = Panel("JumpButton", canvas, true).AddComponent<Button>();
        Button dash = Panel("DashButton", canvas, true).AddComponent<Button>();
        // The game-over panel starts hidden and holds the restart button and both score texts.
        movement.gameOver = Panel("GameOverPanel", canvas, false, "RestartButton");
        movement.lastScore = Text("LastScore", movement.gameOver, "");
        movement.highScoreUI = Text("HighScore", movement.gameOver, "High Score: ");
        Text("PowerName", canvas, "").gameObject.AddComponent<PowerUpUi>();
        movement.jump = 8;
        // Selects layer 8 only, the layer of StartGround and the pooled pieces.
        movement.ground = new LayerMask { value = 1 << groundLayer };
        Engine.Set(movement, "jumpSound", Sound(player, "JumpSound"), "highScoreSound", Sound(player, "HighScoreSound"),
            "gameOverSound", Sound(player, "GameOverSound"), "dashSound", Sound(player, "DashSound"),
            "jumpButton", jump, "dashButton", dash, "particleHighScore", Panel("HighScoreParticles", canvas, false));

        Volume volume = Obj("PostProcessing").AddComponent<Volume>();
        volume.profile = new VolumeProfile();
        volume.profile.components.Add(new Vignette());
        volume.gameObject.AddComponent<PostProcessingEffects>();
    }

    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        // Passes false, but the constructor still marks the object a prefab when its parent is
        // one, as with the doors.
        var o = new GameObject(name, false, parent?.transform);
        // Local position: the world position is the parent's plus this.
        o.transform.localPosition = new Vector3(x, y, z);
        return o;
    }

    /// <summary>An object shown or hidden, with a child Button for each name.</summary>
    static GameObject Panel(string name, GameObject parent, bool shown, params string[] buttons)
    {
        GameObject panel = Obj(name, parent);
        panel.SetActive(shown);
        foreach (string button in buttons)
            Obj(button, panel).AddComponent<Button>();
        return panel;
    }

    static TextMeshProUGUI Text(string name, GameObject parent, string text)
    {
        TextMeshProUGUI t = Obj(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    static AudioSource Sound(GameObject owner, string name)
    {
        AudioSource sound = owner.AddComponent<AudioSource>();
        // The name is what Show prints under sounds when this source starts.
        sound.name = name;
        return sound;
    }

    static BoxCollider2D Box(GameObject owner, float width, float height)
    {
        BoxCollider2D box = owner.AddComponent<BoxCollider2D>();
        // The size is centred on the object, which Show's ground extents assume.
        box.size = new Vector2(width, height);
        return box;
    }

    static ObjectPooler Pool(GroundSpawer spawner, float width)
    {
        // The template is a prefab on the ground layer; copies keep the layer because Instantiate
        // copies it.
        GameObject piece = new GameObject("Ground" + width, true) { layer = groundLayer };
        Box(piece, width, 1);
        piece.AddComponent<GroundDestroyer>();
        // Each pool is another ObjectPooler on the spawner's own object, holding five copies.
        ObjectPooler pool = spawner.gameObject.AddComponent<ObjectPooler>();
        pool.pooledObject = piece;
        pool.numberOfObject = 5;
        return pool;
    }

    /// <summary>The settings panel's volume slider, fullscreen toggle and dropdowns, which the menu and the pause menu share.</summary>
    static object[] Settings(GameObject panel)
    {
        // The slider and toggle are bare objects: Program calls their methods directly, so they
        // only need to exist and be active to be found.
        Obj("VolumeSlider", panel);
        Obj("FullscreenToggle", panel);
        TMP_Dropdown graphics = Obj("GraphicsDropdown", panel).AddComponent<TMP_Dropdown>();
        // Three options, so graphics accepts 0 to 2.
        graphics.AddOptions(new List<string> { "Low", "Medium", "High" });
        // The same static mixer goes to both scripts, so a volume set in the menu still holds in
        // the game.
        return new object[] { "audioMixer", mixer, "graphicsDropdown", graphics, "resolutionDropdown", Obj("ResolutionDropdown", panel).AddComponent<TMP_Dropdown>() };
    }
}
