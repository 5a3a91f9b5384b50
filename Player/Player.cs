// The start: does the Unity engine's part for the game's scripts and no more. Builds the scene
// that the game's Unity scene holds, runs its frames in real time, about 30 a second, and takes
// the player's typed commands on standard input, one a line (see the README).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Everything here is static and runs on the main thread only, apart from the stdin reader in Main.
/// Do turns each command into entries on the frames queue, Frame plays one entry per engine frame,
/// and Main's loop decides when the next command may start.
/// </summary>
public static class Player
{
    /// <summary>The input of the frames to come, one entry a frame.</summary>
    public static readonly Queue<Action> frames = new Queue<Action>();
    /// <summary>
    /// Started when the class is first used. Main measures each frame's real length with it, and
    /// the "wait" command measures its deadline against it, so both use the same seconds.
    /// </summary>
    static readonly Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Clock seconds before which Main takes no new command. It starts at 0, so commands are taken
    /// at once until a "wait" moves it forward.
    /// </summary>
    static double waitUntil;

    public static void Main(string[] args)
    {
        // Loaded before BuildScene, so the saved values are already in place when the scene's
        // objects are activated.
        PlayerPrefs.Load(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "canvas-player-prefs.txt"));
        // The first argument, if given, becomes the ChunkNetwork's url; otherwise a server on
        // local port 8080 is assumed.
        BuildScene(args.Length > 0 ? args[0] : "http://localhost:8080/");
        var commands = new BlockingCollection<string>();
        // Console.ReadLine blocks, so it runs on its own thread and the frame loop never waits for
        // typing. As a background thread it does not keep the process alive once the loop ends.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            // End of input counts as a quit, so a script piped into the player stops by itself
            // when its last line has been read.
            commands.Add("quit");
        }) { IsBackground = true }.Start();
        // The previous frame's clock time. Each frame is given the real time since then, not a
        // fixed 1/30 s.
        double last = clock.Elapsed.TotalSeconds;
        while (!EngineLoop.quit)
        {
            // A command starts only after every input frame queued by the previous command has
            // played and any wait has run out, and at most one starts per frame. For example,
            // "drag 30 0" queues three frames, so the next command is taken no sooner than the
            // fourth.
            if (frames.Count == 0 && clock.Elapsed.TotalSeconds >= waitUntil && commands.TryTake(out var command)) Do(command);
            // The pause gives about 30 frames a second. The frame length passed on is measured
            // rather than assumed, so engine time follows the wall clock even when a frame's work
            // runs long.
            Thread.Sleep(33);
            double now = clock.Elapsed.TotalSeconds;
            Frame((float)(now - last));
            last = now;
        }
    }

    /// <summary>Runs one frame with the next queued input.</summary>
    public static void Frame(float seconds)
    {
        // One queued input per frame, applied before EngineLoop.Frame so that this frame's Update
        // sees the touches, keys or GUI tap it sets. EngineLoop clears them again at the frame's
        // end.
        if (frames.Count > 0) frames.Dequeue()();
        EngineLoop.Frame(seconds);
    }

    /// <summary>Takes one command; the touches and keys it makes are queued for the next frames.</summary>
    public static void Do(string command)
    {
        // Splitting with empty entries removed lets extra spaces pass. A blank line gives an empty
        // array, so FirstOrDefault yields null and reaches case null.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
        switch (words.FirstOrDefault())
        {
            case "drag":
                // Three frames: down at the centre, one move by the whole delta, then up. Began
                // and Ended carry a zero delta so that only the Moved frame shifts the camera. For
                // example, "drag 30 -20" moves the finger from the centre to centre + (30, -20) in
                // one step.
                var delta = new Vector2(Number(words[1]), Number(words[2]));
                Touches((centre, Vector2.zero, TouchPhase.Began));
                Touches((centre + delta, delta, TouchPhase.Moved));
                Touches((centre + delta, Vector2.zero, TouchPhase.Ended));
                break;
            case "pinch":
                // Two fingers start 100 px either side of the centre, 200 px apart, and each moves
                // outward by 100 × (factor − 1). "pinch 2" takes them to ±200 (400 apart), so
                // CameraController scales orthographicSize by 200/400 = 0.5. "pinch 0.5" brings
                // them to ±50, so the size doubles.
                var apart = new Vector2(100, 0);
                var moved = apart * (Number(words[1]) - 1);
                Touches((centre - apart, Vector2.zero, TouchPhase.Began), (centre + apart, Vector2.zero, TouchPhase.Began));
                // Each finger's delta is set so that position − deltaPosition gives its starting
                // point, which is how CameraController works out the previous distance.
                Touches((centre - apart - moved, Vector2.zero - moved, TouchPhase.Moved), (centre + apart + moved, moved, TouchPhase.Moved));
                Touches((centre - apart - moved, Vector2.zero, TouchPhase.Ended), (centre + apart + moved, Vector2.zero, TouchPhase.Ended));
                break;
            case "tap":
                // The name is cut from the trimmed raw command rather than taken from words, so
                // button names that contain spaces still match.
                string name = command.Trim().Substring(3).Trim();
                // A uGUI Button is clicked at once through its onClick, between frames. Only a
                // name not found among the buttons falls through to the GUI labels drawn in the
                // last frame's OnGUI; those are tapped through guiTap in the next frame.
                var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
                if (button != null) button.onClick.Invoke();
                else if (EngineLoop.guiLabels.Contains(name)) frames.Enqueue(() => EngineLoop.guiTap = name);
                else Console.WriteLine("No active button " + name);
                break;
            case "back":
                // The Escape key is down for exactly one frame, which is what Input.GetKeyDown in
                // AndroidBackKeyHandler reacts to.
                frames.Enqueue(() => EngineLoop.keys.Add(KeyCode.Escape));
                break;
            case "pause":
            case "resume":
                // OnApplicationPause(true) or (false) goes out immediately to every live
                // behaviour, not through the frame queue.
                EngineLoop.Pause(words[0] == "pause");
                break;
            case "wait":
                // Frames keep running during the wait; only new commands are held back. "wait 2.5"
                // holds them for 2.5 seconds of clock time.
                waitUntil = clock.Elapsed.TotalSeconds + Number(words[1]);
                break;
            case "look":
                Look();
                break;
            case "quit":
                // This sets EngineLoop.quit. Main still sleeps and runs one more frame before its
                // loop condition ends the program.
                Application.Quit();
                break;
            case null:
                break;
            default:
                Console.WriteLine("Unknown command " + command);
                break;
        }
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same whatever the machine's locale is.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// Each call queues one frame. At that frame the listed fingers become the whole touches array,
    /// in the order given, so index 0 is the first finger.
    /// </summary>
    static void Touches(params (Vector2 position, Vector2 delta, TouchPhase phase)[] fingers) =>
        frames.Enqueue(() => EngineLoop.touches = fingers.Select(f => new Touch { position = f.position, deltaPosition = f.delta, phase = f.phase }).ToArray());

    /// <summary>Prints what the screen shows.</summary>
    static void Look()
    {
        // Newlines are replaced so that each Text prints on a single line.
        foreach (var text in Object.FindObjectsOfType<Text>()) Console.WriteLine($"{text.name}: {text.text.Replace("\n", " ")}");
        // The uGUI button names and the IMGUI labels from the last frame are listed together,
        // since "tap" accepts either.
        Console.WriteLine("Buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Select(b => b.name).Concat(EngineLoop.guiLabels)));
        foreach (var animator in Object.FindObjectsOfType<Animator>()) Console.WriteLine($"{animator.name} animator: {animator.state}");
        var crosshair = Object.FindObjectOfType<Crosshair>().GetComponent<SpriteRenderer>();
        // The camera's x and y are the world point at the screen's centre. Chunks map one world
        // unit to one pixel, so flooring gives the crosshair's pixel.
        var centre = Camera.main.transform.localPosition;
        int x = Mathf.FloorToInt(centre.x), y = Mathf.FloorToInt(centre.y);
        Console.WriteLine($"Crosshair: pixel ({x}, {y}), colour {PaletteIndex(crosshair.color)}" + (crosshair.enabled ? "" : ", hidden"));
        // EngineLoop.Frame resets GL.lines at the start of every frame, so this is the count drawn
        // during the last frame.
        Console.WriteLine("Grid lines: " + GL.lines);
        // An 11 × 11 pixel map around the centre, printed from the top row down because y grows
        // upward. A pixel with no chunk, or with a chunk whose texture is not yet made, prints
        // '.'.
        for (int row = y + 5; row >= y - 5; row--)
        {
            string line = "";
            for (int column = x - 5; column <= x + 5; column++)
            {
                var chunk = CanvasChunk.GetChunkAndPixel(column, row, out int cx, out int cy);
                line += chunk && chunk.texture != null ? PaletteIndex(chunk.texture.GetPixel(cx, cy)) : '.';
            }
            Console.WriteLine(line);
        }
    }

    /// <summary>
    /// The palette index of a colour, one character each. Indexes 0–9 print as digits and 10 onward
    /// as letters, so index 12 prints 'c'. A colour that does not exactly equal a palette entry
    /// prints '?'.
    /// </summary>
    static char PaletteIndex(Color color)
    {
        int index = Array.IndexOf(Palette.Instance.paletteColors, color);
        return index < 0 ? '?' : "0123456789abcdefghij"[index];
    }

    /// <summary>
    /// Builds the game's scene, with the field values and button listeners that its Unity scene
    /// holds, then starts it. The objects are built inactive and activated once their fields are
    /// set, as Unity does.
    /// </summary>
    public static void BuildScene(string url)
    {
        // Each object with no parent is made inactive and everything else hangs beneath one, so no
        // component is enabled while its fields are still empty. The roots are switched on
        // together at the end.
        var timer = Make("Timer", null, null, typeof(Timer));
        var backKey = Make("BackKey", null, null, typeof(AndroidBackKeyHandler));
        var mainCamera = Make("Main Camera", null, null, typeof(Camera), typeof(Grid), typeof(CameraController));
        mainCamera.GetComponent<Camera>().orthographicSize = 40;
        // The camera starts over world point (50, 50); z −10 keeps it in front of the chunk
        // sprites, which sit at z 0.
        mainCamera.transform.localPosition = new Vector3(50, 50, -10);
        var chunks = Make("Chunks", null, null, typeof(ChunkNetwork));
        // The url and the Grid's references are set while Chunks and the camera are still
        // inactive.
        chunks.GetComponent<ChunkNetwork>().url = url;
        mainCamera.GetComponent<Grid>().chunksRoot = chunks.GetComponent<ChunkNetwork>();
        mainCamera.GetComponent<Grid>().material = new Material();
        var crosshair = Make("Crosshair", null, null, typeof(SpriteRenderer), typeof(Crosshair));
        Make("CrosshairRing", crosshair, null);

        var canvas = Make("Canvas", null, new Rect(0, 0, 1080, 1920));
        var hud = Make("HUD", canvas, new Rect(0, 0, 1080, 1920), typeof(Animator), typeof(HUD));
        hud.GetComponent<HUD>().confirmButton = Make("ConfirmButton", hud, new Rect(0, -600, 240, 240), typeof(Image), typeof(Button)).GetComponent<Button>();

        var palette = Make("Palette", canvas, new Rect(0, -860, 1080, 200), typeof(Palette)).GetComponent<Palette>();
        palette.scrollView = Make("ScrollView", palette.gameObject, new Rect(0, 0, 1080, 200));
        palette.paletteHolder = Make("Content", palette.scrollView, new Rect(0, 0, 1080, 200)).transform;
        palette.paletteItemTemplate = Make("PaletteItem", palette.paletteHolder.gameObject, new Rect(0, 0, 120, 120), typeof(Image), typeof(Button));
        // The item template is itself kept inactive.
        palette.paletteItemTemplate.SetActive(false);

        var timerHud = Make("TimerHUD", canvas, new Rect(0, 700, 400, 200), typeof(TimerHUD));
        timerHud.GetComponent<TimerHUD>().timerText = Make("TimerText", timerHud, new Rect(0, 50, 400, 100), typeof(Text)).GetComponent<Text>();
        // This button belongs to HUD's field but is placed under TimerHUD in the hierarchy.
        hud.GetComponent<HUD>().showAdsButton = Make("ShowAdsButton", timerHud, new Rect(0, -50, 400, 100), typeof(Image), typeof(Button)).GetComponent<Button>();

        var toast = Make("Toast", canvas, new Rect(0, 400, 800, 150), typeof(Animator), typeof(Toast)).GetComponent<Toast>();
        toast.MessageObject = Make("Message", toast.gameObject, new Rect(0, 0, 800, 150), typeof(Text)).GetComponent<Text>();
        toast.BgImage = Make("Background", toast.gameObject, new Rect(0, 0, 800, 150), typeof(Image)).GetComponent<Image>();
        toast.BgImage.gameObject.SetActive(false);
        toast.toastTypes = new[]
        {
            new Toast.ToastTypesInfo { TypeName = "Warning", bgColor = new Color(0.8f, 0.2f, 0.2f), textColor = Color.white },
            new Toast.ToastTypesInfo { TypeName = "Info", bgColor = new Color(0.2f, 0.2f, 0.2f), textColor = Color.white },
        };

        var tips = Make("Tips", canvas, new Rect(0, 0, 600, 200), typeof(TipsHandler));
        Make("Triangle", tips, new Rect(0, 0, 40, 40), typeof(Image));
        Make("TipText", tips, new Rect(0, 0, 600, 200), typeof(Text));

        var settings = Make("Settings", canvas, new Rect(440, 860, 200, 200), typeof(Animator), typeof(SettingsPanel)).GetComponent<SettingsPanel>();
        // The settings panel starts hidden, and so do the buttons parented to it.
        var panel = settings.panel = Make("Panel", settings.gameObject, new Rect(0, -400, 200, 600));
        panel.SetActive(false);
        // Each On/Off pair shares one rect, so the two buttons occupy the same spot, and Swap
        // shows one of them in place of the other.
        settings.Btn_Grid_On = Make("Btn_Grid_On", panel, new Rect(0, 200, 160, 160), typeof(Image), typeof(Button));
        settings.Btn_Grid_Off = Make("Btn_Grid_Off", panel, new Rect(0, 200, 160, 160), typeof(Image), typeof(Button));
        settings.Btn_Sound_On = Make("Btn_Sound_On", panel, new Rect(0, 0, 160, 160), typeof(Image), typeof(Button));
        settings.Btn_Sound_Off = Make("Btn_Sound_Off", panel, new Rect(0, 0, 160, 160), typeof(Image), typeof(Button));
        settings.VisualizationButton = Make("VisualizationButton", settings.gameObject, new Rect(0, -200, 160, 160), typeof(Animator), typeof(Image), typeof(Button));
        // The scene's button listeners are added here in code, one OnTap or Swap per button.
        OnTap(Make("SettingsButton", settings.gameObject, new Rect(0, 0, 160, 160), typeof(Image), typeof(Button)), settings.TogglePanelSettings);
        OnTap(Make("RateUs", panel, new Rect(0, -100, 160, 160), typeof(Image), typeof(Button)), settings.RateUs);
        OnTap(Make("FacebookLike", panel, new Rect(0, -200, 160, 160), typeof(Image), typeof(Button)), settings.FacebookLike);
        OnTap(settings.VisualizationButton, settings.ToggleVisualization);
        Swap(settings.Btn_Grid_On, settings.Btn_Grid_Off, settings.EnableGrid, settings.DisableGrid);
        Swap(settings.Btn_Sound_On, settings.Btn_Sound_Off, settings.EnableSound, settings.DisableSound);

        Make("Coordinates", canvas, new Rect(0, 900, 400, 80), typeof(Text), typeof(CoordinateDisplay));
        var ads = Make("Ads", null, null, typeof(RewardedVideoManager));
        var art = Make("Art", null, null, typeof(CreatePredefinedArt));
        art.GetComponent<CreatePredefinedArt>().eaicon = new Texture2D(8, 8);

        // Only now do the roots become active, in this order, with every field already filled.
        foreach (var root in new[] { timer, backKey, mainCamera, chunks, crosshair, canvas, ads, art }) root.SetActive(true);
        // Runs after activation, so the RuntimeInitializeOnLoadMethod methods find the scene's
        // objects. Start itself runs on the first Frame.
        EngineLoop.StartScene();
    }

    /// <summary>A new object, inactive when it is a root; a UI object gets a RectTransform placed at the rect's x, y.</summary>
    static GameObject Make(string name, GameObject parent, Rect? rect, params Type[] components)
    {
        // A UI object's rect gives its size through sizeDelta and its local position from x and y;
        // its width and height play no part in the position.
        var gameObject = rect == null ? new GameObject(name) : new GameObject(name, typeof(RectTransform));
        if (rect is Rect r)
        {
            ((RectTransform)gameObject.transform).sizeDelta = new Vector2(r.width, r.height);
            gameObject.transform.localPosition = new Vector3(r.x, r.y, 0);
        }
        // A root is deactivated before its components are added, so none of them is enabled yet. A
        // child stays inactive in the hierarchy because its root is.
        if (parent == null) gameObject.SetActive(false);
        else gameObject.transform.parent = parent.transform;
        foreach (var type in components) gameObject.AddComponent(type);
        return gameObject;
    }

    static void OnTap(GameObject button, UnityAction action) => button.GetComponent<Button>().onClick.AddListener(action);

    /// <summary>Each button of the pair calls its setting and shows the other in its place.</summary>
    static void Swap(GameObject on, GameObject off, UnityAction turnOn, UnityAction turnOff)
    {
        // Each click runs the setting, hides the clicked button and shows its partner. Tapping
        // Btn_Grid_On, for example, calls EnableGrid and leaves Btn_Grid_Off showing in the same
        // spot.
        OnTap(on, () => { turnOn(); on.SetActive(false); off.SetActive(true); });
        OnTap(off, () => { turnOff(); off.SetActive(false); on.SetActive(true); });
    }
}
