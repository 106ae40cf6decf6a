// The game's scenes, built in code as Unity would load them from the scene files: the objects,
// their components and the serialized fields a scene sets. There is no art; the music is a blank
// placeholder clip.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The levels' boxes go on layer level (8), and the Rotator box goes on layer rotator (9). The
    /// masks given to the players are 1 &lt;&lt; level = 256, so they select layer 8 only; the
    /// spikes are on layer 0.
    /// </summary>
    private const int level = 8, rotator = 9;

    public static void Register()
    {
        Host.Register("MainMenu", MainMenu);
        // The first level's name comes from GameManager.startLevel, so registration and the name
        // GameManager uses for it stay in step. The three levels share one layout and differ only
        // in the player they add.
        Host.Register(GameManager.startLevel, () => Level(AddPlayer));
        Host.Register("Level2", () => Level(AddJumper));
        Host.Register("Level3", () => Level(AddRoller));
    }

    private static void MainMenu()
    {
        // These two objects are roots, so they can be kept across loads when their scripts call
        // DontDestroyOnLoad.
        Make("GameManager").AddComponent<GameManager>();
        GameObject sound = Make("SoundPlayer");
        AudioSource music = sound.AddComponent<AudioSource>();
        music.clip = new AudioClip { name = "Music" };
        sound.AddComponent<SoundPlayer>().audioSource = music;

        MainUI ui = Make("Canvas").AddComponent<MainUI>();
        // Set finds each field by name through reflection, so these strings must match MainUI's
        // field names exactly.
        foreach (var panel in new[] { "Menu", "Play", "Settings", "Credits" })
            Set(ui, panel, Make(panel, ui.transform));
        // Each menu button passes its panel's name to UpdateUI, and each Back button passes
        // "Menu".
        foreach (var panel in new[] { "Play", "Settings", "Credits" })
            Control<Button>(panel, ui.Menu.transform, ui, "UpdateUI", panel);
        Control<Button>("Exit", ui.Menu.transform, ui, "Exit");
        foreach (var panel in new[] { ui.Play, ui.Settings, ui.Credits })
            Control<Button>("Back", panel.transform, ui, "UpdateUI", "Menu");

        Transform settings = ui.Settings.transform;
        // Each settings control is stored in its MainUI field and calls the named MainUI method
        // when clicked or changed.
        ui.fullscreenUI = Control<Toggle>("Fullscreen", settings, ui, "ChangeFullscreen");
        ui.resolutionsUI = Control<Dropdown>("Resolution", settings, ui, "ChangeResolution");
        ui.volumeUI = Control<Slider>("Volume", settings, ui, "ChangeVolume");
        ui.bossHealthBarUI = Control<Toggle>("BossHealthBar", settings, ui, "ChangeBossHealthBar");
        ui.musicUI = Control<Toggle>("Music", settings, ui, "ChangeMusic");

        GameObject save = Make("SavePanel");
        // Adding a RectTransform replaces the default Transform, keeping its parent.
        save.AddComponent<RectTransform>();
        SaveUI saveUI = save.AddComponent<SaveUI>();
        // The three texts and three buttons fill SaveUI fields of the same names. The buttons call
        // CreateSave, LoadSave and DeleteSave, and their fields get the GameObject, not the
        // Button.
        foreach (var text in new[] { "SaveID", "Deaths", "LastSave" })
            Set(saveUI, text, Make(text, save.transform).AddComponent<Text>());
        foreach (var button in new[] { "Create", "Load", "Delete" })
            Set(saveUI, button, Control<Button>(button, save.transform, saveUI, button + "Save").gameObject);
        // As a prefab, the panel is never active and is skipped by FindObjectsOfType. Only
        // Instantiate copies, which are not marked as assets, take part in play.
        Host.Prefab(save);
        ui.saveUIPrefab = save;
    }

    // A room whose floor ends at a ledge over a lower floor with spikes; the level's UI, the
    // camera, the developer menu and the player the level adds.
    private static void Level(Action<GameObject, GameObject> _player)
    {
        // Positions are box centres. Floor spans x -10 to 6 with its top at y 0. LowerFloor spans
        // x 6 to 20 with its top at -4. Spikes cover x 14 to 16 and y -4 to -3.5, resting on
        // LowerFloor, on layer 0 and tagged DeathObject.
        Box("Floor", -2f, -0.5f, 16f, 1f);
        Box("LowerFloor", 13f, -4.5f, 14f, 1f);
        Box("LeftWall", -10.5f, 2f, 1f, 14f);
        Box("RightWall", 20.5f, 0f, 1f, 18f);
        Box("Ceiling", 5f, 8.5f, 32f, 1f);
        Box("Spikes", 15f, -3.75f, 2f, 0.5f, 0).tag = "DeathObject";

        LevelUI ui = Make("LevelUI").AddComponent<LevelUI>();
        ui.deathScreen = Make("DeathScreen", ui.transform);
        // The death screen, pause menu and boss health bar start inactive, so neither Show nor the
        // frame's messages reach them until a script activates them.
        ui.deathScreen.SetActive(false);
        // puaseMenu is the field's name as LevelUI declares it.
        ui.puaseMenu = Make("PauseMenu", ui.transform);
        ui.puaseMenu.SetActive(false);
        foreach (var method in new[] { "Resume", "BackToMenu", "Exit" })
            Control<Button>(method, ui.puaseMenu.transform, ui, method);
        ui.bossHealth = Make("BossHealth", ui.transform);
        ui.bossHealth.SetActive(false);
        ui.bossHealthRect = Make("Bar", ui.bossHealth.transform).AddComponent<RectTransform>();

        GameObject camera = Make("Main Camera");
        // The camera sits 10 units in front of the level on z.
        camera.transform.localPosition = new Vector3(0f, 0f, -10f);
        camera.AddComponent<Camera>();
        PlayerCamera follow = camera.AddComponent<PlayerCamera>();
        // Two points, (-4, 0) and (14, 4), set into PlayerCamera's min and max fields.
        Set(follow, "min", Make("CameraMin", null, -4f, 0f).transform);
        Set(follow, "max", Make("CameraMax", null, 14f, 4f).transform);
        Make("DevMenu").AddComponent<DevMenu>();

        GameObject blood = Make("BloodSpawner");
        // The empty BloodSpawner prefab is handed to whichever player script the level adds, as
        // its bloodSpawner.
        Host.Prefab(blood);
        // The player starts at (0, 0.5). With a collider 1 high, its bottom is at y 0, the top of
        // Floor.
        _player(Make("Player", null, 0f, 0.5f), blood);
    }

    private static void AddPlayer(GameObject _player, GameObject _blood)
    {
        // The Rotator box is 0.1 high at y -0.05, so its top is level with Floor's top at 0. It is
        // on layer 9, not the level layer.
        Box("Rotator", -6f, -0.05f, 1f, 0.1f, rotator).AddComponent<Rotator>().orientation = Orientation.Up;
        _player.AddComponent<Rigidbody2D>();
        _player.AddComponent<ConstantForce2D>();
        _player.AddComponent<AudioSource>();
        _player.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1f);
        Make("Body", _player.transform).AddComponent<Animator>();
        Player player = _player.AddComponent<Player>();
        // GroundChecker sits at the player's feet, 0.5 below its centre.
        Set(player, "groundChecker", Make("GroundChecker", _player.transform, 0f, -0.5f).transform);
        Set(player, "bloodSpawner", _blood);
    }

    private static void AddJumper(GameObject _player, GameObject _blood)
    {
        _player.AddComponent<Rigidbody2D>();
        _player.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 1f);
        Make("Body", _player.transform).AddComponent<Animator>();
        PlayerJumper jumper = _player.AddComponent<PlayerJumper>();

        GameObject bullet = Make("Bullet");
        // With gravity scale 0, a bullet keeps the straight velocity Bullet.Start gives it.
        bullet.AddComponent<Rigidbody2D>().gravityScale = 0f;
        bullet.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.1f);
        bullet.AddComponent<Bullet>();
        Host.Prefab(bullet);

        Set(jumper, "bullet", bullet);
        Set(jumper, "bloodSpawner", _blood);
        Set(jumper, "groundMask", (LayerMask)(1 << level));
        // The materials are named so Show can print which one the Rigidbody2D is using.
        Set(jumper, "normalPlayer", new PhysicsMaterial2D { name = "Normal" });
        Set(jumper, "jumperPlayer", new PhysicsMaterial2D { name = "Jumper", bounciness = 0.5f });
        // A checker's scale is the size of the box it tests.
        foreach (var (name, x, y, height) in new[] { ("groundCheckerMovement", 0f, -0.5f, 0.1f), ("groundCheckerFall", 0f, -0.55f, 0.2f), ("groundCheckerAngleStart", 0.45f, -0.3f, 1f), ("groundCheckerAngleEnd", 0.6f, -0.45f, 1f), ("gunPosition", 0.7f, 0f, 1f) })
        {
            Transform child = Make(name, _player.transform, x, y).transform;
            // A checker under 1 high is 0.7 wide: groundCheckerMovement tests a 0.7 × 0.1 box, and
            // groundCheckerFall tests 0.7 × 0.2. The other points keep a scale of 1.
            child.localScale = new Vector3((height < 1f) ? 0.7f : 1f, height, 1f);
            Set(jumper, name, child);
        }
    }

    private static void AddRoller(GameObject _player, GameObject _blood)
    {
        // The roller's collider is 2.2 square, so y 1.1 puts its bottom on Floor's top at 0.
        _player.transform.localPosition = new Vector3(0f, 1.1f);
        _player.AddComponent<Rigidbody2D>();
        _player.AddComponent<BoxCollider2D>().size = new Vector2(2.2f, 2.2f);
        PlayerRoller roller = _player.AddComponent<PlayerRoller>();
        Set(roller, "groundMask", (LayerMask)(1 << level));
        Set(roller, "bloodSpawner", _blood);
    }

    private static GameObject Make(string _name, Transform _parent = null, float _x = 0f, float _y = 0f)
    {
        var go = new GameObject(_name);
        // The given coordinates are local to _parent, or world coordinates when _parent is null.
        go.transform.parent = _parent;
        go.transform.localPosition = new Vector3(_x, _y);
        return go;
    }

    private static GameObject Box(string _name, float _x, float _y, float _width, float _height, int _layer = level)
    {
        GameObject go = Make(_name, null, _x, _y);
        go.layer = _layer;
        go.AddComponent<BoxCollider2D>().size = new Vector2(_width, _height);
        return go;
    }

    // A UI control whose click or change calls the method on the target.
    private static T Control<T>(string _name, Transform _parent, UnityEngine.Object _target, string _method, string _argument = null) where T : Component
    {
        T control = Make(_name, _parent).AddComponent<T>();
        // A Button's event is onClick; every other control type uses onValueChanged.
        var e = (UnityEvent)typeof(T).GetField((typeof(T) == typeof(Button)) ? "onClick" : "onValueChanged").GetValue(control);
        // The listener is stored in the control's event field, which Component.CopyTo carries over
        // when Instantiate copies the control, such as the save panel's buttons.
        e.AddPersistentListener(_target, _method, _argument);
        return control;
    }

    private static void Set(object _target, string _field, object _value)
    {
        // This also reaches private [SerializeField] fields. A misspelt name makes GetField return
        // null, and the call then throws a NullReferenceException.
        _target.GetType().GetField(_field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(_target, _value);
    }
}
