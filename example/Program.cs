// The host's part that Unity plays: builds the Level scene as its scene file would, runs the
// frames, takes typed commands and shows the screen as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // The GenBestMoveData argument builds no level scene: the component's Awake runs when it
        // is added, and the single frame gives it its Start and Update before the program returns.
        if (args.FirstOrDefault() == "GenBestMoveData")
        {
            new GameObject("GenBestMoveData").AddComponent<GenBestMoveData>();
            PlayerLoop.RunFrame();
            return;
        }
        // The first argument picks the level and defaults to 1; a first argument that is not a
        // number makes int.Parse throw.
        LevelScene scene = LevelScene.Load(args.Length > 0 ? int.Parse(args[0]) : 1);
        Console.WriteLine(scene.Screen());
        // Reads commands until standard input ends, and prints the screen after every command,
        // including after an unknown one.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            if (line.Trim() == "")
                continue;
            // Only a recognised command runs frames, because a pressed key only goes down in the
            // next frame and clicks may start coroutines.
            if (scene.Command(line.Trim()))
                scene.Settle();
            Console.WriteLine(scene.Screen());
        }
    }
}

public class LevelScene
{
    /// <summary>
    /// Only one scene exists at a time, and Load replaces this one.
    /// </summary>
    static LevelScene current;
    static readonly string[] keys = Enum.GetNames(typeof(KeyCode));
    /// <summary>
    /// Maps a toggle field of LevelControl to the public method that the toggle would call; Command
    /// flips the field first and then calls the method.
    /// </summary>
    static readonly Dictionary<string, string> toggles = new Dictionary<string, string>
    {
        ["enable3DTog"] = "CheckIs3DMode", ["enableMusicTog"] = "CheckMusicEnable", ["enableSoundTog"] = "CheckSoundEnable",
    };
    /// <summary>
    /// For each popup field of UI_Level, lists the Text fields of UI_Level that Screen prints while
    /// that popup's object is active.
    /// </summary>
    static readonly Dictionary<string, string[]> popupTexts = new Dictionary<string, string[]>
    {
        ["GameSettings"] = new string[0],
        ["Msg_NoDiamond"] = new[] { "Msg_Needs", "NoDiamondMessage", "Msg_WatchText" },
        ["Msg_Confirm"] = new[] { "Msg_Spend", "ConfirmAutoSolvingMessage" },
        ["Msg_LevelCompleted"] = new[] { "Msg_CompletedText", "LevelCompletedText", "BestStepsText" },
        ["Msg_VideoCompleted"] = new[] { "Msg_EnrnText" },
        ["Msg_RateConfirm"] = new[] { "msg_rate" },
    };

    /// <summary>
    /// Holds every object that New made, prefabs included; clones made from the prefabs are not in
    /// it and are found by tag instead.
    /// </summary>
    readonly List<GameObject> objects = new List<GameObject>();
    public LevelControl control;
    public UI_Level ui;
    public LevelMove move;
    public Camera camera;

    // Replaces the scene that was loaded before, if any, and runs it until it rests.
    public static LevelScene Load(int level)
    {
        // Destroyed objects compare equal to null, so the next Settings object added passes its
        // Awake check and becomes Settings.control again.
        current?.Unload();
        current = new LevelScene();
        current.Build(level);
        current.Settle();
        return current;
    }

    void Unload()
    {
        // The board clones carry the prefab tags "box", "wall" and "target", so they are destroyed
        // along with the listed objects.
        foreach (GameObject go in objects.Concat(new[] { "box", "wall", "target" }.SelectMany(GameObject.FindGameObjectsWithTag)))
            UnityEngine.Object.Destroy(go);
    }

    GameObject New(string name, string tag = "Untagged", bool active = true)
    {
        // An object made inactive gives its components no Awake until it is activated, which keeps
        // prefab scripts asleep.
        GameObject go = new GameObject(name) { tag = tag };
        go.SetActive(active);
        objects.Add(go);
        return go;
    }

    T Make<T>(string name) where T : Component, new() => New(name).AddComponent<T>();

