// The scenes, as Unity's scene files would hold them: the game's own components with their fields
// joined, buttons wired to their methods with UIButtonMessage, and blank art. Build order as in
// the game: 0 MainMenu, 1 ChooseScene, 2 Tutorial, 3 Titles, 4-7 LevelPack1-4, 8 CreateLevel.
using Holoville.HOTween;
using UnityEngine;

public static class Scenes {
    public static void Register() {
        // MainMenu is registered first, so its presence shows that every scene is already in
        // place.
        if (EngineHost.HasScene("MainMenu")) return;
        EngineHost.AddScene("MainMenu", MainMenu);
        EngineHost.AddScene("ChooseScene", ChooseScene);
        EngineHost.AddScene("Tutorial", Tutorial);
        EngineHost.AddScene("Titles", Titles);
        // Packs 1 to 3 share one builder; only pack 4 adds the wall board and its extra HUD.
        for (int pack = 1; pack <= 3; pack++) EngineHost.AddScene("LevelPack" + pack, () => LevelPack(false));
        EngineHost.AddScene("LevelPack4", () => LevelPack(true));
        EngineHost.AddScene("CreateLevel", CreateLevel);
    }

    static void MainMenu() {
        Make("Settings").AddComponent<Settings>();
        Make("GoogleAnalytics").AddComponent<GoogleAnalytics>();
        GameObject music = Make("MuteMelody");
        music.AddComponent<AudioSource>();
        music.AddComponent<MuteMelody>();
        // The sound checkbox has no receiver or function. SoundControl reaches it only through its
        // SoundCheckbox field.
        Make("SoundControl").AddComponent<SoundControl>().SoundCheckbox = Checkbox("Sound", null, null, null);
        // Clickable gives vk and fb a BoxCollider, so View lists them as buttons.
        Clickable("vk", null).AddComponent<social_control>().vk = true;
        Clickable("fb", null).AddComponent<social_control>().fb = true;
        GameObject rate = Make("ShowRate");
        rate.AddComponent<ShowRate>().rate = Label("RateLabel", rate.transform, "Rate the game!");
        // RateLabel is disabled right after creation, so View leaves it out until a script enables
        // it again.
        rate.GetComponent<ShowRate>().rate.enabled = false;
        // The Rate button sends "Rate" to the ShowRate object, which holds the label.
        Button("Rate", rate.transform, rate, "Rate");
        Make("TestSize").AddComponent<TestSize>();
        UILabel fps = Label("FPS", null, string.Empty);
        // The FPS label starts empty; HUDFPS reaches it through l_fps.
        fps.gameObject.AddComponent<HUDFPS>().l_fps = fps;
    }

    static void ChooseScene() {
        GameObject levels = Make("Levels");
        UIGrid grid = levels.AddComponent<UIGrid>();
        // With five per line, the twenty level buttons made below form four rows of five.
        grid.maxPerLine = 5;
        levels.AddComponent<StretchGrid>();
        GameObject tabs = Make("ParentCheckbox");
        ParentCheckbox parent = tabs.AddComponent<ParentCheckbox>();
        parent.Root = levels;
        for (int pack = 1; pack <= 4; pack++) {
            // All four pack checkboxes share tabs as their radio root, so checking one unchecks
            // the others. Each sends its own OnActivate1 to OnActivate4 to the ParentCheckbox
            // object.
            Checkbox("Pack" + pack, tabs.transform, tabs, "OnActivate" + pack).radioButtonRoot = tabs.transform;
        }
        // The array is sized to match the loop below; both use 20.
        parent.buttons = new Shownumber[20];
        for (int i = 0; i < 20; i++) parent.buttons[i] = LevelButton("Level", levels.transform);
        // The editor button is built like a level button but parented at the scene root, so the
        // UIGrid under Levels does not lay it out with the others.
        Shownumber editorLevel = LevelButton("EditorLevel", null);
        editorLevel.status = 1;
        editorLevel.Number.text = "Editor";
        editorLevel.Number.transform.localScale = new Vector3(120, 30, 1);
        WBUISizeCollider size = editorLevel.gameObject.AddComponent<WBUISizeCollider>();
        size.ColliderTarget = editorLevel.Number.gameObject;
        size.AddX = 10;
        size.AddY = 10;
    }

