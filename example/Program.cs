// The start: does the engine's part of loading the game. Unity would build each scene and prefab from
// its asset files; here each is built in code with just the objects, names, tags and wiring that the
// scripts look up. Sprites, textures and clips are blank placeholders. Commands come one a line on
// standard input; after each, one line says what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using EZCameraShake;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds every scene and prefab in code, then drives the game from typed commands, each of which
/// runs Host frames and returns a one-line summary of what the active scene shows. Load must run
/// first: it resets the host, registers resources and prefabs, and queues the main menu, which the
/// first frame builds. A scene builder runs inside the frame that loads it, before that frame's
/// Start calls, so every field it wires is set when the scripts start. Do turns a command into
/// input and frames, Click plays the pointer sequence a button needs, and Screen reads the state
/// back through the names and tags the builders gave.
/// </summary>
public static class Game
{
    const float AxeOffset = 0.6f; // GameController.axeOffset: the blade sits this far above the axe's root
    static GameObject axe, hitParticles, winParticles, axeIcon;
    static readonly Sprite unlocked = new Sprite { name = "unlocked" }, locked = new Sprite { name = "locked" };
    /// <summary>
    /// The camera whose targets were last printed; Screen lists targets again only when Camera.main
    /// is some other object.
    /// </summary>
    static Camera shownCamera;

    public static void Main()
    {
        Load();
        Console.WriteLine(Screen());
        // Stops at end of input or once a script has quit the application; blank lines run nothing
        // and print nothing.
        for (string line; !Host.quit && (line = Console.ReadLine()) != null;)
            if (line.Trim() != "") Console.WriteLine(Do(line));
    }

    /// <summary>Registers the build list, prefabs and resources, and opens the main menu.</summary>
    public static void Load()
    {
        // Reset empties the build list, objects, prefs and resources, so Load can run again on a
        // clean host; shownCamera is cleared with it so the first level lists its targets.
        Host.Reset();
        shownCamera = null;
        for (int i = 0; i < 10; i++)
        {
            // Sprites named after their digit let Screen read a number back from the shown images,
            // so sprites 1 then 2 print as 12.
            Resources.Add("Score/" + i, new Sprite { name = "" + i });
            Resources.Add("ConTin/" + i, new Sprite { name = "" + i });
        }
        var contin = Make("Contin");
        contin.AddComponent<Des>();
        foreach (var name in new[] { "Time", "Time2", "ConTin" }) Make(name, contin.transform).AddComponent<Image>();
        // Host.Prefab takes an original out of the scene's object list, so the scene load queued
        // below does not destroy it and Find and tag searches never see it; without Prefab these
        // objects would die at the first load.
        Resources.Add("Contin", Host.Prefab(contin));
        hitParticles = Make("HitParticles");
        hitParticles.AddComponent<DestroySelf>().lifeline = 1f;
        Host.Prefab(hitParticles);
        winParticles = Make("WinParticles");
        winParticles.AddComponent<AudioSource>();
        Host.Prefab(winParticles);
        axeIcon = Make("AxeIcon");
        axeIcon.AddComponent<Image>();
        Host.Prefab(axeIcon);
        // Axe builds a live hierarchy; Prefab then removes the root and every child from the scene
        // alike.
        axe = Host.Prefab(Axe());
        Host.AddScene("MainMenu", MainMenuScene);
        Host.AddScene("LevelSelection", LevelSelectionScene);
        // Build indices: MainMenu 0, LevelSelection 1, level n at n + 1; every level shares one
        // builder, which reads the scene's own name to choose boss or targets.
        for (int n = 1; n <= 50; n++) Host.AddScene("" + n, LevelScene);
        // LoadScene only queues the index; the Frame after it builds the menu and runs its first
        // Start and Update.
        SceneManager.LoadScene("MainMenu");
        Host.Frame();
    }

