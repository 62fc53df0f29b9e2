// The host's part: builds the stadium scene in code as the Unity scene would hold it, runs the
// stand-in's player loop and takes typed commands: wait S, click NAME, touch NAME, quit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Spawns;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Waypoints;

public static class Stadium
{
    /// <summary>
    /// Rest spot for the mouse collider between touches. The mouse is 0.2 wide and sits at y 100,
    /// while the scene spans y -4 to 4, so it overlaps nothing there.
    /// </summary>
    private static readonly Vector3 Away = new Vector3(0, 100);

    public static void Main()
    {
        // Load sends Awake to every component of the scene. Start only runs in the first Frame,
        // that is, on the first command.
        Player.Load(Build());
        Print();
        string line;
        // The loop stops at end of input or at "quit" (surrounding spaces ignored). Every other
        // line, including an empty one, goes to Command.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Command(line);
            Print();
        }
        // Sends OnApplicationFocus(false) to every script when the session ends, as losing focus
        // would in Unity.
        Player.Focus(false);
    }

    /// <summary>The stadium scene, with its settings: three scenes in the build, the save file in the current folder.</summary>
    public static GameObject Build()
    {
        // These statics are set before Player.Load, so scripts already see them in Awake.
        SceneManager.sceneCountInBuildSettings = 3;
        Application.persistentDataPath = Directory.GetCurrentDirectory();
        // Scripts are ordered by this value, so every other script (default 0) runs each message
        // before GameInfo does. For example, each Button's Update in a frame runs before
        // GameInfo's Update.
        Player.ExecutionOrder[typeof(GameInfo)] = 1;

        var scene = new GameObject("Stadium");
        Add("Main Camera", scene, 0, 0).AddComponent<Camera>();
        // A 0.2 by 0.2 probe collider. The touch command moves it onto a target so the trigger
        // pass reports contact.
        var mouse = Add("Mouse", scene, Away.x, Away.y, 0.2f, 0.2f);
        mouse.tag = "Mouse";
        mouse.AddComponent<Collider2D>();
        // Print lists whatever is tagged "Help", so these two count as shown help until removed.
        Add("HelpButtonAthlete", scene, 0, 0).tag = "Help";
        Add("HelpFans", scene, 0, 0).tag = "Help";

        // A rectangular track: chunk i runs along side i, through its middle to its corner.
        var waypoints = Add("Waypoints", scene, 0, 0);
        // Each row is x0, y0, x1, y1: waypoint 0 at the middle of a side, waypoint 1 at its
        // corner. For example, chunk 0 goes (0,-3) then (4,-3), and chunk 1 goes (4,0) then (4,3).
        float[][] track = { new[] { 0f, -3, 4, -3 }, new[] { 4f, 0, 4, 3 }, new[] { 0f, 3, -4, 3 }, new[] { -4f, 0, -4, -3 } };
        for (int i = 0; i < track.Length; i++)
        {
            // The chunks must be direct children of "Waypoints" in this order, with the waypoints
            // in order below each.
            var chunk = Add("Chunk" + i, waypoints, 0, 0);
            Add("Waypoint0", chunk, track[i][0], track[i][1]);
            Add("Waypoint1", chunk, track[i][2], track[i][3]);
        }

        var game = Add("GameInfo", scene, 0, 0);
        var info = game.AddComponent<GameInfo>();
        // Particles has no parent and isn't a root, so it never gets loop messages. All four
        // buttons share it.
        var particles = new GameObject("Particles").AddComponent<ParticleSystem>();
        var sprites = new[] { new Sprite { name = "Default" }, new Sprite { name = "Growth" } };
        // Each button is 1.5 wide at y -4. At x -4.5, -1.5, 1.5 and 4.5 their bounds are 3 apart
        // and never overlap, so a click hits at most one.
        Button AddButton(string name, float x)
        {
            var go = Add(name, game, x, -4, 1.5f, 1);
            go.AddComponent<Animator>();
            go.AddComponent<Collider2D>();
            var button = go.AddComponent<Button>();
            button.StateRenderer = go.AddComponent<SpriteRenderer>();
            button.STATE_DEFAULT = sprites[0];
            button.STATE_GROWTH = sprites[1];
            button.Growth = Add("Growth", go, x, -4).AddComponent<SpriteRenderer>();
            button.LevelLabel = Label(name + "Level", go);
            button.PriceLabel = Label(name + "Price", go);
            button.Particles = particles;
            return button;
        }
        info.PriceButton = AddButton("PriceButton", -4.5f);
        info.SpeedButton = AddButton("SpeedButton", -1.5f);
        info.AthleteButton = AddButton("AthleteButton", 1.5f);
        info.FansButton = AddButton("FansButton", 4.5f);

        // The bar's bounds come from its scale of 4 by 0.5. A click counts inside x -2..2, y
        // 3.75..4.25, the area ProgressBar checks through its renderer.
        var bar = Add("ProgressBar", game, 0, 4, 4, 0.5f);
        bar.AddComponent<SpriteRenderer>();
        info.ProgressBar = bar.AddComponent<ProgressBar>();
        info.ProgressBar.LevelLabel = Label("ProgressBarLevel", bar);
        // ProgressBar writes the filled fraction to Fill's localScale.x, which Print reports.
        info.ProgressBar.Fill = Add("Fill", bar, 0, 4).transform;
        info.ProgressBar.Ready = Add("Ready", bar, 0, 4);
        // Ready starts inactive, so IsLevelUp is false. Walk skips inactive objects, so Ready
        // stays out of the loop while hidden.
        info.ProgressBar.Ready.SetActive(false);
        info.MoneyHolder = Add("MoneyHolder", game, -4, 4).AddComponent<MoneyHolder>();
        info.MoneyHolder.Label = info.MoneyHolder.gameObject.AddComponent<TextMeshProUGUI>();
        // StadiumButtom is the field name as GameInfo declares it.
        info.StadiumButtom = Add("StadiumButton", game, 4, 4).AddComponent<StadiumButton>();
        info.StadiumButtom.NewMarker = Add("New", info.StadiumButtom.gameObject, 4, 4);
        // The two popups' buttons sit at different heights (y -1 and 1), so with both open one
        // click reaches only one popup.
        info.LevelUpPopup = Popup("LevelUp", game, -1);
        info.BackRewardPopup = Popup("BackReward", game, 1);

        // The corner (-4,-3), where chunk 3 ends and chunk 0 begins.
        info.SpawnPoint = Add("SpawnPoint", game, -4, -3).AddComponent<SpawnPoint>();
        // The prefab is neither a root nor a child, so it never runs. Resources.Load hands out its
        // component for cloning.
        var sportman = new GameObject("Sportman");
        sportman.AddComponent<SpriteRenderer>();
        sportman.AddComponent<Sportman>().Skins = Enumerable.Range(0, 4).Select(i => new Sprite { name = "Skin" + i }).ToArray();
        sportman.AddComponent<WaypointFollower>();
        Resources.Prefabs["Sportmans/Sportman"] = sportman;

        // A fan's clip: MoneyUp part way, AnimationComplete at its end, played at the speed "Direction".
        var fan = new GameObject("Fan");
        // The fan is 0.5 wide and cells are 0.6 apart, so neighbours' bounds keep a 0.1 gap and
        // never trigger each other.
        fan.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        fan.AddComponent<SpriteRenderer>();
        fan.AddComponent<Collider2D>();
        var animator = fan.AddComponent<Animator>();
        // Until the game calls SetFloat for "Direction", the speed is 0 and the clip stays still,
        // since a missing parameter reads as 0.
        animator.speedParameter = "Direction";
        // The clip length defaults to 1. MoneyUp fires once when time passes 0.5, and
        // AnimationComplete fires once when time reaches 1, where it is capped.
        var clip = new AnimationClip { events = new[] { new AnimationEvent { time = 0.5f, functionName = "MoneyUp" }, new AnimationEvent { time = 1, functionName = "AnimationComplete" } } };
        // States fan_0 to fan_17 all map to the same clip. Playing any other name leaves Advance
        // idle.
        for (int i = 0; i < 18; i++)
            animator.states[Animator.StringToHash($"fan_{i}")] = clip;
        var moneyAnimation = new GameObject("MoneyAnimation").AddComponent<MoneyAnimation>();
        moneyAnimation.Label = moneyAnimation.gameObject.AddComponent<TextMeshProUGUI>();
        fan.AddComponent<Fan>().PrefabMoneyGrowth = moneyAnimation;

        // Ten rows of ten seats inside the track, far enough apart that fans don't touch.
        var zone = Add("SpawnFanzone", game, 0, 0);
        info.SpawnFanzone = zone.AddComponent<SpawnFanzone>();
        info.SpawnFanzone.Fan = fan.GetComponent<Fan>();
        // Cell i sits in column i % 10 and row i / 10. For example, cell 23 is at (-3 + 1.8, -2.5
        // + 1.2) = (-1.2, -1.3). The cells span x -3..2.4 and y -2.5..2.9.
        info.SpawnFanzone.Cells = Enumerable.Range(0, 100).Select(i => Add("Cell" + i, zone, -3 + 0.6f * (i % 10), -2.5f + 0.6f * (i / 10)).transform).ToArray();
        return scene;
    }

    private static GameObject Add(string name, GameObject parent, float x, float y, float width = 1, float height = 1)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.position = new Vector3(x, y);
        go.transform.localScale = new Vector3(width, height, 1);
        return go;
    }

    private static TextMeshProUGUI Label(string name, GameObject parent) =>
        Add(name, parent, parent.transform.position.x, parent.transform.position.y).AddComponent<TextMeshProUGUI>();

    /// <summary>A closed popup: its amount, and its collect and x2 buttons at height y.</summary>
    private static LevelUpPopup Popup(string name, GameObject parent, float y)
    {
        // The panel starts inactive, so IsOpen is false. Walk skips inactive objects, so the
        // panel's labels stay out of Print and Find.
        var popup = Add(name + "Popup", parent, 0, 0).AddComponent<LevelUpPopup>();
        popup.Panel = Add(name + "Panel", popup.gameObject, 0, 0);
        popup.Panel.SetActive(false);
        popup.AmountLabel = Label(name + "Amount", popup.Panel);
        // Collect spans x -1.75..-0.25 and X2 spans x 0.25..1.75, so they don't overlap.
        popup.Collect = Add(name + "Collect", popup.Panel, -1, y, 1.5f, 0.8f).AddComponent<SpriteRenderer>();
        popup.CollectX2 = Add(name + "X2", popup.Panel, 1, y, 1.5f, 0.8f).AddComponent<SpriteRenderer>();
        return popup;
    }

    /// <summary>Runs one typed command: wait S, click NAME or touch NAME.</summary>
    public static void Command(string line)
    {
        // Empty entries are dropped, so extra spaces between words do no harm.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The lookup happens for any two-word line. For "wait 2" it searches for an object named
        // "2", and the wait branch ignores the result.
        var target = words.Length == 2 ? GameObject.Find(words[1]) : null;
        // Invariant culture makes "0.5" parse the same in every locale.
        if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
        {
            // The frame count is seconds / fixedDeltaTime, rounded to even. For example, wait 1
            // gives 50 frames, while wait 0.01 rounds 0.5 to 0 and runs none. Each frame advances
            // game time by deltaTime.
            for (int i = 0; i < Math.Round(seconds / Time.fixedDeltaTime); i++)
                Player.Frame();
        }
        else if (target != null && words[0] == "click")
        {
            Input.mousePosition = target.transform.position;
            Input.mouseButtonUp = true;
            Player.Frame();
            Input.mouseButtonUp = false;
        }
        else if (target != null && words[0] == "touch")
        {
            // The target gets OnTriggerEnter2D only if it has a Collider2D overlapping the probe.
            // Moving the probe back to Away and running a second frame sends OnTriggerExit2D.
            var mouse = GameObject.FindGameObjectsWithTag("Mouse")[0].transform;
            mouse.position = target.transform.position;
            Player.Frame();
            mouse.position = Away;
            Player.Frame();
        }
        else
        {
            // This also covers an unparsable number and a name with no active object.
            Console.WriteLine("commands: wait S, click NAME, touch NAME, quit (NAME: an object on the screen)");
        }
    }

    /// <summary>What the screen shows: the labels, the buttons' states, the bar, the popups, athletes, fans and help.</summary>
    public static void Print()
    {
        var game = GameInfo.current;
        // Only active objects are walked, so closed popups' amount labels are left out.
        foreach (var label in game.GetComponentsInChildren<TextMeshProUGUI>())
            Console.WriteLine($"{label.name}: {label.text}");
        Console.WriteLine("buttons: " + string.Join(", ", game.GetComponentsInChildren<Button>().Select(b => $"{b.name} {b.State}")));
        Console.WriteLine($"bar: fill {game.ProgressBar.Fill.localScale.x:0.00}{(game.ProgressBar.IsLevelUp ? ", ready" : "")}; new location: {(game.StadiumButtom.NewMarker.activeSelf ? "yes" : "no")}");
        Console.WriteLine($"popups: LevelUp {(game.LevelUpPopup.IsOpen ? "open" : "closed")}, BackReward {(game.BackRewardPopup.IsOpen ? "open" : "closed")}");
        // DefaultIfEmpty makes the line read "none" when no Help object remains.
        var help = GameObject.FindGameObjectsWithTag("Help").Select(h => h.name).DefaultIfEmpty("none");
        // Only athletes and fans placed under the GameInfo object are counted.
        Console.WriteLine($"athletes: {game.GetComponentsInChildren<Sportman>().Length}, fans: {game.GetComponentsInChildren<Fan>().Length}, help: {string.Join(", ", help)}");
        Console.WriteLine();
    }
}