    static Shownumber LevelButton(string name, Transform parent) {
        GameObject button = Clickable(name, parent);
        button.transform.localScale = new Vector3(68, 68, 1);
        Shownumber shownumber = button.AddComponent<Shownumber>();
        shownumber.Number = Label("Number", button.transform, string.Empty);
        shownumber.Lock = Sprite("Lock", button.transform);
        shownumber.White = Sprite("White", button.transform);
        shownumber.Green = Sprite("Green", button.transform);
        shownumber.Gold = Sprite("Gold", button.transform);
        shownumber.Medal = Sprite("Medal", button.transform);
        // White is the only marker sprite left active, so a fresh button shows as "Level (White)"
        // in View.
        foreach (GameObject mark in new[] { shownumber.Lock, shownumber.Green, shownumber.Gold, shownumber.Medal }) mark.SetActive(false);
        return shownumber;
    }

    static void Tutorial() {
        GameObject control = Make("TutorialControl");
        TutorialControl tutorial = control.AddComponent<TutorialControl>();
        // Each tutorial panel starts inactive. Its skip button's name is also the message it sends
        // to TutorialControl, for example "SkipStory".
        tutorial.Story = TutorialPanel("Story", control, "SkipStory");
        tutorial.Story4 = TutorialPanel("Story4", control, "SkipStory4");
        tutorial.Tutorial1 = TutorialPanel("Tutorial1", control, "SkipTutorial1");
        tutorial.Tutorial2 = TutorialPanel("Tutorial2", control, "SkipTutorial2");
        tutorial.Tutorial3 = TutorialPanel("Tutorial3", control, "SkipTutorial3");
        tutorial.Tutorial4 = TutorialPanel("Tutorial4", control, "SkipTutorial4");
        GameObject table = Make("Pages");
        table.AddComponent<UITable>();
        // The table gets its three child pages before GridTutorial is added.
        for (int i = 1; i <= 3; i++) Make("Page" + i, table.transform);
        table.AddComponent<GridTutorial>();
    }

    static UIPanel TutorialPanel(string name, GameObject control, string skip) {
        // Panel creates the object inactive, so its skip button cannot be found or clicked until a
        // script shows the panel.
        GameObject panel = Panel(name, null);
        Button(skip, panel.transform, control, skip);
        return panel.GetComponent<UIPanel>();
    }

    static void Titles() {
        Label("Titles", null, "Thanks for playing!");
    }