    // A prefab: a template outside the scene, with a box collider of the given size.
    GameObject Prefab(string name, string tag, Vector3 size, bool trigger)
    {
        // Prefabs start inactive, so the scene lookups and the frame loop skip them, and only
        // their clones take part.
        GameObject go = New(name, tag, false);
        Collider collider = go.AddComponent<Collider>();
        collider.size = size;
        collider.isTrigger = trigger;
        // Only solid pieces get a mesh and a UVMapping, and the trigger gets neither.
        if (!trigger)
        {
            go.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[24] };
            go.AddComponent<UVMapping>();
        }
        return go;
    }

    // Gives each unset UI field of a script its own object, named as the field.
    void Wire(MonoBehaviour script)
    {
        // Only public instance fields declared on the script's own class are filled, and fields of
        // other types stay null.
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            // Fields that are already set are kept, so the Box, Wall and Target prefabs that Build
            // assigns before calling Wire stay in place.
            if (f.GetValue(script) != null)
                continue;
            if (f.FieldType == typeof(Text))
                f.SetValue(script, Make<Text>(f.Name));
            else if (f.FieldType == typeof(Toggle))
            {
                Toggle toggle = Make<Toggle>(f.Name);
                // Every toggle starts switched on.
                toggle.isOn = true;
                f.SetValue(script, toggle);
            }
            else if (f.FieldType == typeof(SettingsPopup))
                f.SetValue(script, Make<SettingsPopup>(f.Name));
            else if (f.FieldType == typeof(Sprite))
                f.SetValue(script, new Sprite { name = f.Name });
            else if (f.FieldType == typeof(GameObject))
                f.SetValue(script, Make<Image>(f.Name).gameObject);
        }
    }

    void Build(int level)
    {
        // Settings.control is set when Settings is added, which is before any other script starts;
        // the level is written before the first frame runs any Start.
        Make<Settings>("Settings").SelectedLevel = level;
        camera = Make<Camera>("Main Camera");
        Make<Light>("Directional light");

        GameObject player = New("Player", "Player");
        player.AddComponent<CharacterController>();
        move = player.AddComponent<LevelMove>();
        move._animator = player.AddComponent<Animator>();
        // Each sound gets its own AudioSource, whose clip is the field's name, so its play and
        // stop lines name the field.
        move.SoundMoveBox = Sound(player, nameof(move.SoundMoveBox));
        move.SoundLevelCompleted = Sound(player, nameof(move.SoundLevelCompleted));
        move.SoundEnterLevel = Sound(player, nameof(move.SoundEnterLevel));
        move.LevelMusic = Sound(player, nameof(move.LevelMusic));

        control = Make<LevelControl>("LevelControl");
        control.Box = Prefab("Box", "box", new Vector3(2, 2, 2), false);
        control.Wall = Prefab("Wall", "wall", new Vector3(2, 2, 2), false);
        // The target is a trigger that is narrower than a box, with a LevelTarget script that
        // receives its enter and exit messages.
        control.Target = Prefab("Target", "target", new Vector3(1, 2, 1), true);
        control.Target.AddComponent<LevelTarget>();
        // Wire runs after the prefabs are assigned so that it leaves those fields alone.
        Wire(control);
        ui = Make<UI_Level>("UI_Level");
        Wire(ui);
        // Screen finds this image by name to read the star sprite.
        Make<Image>("StarsImage");
    }

    static AudioSource Sound(GameObject player, string clip)
    {
        AudioSource source = player.AddComponent<AudioSource>();
        source.clip = clip;
        return source;
    }

    // Runs frames until the worker and the pushed box rest and no coroutine waits, nor waited when
    // the last frame began, so that the texts show what the last coroutine step changed.
    public void Settle()
    {
        // For example, a coroutine that resumes and finishes in one frame leaves none waiting
        // afterwards, but waited was 1 when that frame began, so one more frame runs and the texts
        // it set are shown.
        int frames = 0, waited;
        do
        {
            waited = PlayerLoop.waitingCoroutines;
            PlayerLoop.RunFrame();
        }
        // Stops after 100000 frames at most; && binds tighter than ||, so the box is checked only
        // while move.boxmove is set and the box object still exists.
        while (++frames < 100000 && (waited > 0 || PlayerLoop.waitingCoroutines > 0 || move.transform.position != move.pos
            || move.boxmove && move.boxobject != null && move.boxobject.transform.position != move.boxpos));
    }

    // A key name is pressed for one frame, a public method of LevelControl or UI_Level is a
    // button click, and a toggle's field name flips it. False for an unknown command.
    public bool Command(string line)
    {
        // Only exact KeyCode names count as keys, so "U" is pressed but "u" is looked up as a
        // method.
        if (keys.Contains(line))
        {
            Input.PressKey(Enum.Parse<KeyCode>(line));
            return true;
        }
        if (toggles.TryGetValue(line, out string handler))
        {
            // The toggle's name must also be a public field of LevelControl holding a Toggle.
            Toggle toggle = (Toggle)typeof(LevelControl).GetField(line).GetValue(control);
            toggle.isOn = !toggle.isOn;
            line = handler;
        }
        // LevelControl is searched before UI_Level, so a method name that both declare runs only
        // on LevelControl.
        foreach (MonoBehaviour script in new MonoBehaviour[] { control, ui })
        {
            // Only public, parameterless instance methods declared on the class itself count as
            // buttons.
            MethodInfo method = script.GetType().GetMethod(line, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes);
            if (method == null)
                continue;
            try
            {
                method.Invoke(script, null);
            }
            catch (TargetInvocationException e)
            {
                // An exception from the clicked method is printed, and the command still counts as
                // recognised, so frames run afterwards.
                Console.WriteLine(e.InnerException);
            }
            return true;
        }
        Console.WriteLine("Unknown command: " + line);
        return false;
    }

    // The board in the level file's legend, from the scene's walls, boxes, targets and worker.
    public string[] Board()
    {
        GameObject[] walls = GameObject.FindGameObjectsWithTag("wall");
        if (walls.Length == 0)
            return new string[0];
        // Pieces sit 2 units apart, so cells are found by dividing distances by 2; the leftmost
        // wall gives column 0 and the wall with the highest z gives row 0.
        float left = walls.Min(w => w.transform.position.x), top = walls.Max(w => w.transform.position.z);
        // For example, walls at x 0, 2, 4 and 6 give a width of round(6 / 2) + 1 = 4 columns.
        int width = (int)Math.Round((walls.Max(w => w.transform.position.x) - left) / 2) + 1;
        char[][] rows = Enumerable.Range(0, (int)Math.Round((top - walls.Min(w => w.transform.position.z)) / 2) + 1)
            .Select(_ => new string(' ', width).ToCharArray()).ToArray();
        void Put(Vector3 p, char c, char onTarget)
        {
            char[] row = rows[(int)Math.Round((top - p.z) / 2)];
            int col = (int)Math.Round((p.x - left) / 2);
            // A cell that already shows a target takes the onTarget character, so the order
            // matters: walls, then targets, then boxes, then the worker, which gives '*' for a box
            // on a target and '+' for the worker on one.
            row[col] = row[col] == '.' ? onTarget : c;
        }
        foreach (GameObject w in walls)
            Put(w.transform.position, '#', '#');
        foreach (GameObject t in GameObject.FindGameObjectsWithTag("target"))
            Put(t.transform.position, '.', '.');
        foreach (GameObject b in GameObject.FindGameObjectsWithTag("box"))
            Put(b.transform.position, '$', '*');
        Put(move.transform.position, '@', '+');
        // Trailing spaces are trimmed from each row, and empty cells inside a row stay as spaces.
        return rows.Select(r => new string(r).TrimEnd()).ToArray();
    }

    public string Screen()
    {
        // The status line comes after the board rows and reads the current text of the UI fields.
        List<string> lines = new List<string>(Board())
        {
            $"{ui.Title.text}  steps {ui.StepsText.text}  targets {ui.CompletedCountText.text}  coins {control.CoinText.text}  camera {(camera.orthographic ? "2D" : "3D")}"
        };
        // Popups are looked up on UI_Level by field name, and only those whose object is active
        // are printed.
        foreach (var popup in popupTexts.Where(p => ((SettingsPopup)typeof(UI_Level).GetField(p.Key).GetValue(ui)).gameObject.activeSelf))
        {
            IEnumerable<string> texts = popup.Value.Select(f => ((Text)typeof(UI_Level).GetField(f).GetValue(ui)).text);
            if (popup.Key == "Msg_LevelCompleted")
                texts = texts.Append(GameObject.Find("StarsImage").GetComponent<Image>().sprite?.name).Append(ui.DiamondPlusOne.activeSelf ? "+1" : "");
            // Empty or null texts are left out, so a popup with no texts prints only its name.
            lines.Add($"[{popup.Key}] " + string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t))));
        }
        return string.Join("\n", lines);
    }
}