    /// <summary>Runs one typed command: tap X Y, click PATH, key NAME or wait SECONDS.</summary>
    public static string Do(string line)
    {
        // Extra spaces are dropped, so "tap  10 20" gives the same words as "tap 10 20".
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Invariant culture makes a dot the decimal point whatever the machine's locale, so wait
        // 0.5 parses the same everywhere.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "tap":
                // The press counts only in the frame that follows, since Frame clears input after
                // the scripts' Update.
                Input.Tap(Number(1), Number(2));
                Host.Frame();
                break;
            case "key":
                // Names match KeyCode without regard to case, so key escape presses Escape.
                Input.Press(Enum.Parse<KeyCode>(words[1], true));
                Host.Frame();
                break;
            case "click":
                // Click runs its own frame; when the path finds nothing, no frame runs at all.
                if (!Click(words[1])) return "no button " + words[1];
                break;
            case "wait":
                // The frame count is the time over the fixed 0.02-second step, rounded: wait 1
                // runs 50 frames, wait 0.5 runs 25, and the loop stops early once the application
                // quits.
                for (int i = 0; i < Math.Round(Number(1) / Time.deltaTime) && !Host.quit; i++) Host.Frame();
                break;
            default:
                return "commands: tap X Y | click PATH | key NAME | wait SECONDS";
        }
        // A scene load queued during a command takes effect only at the start of a frame, so
        // without this frame Screen would still describe the old scene after a click that changes
        // scenes.
        if (!Host.quit) Host.Frame();
        return Screen();
    }

    /// <summary>The pointer enters the object, the mouse goes down for a frame, its button clicks, the pointer leaves.</summary>
    static bool Click(string path)
    {
        var parts = path.Split('/');
        // The first name is searched among the scene's live objects, the rest only among named
        // children in turn, so LosePanel/Retry resolves even while Retry is inactive.
        var target = GameObject.Find(parts[0])?.transform;
        foreach (var part in parts.Skip(1)) target = target?.Find(part);
        if (target == null) return false;
        var pointer = new PointerEventData();
        // Enter reaches handlers on the target and then on each of its parents, nearest first.
        foreach (var handler in target.GetComponentsInParent<IPointerEnterHandler>()) handler.OnPointerEnter(pointer);
        // Pressing at the current pointer position leaves mousePosition where the last tap put it
        // while scripts see the button go down this frame.
        Input.Tap(Input.mousePosition.x, Input.mousePosition.y);
        Host.Frame();
        var button = target.GetComponentInParent<Button>();
        // The button is checked after the frame, since that frame's scripts may have deactivated
        // or disabled it; a path to an object with no usable button still returns true and only
        // the pointer events happen.
        if (target.gameObject.activeInHierarchy && button != null && button.enabled && button.interactable) button.onClick.Invoke();
        foreach (var handler in target.GetComponentsInParent<IPointerExitHandler>()) handler.OnPointerExit(pointer);
        return true;
    }

    /// <summary>The screen pixel where an object shows.</summary>
    public static (int x, int y) ScreenOf(GameObject g)
    {
        // The object's world position is projected by the main camera and rounded to whole pixels,
        // numbers a tap command can send straight back.
        var p = Camera.main.WorldToScreenPoint(g.transform.position);
        return ((int)Math.Round(p.x), (int)Math.Round(p.y));
    }

    public static string Screen()
    {
        if (Host.quit) return "quit";
        string scene = SceneManager.GetActiveScene().name, text;
        // PlayerPrefs Source reads 0 until set, so a fresh run reports sound on; on level
        // selection a level counts as open when its button is interactable, listed in allLevels
        // order.
        if (scene == "MainMenu")
            text = "MainMenu | sound " + (PlayerPrefs.GetInt("Source") == 0 ? "on" : "off") + ", Music icon " + GameObject.Find("Music").GetComponent<Image>().color;
        else if (scene == "LevelSelection")
            text = "LevelSelection | open: " + string.Join(" ", GameObject.Find("LSCanvas").GetComponent<LSCanvas>().allLevels
                .Where(b => b.GetComponent<Button>().interactable).Select(b => b.name));
        else
        {
            // Any other scene is a numbered level, built by LevelScene with this ButtonCanvas; the
            // lost list names every active descendant of LosePanel, so Retry appears only once it
            // is activated.
            var canvas = GameObject.Find("ButtonCanvas").GetComponent<ButtonCanvas>();
            // Joins the sprite names of a parent's active children in child order; a child with no
            // sprite shows as ?.
            string Digits(GameObject parent) => string.Concat(Enumerable.Range(0, parent.transform.childCount)
                .Select(i => parent.transform.GetChild(i)).Where(t => t.gameObject.activeSelf)
                .Select(t => t.GetComponent<Image>().sprite?.name ?? "?"));
            // PadLeft(1, '-') turns an empty best score, when no BestScore digit is active, into a
            // single dash.
            text = canvas.levelNumber.text + "| score " + Digits(canvas.ScoreBoard) + " | best " + Digits(canvas.bestScoreText).PadLeft(1, '-')
                + " | axes " + canvas.axes;
            // The slider starts hidden in every level, so this part shows only once a script
            // activates it.
            if (canvas.bossSlider.gameObject.activeSelf) text += " | boss " + canvas.bossSlider.value;
            // The InGame/Image badge counts only when it is active and not fully transparent.
            var badge = canvas.transform.Find("InGame").Find("Image").GetComponent<Image>();
            if (badge.gameObject.activeSelf && badge.color.a > 0f) text += " | streak badge";
            if (canvas.losePanel.activeSelf)
                text += " | lost: " + string.Join(" ", canvas.losePanel.transform.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name));
            // Each level build makes a new Main Camera, so the target positions print after a
            // level loads and are not repeated on later commands in that level.
            if (Camera.main != shownCamera)
                text += " | targets: " + string.Join(", ", new[] { "Target", "Boss", "Danger", "Wood" }
                    .SelectMany(GameObject.FindGameObjectsWithTag).Select(g => g.tag + " " + ScreenOf(g)));
            shownCamera = Camera.main;
        }
        return text;
    }

    static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        // The parent is set before the position: the parent setter keeps the world position, and
        // localPosition then places x, y, z relative to the parent; in the other order the
        // coordinates would end up shifted by the parent's position.
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    /// <summary>
    /// A null onClick leaves the button with no listener, as the level-selection buttons are built.
    /// </summary>
    static GameObject ButtonObject(string name, Transform parent, Action onClick)
    {
        var g = Make(name, parent);
        g.AddComponent<Image>();
        var button = g.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return g;
    }

    /// <summary>Root; child 0 the axe with its chain of parts; child 1 the blade that meets what lies under the tap.</summary>
    static GameObject Axe()
    {
        var root = Make("Axe", tag: "Player");
        var body = Make("Body", root.transform, tag: "Player");
        var controller = body.AddComponent<AxeController>();
        // Without gravity the host moves the body only by the velocity a script gives it.
        body.AddComponent<Rigidbody>().useGravity = false;
        body.AddComponent<AudioSource>();
        // Head, Handle and Fire form a chain of parts under Body; Fire starts inactive.
        Make("Fire", Make("Handle", Make("Head", body.transform).transform).transform).SetActive(false);
        // Host's physics sends contact messages only to scripts on an object whose own rigidbody
        // moved and whose own box overlaps, so the collider-less Body never gets one; the blade
        // carries its own Rigidbody, BoxCollider and a BladeProxy holding the controller.
        var blade = Make("Blade", root.transform, y: AxeOffset, tag: "Player");
        // When the prefab is copied, references inside the hierarchy are remapped, so each copy's
        // proxy points at that copy's controller, while hitParticles, outside it, stays one shared
        // original.
        blade.AddComponent<BladeProxy>().script = controller;
        blade.AddComponent<Rigidbody>().useGravity = false;
        blade.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
        // One half-second clip fills every sound array and both swing slots.
        var clips = new[] { new AudioClip { name = "hit", length = 0.5f } };
        controller.wallHitSound = controller.woodHitSound = controller.targetHitSound = controller.dangerHitSound = clips;
        controller.swing = controller.fireSwing = clips[0];
        controller.postHitTex = controller.postHitDangerTex = new Texture();
        controller.woodParticles = controller.wallParticles = controller.targetParticles = controller.bossParticle = hitParticles;
        return root;
    }

    static void MainMenuScene()
    {
        var canvas = Make("MainMenu");
        var menu = canvas.AddComponent<MainMenu>();
        // Button names are what click paths use, as in click Play or click MainMenu/Music.
        ButtonObject("Play", canvas.transform, menu.Play);
        ButtonObject("Music", canvas.transform, menu.Source);
        ButtonObject("Levels", canvas.transform, menu.LevelOnClick);
    }

    static void LevelSelectionScene()
    {
        var canvas = Make("LSCanvas");
        var selection = canvas.AddComponent<LSCanvas>();
        selection.unlocked = unlocked;
        selection.locked = locked;
        // allLevels keeps levels 1 to 50 in order, the order the level-selection summary lists
        // them in.
        selection.allLevels = Enumerable.Range(1, 50).Select(n =>
        {
            var button = ButtonObject("" + n, canvas.transform, null);
            Make("Digit", button.transform).AddComponent<Image>();
            Make("Digit2", button.transform).AddComponent<Image>();
            Make("Label", button.transform).AddComponent<Text>().text = "" + n;
            // Called during the build, after the Digit, Digit2 and Label children exist and before
            // any script's Start.
            button.AddComponent<LevelNumber>().LevelLoadFunction();
            return button;
        }).ToArray();
    }

    /// <summary>Camera, GameController, the in-game canvas, a wall, and targets or, every fifth level, a boss.</summary>
    static void LevelScene()
    {
        // Tagged MainCamera at z = -3, in front of the targets at z = 0 and the wall at z = 3.
        var camera = Make("Main Camera", z: -3f, tag: "MainCamera");
        camera.AddComponent<Camera>();
        // CameraShaker sets its static Instance in Start, so the shaker is reachable from the
        // level's first frame on.
        camera.AddComponent<CameraShaker>();
        Make("GameController", tag: "GameController").AddComponent<GameController>().axe = axe;
        var canvasObject = Make("ButtonCanvas", tag: "ButtonCanvas");
        var canvas = canvasObject.AddComponent<ButtonCanvas>();
        var inGame = Make("InGame", canvasObject.transform);
        // Click paths reach these as InGame/Restart, InGame/Return and InGame/PlayVideo.
        ButtonObject("Restart", inGame.transform, canvas.Restart).AddComponent<UIMask>();
        ButtonObject("Return", inGame.transform, canvas.Return).AddComponent<UIMask>();
        ButtonObject("PlayVideo", inGame.transform, canvas.PlayVedio).AddComponent<UIMask>();
        Make("Image", inGame.transform).AddComponent<Image>().gameObject.SetActive(false);
        var lose = Make("LosePanel", canvasObject.transform);
        Make("WatchAdCircle", lose.transform).AddComponent<Image>();
        // Retry starts hidden inside the lose panel, so the lost list omits it until a script
        // shows it.
        ButtonObject("Retry", lose.transform, canvas.FailRestart).SetActive(false);
        var adBar = Make("AdBar", lose.transform);
        adBar.AddComponent<Image>();
        ButtonObject("WatchAdBtn", adBar.transform, canvas.OnshowVedio);
        var board = Make("ScoreBoard", canvasObject.transform);
        foreach (var name in new[] { "Score", "Score1", "Score2", "Score3", "Score4" }) Make(name, board.transform).AddComponent<Image>();
        var best = Make("BestScore", canvasObject.transform);
        for (int i = 0; i < 5; i++) Make("Digit" + i, best.transform).AddComponent<Image>();
        var axes = Make("Axes", canvasObject.transform);
        Make("AxeIcon", axes.transform).AddComponent<Image>();
        var slider = Make("BossSlider", canvasObject.transform).AddComponent<Slider>();
        slider.gameObject.SetActive(false);
        canvas.axePrefab = axeIcon;
        canvas.axesParent = axes;
        canvas.disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        canvas.ScoreBoard = board;
        canvas.bestScoreText = best;
        canvas.inGameCanvas = inGame;
        canvas.losePanel = lose;
        canvas.videoAdBar = adBar;
        canvas.bossSlider = slider;
        canvas.levelNumber = Make("Level", canvasObject.transform).AddComponent<Text>();
        canvas.winParticles = winParticles;
        // A 20 by 20 box at z = 3, larger than the whole target layout, behind everything else.
        var wall = Make("Wall", z: 3f, tag: "Wall");
        wall.transform.localScale = new Vector3(20f, 20f, 1f);
        wall.AddComponent<BoxCollider>();

        // LoadPending sets the active scene before calling its builder, so this name is the level
        // number: levels 5, 10, up to 50 get the boss.
        if (int.Parse(SceneManager.GetActiveScene().name) % 5 == 0)
        {
            var boss = Make("BossParent", y: 1f, tag: "BossParent");
            var script = boss.AddComponent<BossScript>();
            // The slider's range and value start equal to the boss's health, 5.
            script.health = slider.maxValue = 5f;
            slider.value = script.health;
            script.damage = 1f;
            script.noOfAxeRequired = 5;
            // Piece gives scale 1.2; the boss body is then enlarged to 3 by 3.
            Piece(Make("Body", boss.transform).transform, "Boss", 0f, true).transform.localScale = new Vector3(3f, 3f, 0.5f);
            // Boss levels stop here, with no targets, danger or wood.
            return;
        }
        Group(Make("Target", x: -5f, y: 3f, tag: "TargetParent").transform, 0f);
        var random = Make("RandomTarget", y: 3f, tag: "TargetParent");
        random.AddComponent<RandomTarget>();
        // Four groups at x = i * 2 - 3, that is -3, -1, 1 and 3.
        for (int i = 0; i < 4; i++) Group(random.transform, i * 2f - 3f);
        var moving = Make("Moving", x: -1f, y: -1f, tag: "TargetParent");
        moving.AddComponent<MovementScript>();
        Group(moving.transform, 0f);
        Piece(Make("Body", Make("Danger", x: -5f, y: -3f).transform).transform, "Danger", 0f, true);
        // The board is a trigger without a rigidbody, so it never moves or starts contacts itself;
        // only a moving blade's box meeting it sends a message.
        Make("Board", Make("WoodHolder", x: 5f, y: -3f).transform, tag: "Wood").AddComponent<BoxCollider>().isTrigger = true;
    }

    /// <summary>A body of two pieces: the one to hit, a trigger tagged Target, and a plain one under it.</summary>
    static void Group(Transform group, float x)
    {
        // Body sits at x inside the group; the Target piece at its origin and the plain piece 0.9
        // below.
        var body = Make("Body", group, x).transform;
        Piece(body, "Target", 0f, true);
        // The plain piece is not a trigger, so a blade meeting it gets OnCollisionEnter, while the
        // Target piece gives OnTriggerEnter.
        Piece(body, "Untagged", -0.9f, false).transform.localScale = new Vector3(1.2f, 0.6f, 0.5f);
    }

    static GameObject Piece(Transform body, string tag, float y, bool trigger)
    {
        var piece = Make("Piece", body, y: y, tag: tag);
        piece.transform.localScale = new Vector3(1.2f, 1.2f, 0.5f);
        var rb = piece.AddComponent<Rigidbody>();
        rb.useGravity = false;
        // FreezeAll makes Host's physics skip this rigidbody, so pieces neither move by velocity
        // nor start contacts; only free rigidbodies such as the blade's do.
        rb.constraints = RigidbodyConstraints.FreezeAll;
        piece.AddComponent<BoxCollider>().isTrigger = trigger;
        piece.AddComponent<MeshRenderer>();
        return piece;
    }
}