    /// <summary>
    /// A level of packs 1-3, or of pack 4 with the wall board (Grid2) set at the floor's top right
    /// corner.
    /// </summary>
    static void LevelPack(bool pack4) {
        GameObject eye = Make("Camera");
        // At z -100 the camera sits in front of the z 0 plane where the boards and sprites lie.
        eye.transform.position = new Vector3(0, 0, -100);
        Camera camera = eye.AddComponent<Camera>();
        // The floor board is placed at (-350, -350) for packs 1 to 3 and at (-700, -700) for pack
        // 4. Both play boards get GridPos because fitScreen is true.
        GFRectGrid floor = Board("Grid", pack4 ? new Vector3(-700, -700, 0) : new Vector3(-350, -350, 0), true);
        // The wall board exists only in pack 4, at the origin.
        GFRectGrid wall = pack4 ? Board("Grid2", Vector3.zero, true) : null;
        GameObject cubes = Make("ParentCubes");
        GameObject slibes = Make("ParentSlibes");
        GameObject level = Make("Level");
        GameObject stars;
        // Passing level sets every cube prototype's CubePos.Scripts to the level object. stars
        // receives the prefab that Level_GUI copies.
        Prototypes(level, out stars);
        Make("Loading").AddComponent<loading>();

        GameObject hud = Make("HUD");
        UILabel moves = Label("Moves", hud.transform, string.Empty);
        UILabel number = Label("LevelNumber", hud.transform, string.Empty);
        UILabel minMoves = Label("MinMoves", hud.transform, string.Empty);
        UILabel myMinMoves = Label("MyMinMoves", hud.transform, string.Empty);
        UILabel way = Label("Way", hud.transform, string.Empty);
        // The Way label gets a BoxCollider, which makes it clickable and makes View list it among
        // the buttons.
        way.gameObject.AddComponent<BoxCollider>();
        way.gameObject.AddComponent<WayControl>();
        Button("Refresh", hud.transform, level, "OnRefresh");
        Button("Menu", hud.transform, level, "OnChooseScene");
        // The pause checkbox sends OnPressPause to the level object. DisableSprite is then given
        // the PauseBack sprite.
        UICheckbox pause = Checkbox("Pause", hud.transform, level, "OnPressPause");
        pause.gameObject.AddComponent<DisableSprite>().BackPause = Sprite("PauseBack", hud.transform);

        // The win, defeat and rate panels start inactive. Every button on them sends its message
        // to the level object.
        GameObject win = Panel("WinPanel", null);
        Button("Next", win.transform, level, "OnNextLevel");
        // The medal starts inactive inside the win panel and carries the UISprite and TweenScale
        // used to show it.
        GameObject medal = Make("Medal", win.transform, false);
        medal.AddComponent<UISprite>();
        medal.AddComponent<TweenScale>();
        GameObject defeat = Panel("DefPanel", null);
        Button("TryAgain", defeat.transform, level, "OnRefresh");
        GameObject ratePanel = Panel("RatePanel", null);
        Button("RateYes", ratePanel.transform, level, "OnRate");
        Button("RateNo", ratePanel.transform, level, "OnCancelRate");

        GameObject helpObject = Make("Help");
        Help help = helpObject.AddComponent<Help>();
        help.HelpButton = Clickable("Hint", hud.transform);
        help.HelpCount = Label("HintCount", help.HelpButton.transform, string.Empty);
        help.HelpBack = Sprite("HintBack", help.HelpButton.transform).GetComponent<UISprite>();
        help.HelpSign = Sprite("HintSign", help.HelpButton.transform).GetComponent<UISprite>();
        help.DollarToHint = Sprite("HintDollar", help.HelpButton.transform);

        GameObject melody = Make("LevelMelody");
        AudioSource music = melody.AddComponent<AudioSource>();
        melody.AddComponent<LevelMelody>();
        // Both volume tweens are created paused and keep AutoKill(false), so they stay in the
        // tween list after finishing and can be replayed through their ids. The fade down sends
        // MelodyDown to the level object when it completes; RequireReceiver makes a missing
        // handler an error.
        HOTween.To(music, 1f, new TweenParms().Prop("volume", 0f).Id("melody_down").AutoKill(false)
            .OnComplete(level, "MelodyDown", null, SendMessageOptions.RequireReceiver)).Pause();
        // The fade up has no callback. Like the fade down, it does nothing until it is restarted
        // by id.
        HOTween.To(music, 1f, new TweenParms().Prop("volume", 1f).Id("melody_up").AutoKill(false)).Pause();

        // dynamic lets one set of assignments fill either the pack-4 or the plain script, which
        // share field names here. A misspelled field therefore fails only when the scene is built.
        dynamic create = pack4 ? (Component)level.AddComponent<Level_CreatePack4>() : level.AddComponent<Level_Create>();
        create.Grid = floor;
        create.ParentCubes = cubes;
        create.ParentSlibes = slibes;
        dynamic gui = pack4 ? (Component)level.AddComponent<Level_GUIPack4>() : level.AddComponent<Level_GUI>();
        gui.Grid = floor;
        gui.WinPanel = win;
        gui.DefPanel = defeat;
        gui.WinMedal = medal;
        gui.RatePanel = ratePanel;
        gui.prefabStars = stars;
        gui.CheckboxPause = pause;
        gui.LMoves = moves;
        gui.LLevel = number;
        gui.LMinMoves = minMoves;
        gui.LMyMinMoves = myMinMoves;
        gui.LWay = way;
        // Only the pack-4 scripts get the wall board, the camera, the ShortestWay label (hidden at
        // start) and the ShowShortWay button.
        if (pack4) {
            create.Grid2 = wall;
            gui.Grid2 = wall;
            gui.GameCamera = camera;
            UILabel shortest = Label("ShortestWay", hud.transform, string.Empty);
            shortest.gameObject.SetActive(false);
            gui.LShortestWay = shortest;
            gui.ShortestWayButton = Button("ShowShortWay", hud.transform, level, "OnShowShortWay");
        }
    }

    /// <summary>The editor: Grid above y 0, Grid2 between 0 and -300, the palette below.</summary>
    static void CreateLevel() {
        GameObject editor = Make("Editor");
        Create_GUI gui = editor.AddComponent<Create_GUI>();
        // Neither editor board gets GridPos. Grid sits above y 0 and Grid2 starts at -300,
        // matching the palette rule in Program.Boards.
        gui.Grid = Board("Grid", new Vector3(-150, 10, 0), false);
        gui.Grid2 = Board("Grid2", new Vector3(-150, -300, 0), false);
        gui.Grid.size = gui.Grid2.size = new Vector3(150, 150, 1);
        GameObject stars;
        // With no level object, the cubes' CubePos.Scripts stays null. The stars prefab is not
        // used by the editor.
        gui.ParentPrototypes = Prototypes(null, out stars);
        gui.ParentCubes = Make("ParentCubes");
        // Each button's name is also the method it sends to the Editor object.
        foreach (string function in new[] { "Increase", "Decrease", "Save", "ReSave", "ChangeNum", "Clear", "ReCreate" }) {
            Button(function, null, editor, function);
        }
    }

