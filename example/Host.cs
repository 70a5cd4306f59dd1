/*
 * Runs the game from the console. The constructor registers one scene builder per Level_*.txt file
 * with Engine.scenes and loads Level_0. Main then echoes each input line, turns it into a swipe,
 * key, pause or reflective tap through Command, and prints the board and status after it. Build
 * replaces the shared scene, map, floors, ball, ui and rating fields whenever the engine loads a
 * scene, so Board and Status read the scene built last. Each command advances the engine in frames
 * of a thirtieth of a second.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZALVALIX;

/// <summary>
/// The host's part: builds the scenes from the Level_N.txt maps of a folder, feeds the player's commands as
/// touches, taps and the phone's events, and prints the board and a status line.
/// </summary>
public class Host
{
    /// <summary>
    /// Wait rounds seconds to whole frames of this length, e.g. 1 s gives 30 frames and 0.01 s
    /// gives none.
    /// </summary>
    const float frameTime = 1 / 30f;

    /// <summary>
    /// Map rows grow downward but "U" has positive y, because tiles and ball are placed at (x,
    /// -row).
    /// </summary>
    static readonly Dictionary<string, Vector2> swipes = new Dictionary<string, Vector2>
    {
        ["R"] = new Vector2(50, 0),
        ["L"] = new Vector2(-50, 0),
        ["U"] = new Vector2(0, 50),
        ["D"] = new Vector2(0, -50)
    };

    /// <summary>
    /// Keyed by map column and row; holds only floor tiles, so Board draws walls from the map
    /// characters instead.
    /// </summary>
    readonly Dictionary<(int x, int y), Block> floors = new Dictionary<(int x, int y), Block>();
    string scene;
    string[] map;
    Ball ball;
    UI ui;
    GameObject rating;
    /// <summary>
    /// Managers are built only once: they call DontDestroyOnLoad and survive scene loads, so
    /// building them again would add second copies.
    /// </summary>
    bool firstScene = true;

    public static void Main(string[] args)
    {
        // args[0] is the map folder; running without an argument throws IndexOutOfRangeException.
        var host = new Host(args[0]);
        host.Print();

        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine("> " + line);
            host.Command(line);
            host.Print();
        }

        // Raises Application.quitting, which makes each loaded Serializable save its JSON file,
        // then destroys every object.
        Engine.Quit();
    }

    /// <summary>
    /// Loads Level_0 as a phone's first start does, and runs the frames that load and start the saved level.
    /// </summary>
    public Host(string folder)
    {
        // Drops builders that an earlier Host in the same process registered for its folder.
        Engine.scenes.Clear();

        foreach (var file in Directory.GetFiles(folder, "Level_*.txt"))
        {
            var name = Path.GetFileNameWithoutExtension(file);
            // The file is read again at each load of the scene; e.g. "Level_3.txt" is registered
            // as "Level_3".
            Engine.scenes[name] = () => Build(name, File.ReadAllLines(file));
        }

        SceneManager.LoadScene("Level_0");
        // LoadScene only marks the name, and Engine.Frame builds it at the end of a frame, so
        // these four frames build Level_0, run its Starts and let any scene it loads in turn be
        // built and started.
        Wait(4 * frameTime);
    }

    public void Command(string line)
    {
        // The limit of 2 keeps the rest of the line together, e.g. "tap UI.Restart" gives ["tap",
        // "UI.Restart"]; "wait" or "tap" without an argument throws IndexOutOfRangeException.
        var words = line.Trim().Split(' ', 2);

        if (swipes.TryGetValue(words[0], out var swipe))
        {
            Engine.Touch(swipe);
            // The first frame hands the touch to Input; the loop then runs frames while the ball
            // still has coroutines, capped at 300 frames (10 s) so a ball that never stops cannot
            // hang the host.
            Engine.Frame(frameTime);

            for (var i = 0; i < 300 && Engine.HasCoroutines(ball); i++) Engine.Frame(frameTime);

            return;
        }

        switch (words[0])
        {
            case "wait":
                // InvariantCulture makes "0.5" parse the same under any locale.
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                return;
            case "tap":
                // "Type.Method": the type is found by simple name in the game's assembly (First
                // throws if none matches), its object comes from a public static "instance"
                // property, inherited ones included through FlattenHierarchy, and the method is
                // invoked without arguments.
                var name = words[1].Split('.');
                var type = typeof(UI).Assembly.GetTypes().First(t => t.Name == name[0]);
                var target = type.GetProperty("instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
                type.GetMethod(name[1]).Invoke(target, null);
                break;
            case "back":
                Engine.KeyUp(KeyCode.Escape);
                break;
            case "pause":
            case "resume":
                // Both words send OnApplicationPause, with true for "pause" and false for
                // "resume".
                Engine.Pause(words[0] == "pause");
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                // An unknown command returns without a frame, so no game time passes.
                return;
        }

        Engine.Frame(frameTime);
    }

    /// <summary>
    /// The ball's y is negated back to a row. The ball wins over any tile, '%' prints as a wall,
    /// and a floor prints '*' once splatted; e.g. a ball at (2, -1) shows as 'o' in row 1, column
    /// 2.
    /// </summary>
    public string Board() => string.Join("\n", map.Select((row, y) => new string(row.Select((c, x) =>
        (MathF.Round(ball.transform.position.x), MathF.Round(-ball.transform.position.y)) == (x, y) ? 'o' :
        c == '#' || c == '%' ? '#' :
        floors.TryGetValue((x, y), out var block) ? (block.splat ? '*' : '.') : ' ').ToArray())));

    public string Status()
    {
        // Lists the open panels among gameover and rating; an open gameover adds which of its two
        // groups shows.
        var open = new[] { ui.gameoverUI, rating }.Where(p => p.activeSelf).Select(p => p.name).ToList();
        if (ui.gameoverUI.activeSelf) open.Add(ui.reviveGroup.activeSelf ? "revive" : "other");

        // The sprite stays null until the game assigns one, hence the null-conditional.
        return $"{scene} | {ui.labelLevel.text} | time {ui.timeCounter.text} | left {GameManager.instance.splatCount} | open [{string.Join(" ", open)}] | sound {ui.sound.sprite?.name} | paint {GameConfig.instance.data.splatMaterial.color}";
    }

    void Print() => Console.WriteLine(Board() + "\n" + Status());

    void Wait(float seconds)
    {
        for (var i = (int)MathF.Round(seconds / frameTime); i > 0; i--) Engine.Frame(frameTime);
    }

    /// <summary>
    /// Builds a scene as its editor sets it up: the managers (first scene only), camera, GameManager, UI and
    /// SocialManager with their references, then the tiles and the ball.
    /// </summary>
    void Build(string name, string[] lines)
    {
        scene = name;
        map = lines;
        floors.Clear();

        if (firstScene)
        {
            firstScene = false;
            var managers = new GameObject("Managers");
            managers.AddComponent<AudioSource>();
            // One clip per AudioList name in enum order, so Audio.Play's index cast picks the clip
            // of the same name.
            managers.AddComponent<Audio>().clips = Enum.GetNames(typeof(AudioList)).Select(n => new AudioClip { name = n }).ToArray();
            managers.AddComponent<ZALVALIX.StartApp>();
            managers.AddComponent<Monetization>();
        }

        var camera = new GameObject("Camera");
        camera.AddComponent<Camera>();
        var aspect = camera.AddComponent<CameraAspect>();
        aspect.w = 9;
        aspect.h = 16;

        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.whiteBlock = new List<Block>();
        gameManager.victoryEffect = Make<ParticleSystem>("Victory");

        ui = new GameObject("UI").AddComponent<UI>();
        ui.gameoverUI = Panel("gameover", false);
        ui.victoryUI = Panel("victory", false);
        ui.reviveGroup = Panel("revive", false);
        ui.nonReviveGroup = Panel("other", false);
        ui.adsBtn = Panel("ads", true);
        ui.restoreBtn = Panel("restore", true);
        ui.labelLevel = Make<Text>("LabelLevel");
        ui.levelText = Make<Text>("LevelText");
        ui.continueCounter = Make<Text>("ContinueCounter");
        ui.filler = Make<Image>("Filler");
        ui.continueFill = Make<Image>("ContinueFill");
        ui.sound = Make<Image>("Sound");
        ui.soundOn = new Sprite { name = "on" };
        ui.soundOff = new Sprite { name = "off" };
        ui.timeCounter = Make<Text>("Time");
        ui.timeCounter.gameObject.AddComponent<DOTweenAnimation>();

        var social = new GameObject("SocialManager").AddComponent<SocialManager>();
        // rating is a private field of SocialManager, so it is set through reflection; the same
        // panel is kept in Host.rating for Status.
        typeof(SocialManager).GetField("rating", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(social, rating = Panel("rating", false));
        social.notificationTitle = "Paint is drying";
        social.notificationContent = "Your next level is waiting.";

        // Legend: '#' wall, '.' floor, 'o' floor holding the ball, and '%' both a wall and a floor
        // tile in one cell. With several 'o', the last one read holds the ball field.
        for (var y = 0; y < lines.Length; y++)
        {
            for (var x = 0; x < lines[y].Length; x++)
            {
                var c = lines[y][x];
                if (c == '#' || c == '%') Tile(x, y, Block.State.Unmoveable);
                if (c == '.' || c == 'o' || c == '%') floors[(x, y)] = Tile(x, y, Block.State.Moveable);
                if (c != 'o') continue;

                ball = Make<Ball>("Ball");
                ball.transform.position = new Vector3(x, -y);
            }
        }
    }

    static T Make<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    static GameObject Panel(string name, bool active)
    {
        var panel = new GameObject(name);
        panel.SetActive(active);
        return panel;
    }

    static Block Tile(int x, int y, Block.State state)
    {
        var tile = new GameObject("Block");
        // The unit box collider spans half a unit each way around the cell for the engine's
        // Physics.
        tile.transform.position = new Vector3(x, -y);
        tile.AddComponent<MeshRenderer>();
        tile.AddComponent<BoxCollider>();
        var block = tile.AddComponent<Block>();
        block.state = state;
        return block;
    }
}