    /// <summary>
    /// The sprites that OT.CreateSprite copies, under the inactive "Prototypes", which it returns,
    /// and the stars and explosion that the level scripts copy.
    /// </summary>
    static Transform Prototypes(GameObject level, out GameObject stars) {
        // Both roots are created inactive, so the originals never show in View and Find cannot
        // reach them.
        Transform root = Make("Prototypes", null, false).transform;
        Transform prefabs = Make("Prefabs", null, false).transform;
        GameObject explosion = Make("Explosion", prefabs);
        stars = Make("Stars", prefabs);
        stars.AddComponent<NcAttachSound>();
        // These names become the prototype names, and Program.Mark tells creature kinds apart by
        // "inverse" and "connected".
        foreach (string name in new[] { "cube", "cube inverse", "cube connected" }) {
            OTAnimatingSprite cube = OTSprite<OTAnimatingSprite>(name, root, "cube", true);
            CubePos pos = cube.gameObject.AddComponent<CubePos>();
            pos.Scripts = level;
            pos.PrefabExplosion = explosion;
            // The eyes and mouth are Orthello children of the cube, so Program.Sprites skips them
            // when drawing boards.
            pos.EyeLeft = OTSprite<OTAnimatingSprite>("EyeLeft", cube.transform, "Untagged", false);
            pos.EyeRight = OTSprite<OTAnimatingSprite>("EyeRight", cube.transform, "Untagged", false);
            pos.Mouth = OTSprite<OTAnimatingSprite>("Mouth", cube.transform, "Untagged", false);
        }
        // Only cubes and walls are made collidable; mines, exits, forces and slibes are not.
        OTSprite<OTSprite>("wall", root, "wall", true);
        OTSprite<OTSprite>("mine", root, "mine", false);
        OTSprite<OTSprite>("escape", root, "escape", false).gameObject.AddComponent<EscapeAnim>();
        // The force gets an arrow child named "right-0", which Mark shows as '>'.
        OTSprite<OTSprite>("right-0", OTSprite<OTSprite>("force", root, "force", false).transform, "Untagged", false);
        OTSprite<OTSprite>("slibe 1", root, "slibe", false);
        OTSprite<OTSprite>("slibe 2", root, "slibe", false);
        return root;
    }

    static T OTSprite<T>(string name, Transform parent, string tag, bool collidable) where T : OTSprite {
        GameObject go = Make(name, parent);
        // Every prototype is scaled to 100 x 100, and the tag is what Program.Mark reads to choose
        // a cell character.
        go.tag = tag;
        go.transform.localScale = new Vector3(100, 100, 1);
        T sprite = go.AddComponent<T>();
        sprite.collidable = collidable;
        return sprite;
    }

    static GFRectGrid Board(string name, Vector3 position, bool fitScreen) {
        GameObject go = Make(name);
        go.transform.position = position;
        GFRectGrid grid = go.AddComponent<GFRectGrid>();
        // Only boards that must fit the screen get GridPos.
        if (fitScreen) go.AddComponent<GridPos>();
        return grid;
    }

    static GameObject Make(string name, Transform parent = null, bool active = true) {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        // The active flag is set after parenting, so an inactive parent still hides an object
        // created active, as with Next under WinPanel.
        go.SetActive(active);
        return go;
    }

    static GameObject Clickable(string name, Transform parent) {
        GameObject go = Make(name, parent);
        // The BoxCollider is what makes View list the object as a button.
        go.AddComponent<BoxCollider>();
        return go;
    }

    static GameObject Button(string name, Transform parent, GameObject target, string function) {
        GameObject go = Clickable(name, parent);
        UIButtonMessage message = go.AddComponent<UIButtonMessage>();
        message.target = target;
        message.functionName = function;
        return go;
    }

    static UICheckbox Checkbox(string name, Transform parent, GameObject receiver, string function) {
        UICheckbox box = Clickable(name, parent).AddComponent<UICheckbox>();
        // receiver and function may be null, as for the menu's Sound checkbox.
        box.eventReceiver = receiver;
        box.functionName = function;
        return box;
    }

    static UILabel Label(string name, Transform parent, string text) {
        UILabel label = Make(name, parent).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    static GameObject Sprite(string name, Transform parent) {
        GameObject go = Make(name, parent);
        go.AddComponent<UISprite>();
        return go;
    }

    static GameObject Panel(string name, Transform parent) {
        // Every panel starts hidden, with its children out of Find's reach until a script
        // activates it.
        GameObject go = Make(name, parent, false);
        go.AddComponent<UIPanel>();
        return go;
    }
}
