/*
 * Runs one puzzle level in which several cubes move together across two connected grids. Swipes
 * and arrow keys set a direction, and CheckMove starts each cube's move and counts it in
 * CountPlay. When every move has finished, CheckStateGame checks for mines, finish cells and force
 * tiles. A force tile can start a rotation that leads back into CheckMove, so one input can chain
 * into several moves before the level is scored. The cube lists, the grid size and the
 * shortest-path data come from Level_CreatePack4, on Start and on each next level. Win or loss
 * state, saved records and progression go through Settings.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using PlayHaven;

public class Level_GUIPack4 : MonoBehaviour
{
    /// <summary>
    /// Pending move direction, set by input in Update. It is cleared after it has been applied to
    /// the cubes or when all move animations end.
    /// </summary>
    Vector3 direction;
    Vector3 lastDirection;

    public GFRectGrid Grid;
    public GFRectGrid Grid2;

    public Plane PlaneGrid;
    public Plane PlaneGrid2;

    /// <summary>
    /// Number of cube moves and rotations still in progress. A new input is applied only when it is
    /// zero, and CheckStateGame runs when EndTween brings it back to zero.
    /// </summary>
    public int CountPlay;

    List<OTAnimatingSprite> Cubes = new List<OTAnimatingSprite>();
    List<OTSprite> All = new List<OTSprite>();

    /// <summary>
    /// Largest grid coordinate of the playing area, used by CheckMove and CheckStateGame as the
    /// edge of each grid.
    /// </summary>
    int SizeArea;

    /// <summary>
    /// Once GameOver or GameWin is set, Update ignores moves until OnRefresh or OnNextLevel clears
    /// them.
    /// </summary>
    bool GameOver;
    bool GameWin;
    bool GamePause;

    OTTween mytween;

    public GameObject WinPanel;
    public GameObject DefPanel;
    public GameObject WinMedal;
    public GameObject RatePanel;

    public int Moves {
        get { return _moves; }
        set {
            // Values above 999 are clamped so the label, padded with leading zeros to three
            // digits, never grows wider (7 displays as 007).
            _moves = value;
            if (_moves > 999) {
                _moves = 999;
            }
            LMoves.text  = _moves.ToString ("000.");
        }
	}

    //кол-во ходов
    int _moves;

	public int MinMoves {
		get { return _minMoves; }
		set {
			_minMoves = value;
			if (_minMoves > 999) {
				_minMoves = 999;	
			}
			LMinMoves.text  = _minMoves.ToString ("000.");
		}
	}

    public string Minway {
        get { return _minway;}
        set {
            _minway = value;
            // The label shows the player's best recorded route with a leading underscore, matching
            // the way Way starts as "_".
            LWay.text  = "_" + _minway;
        }
    }

    //пути кратчайшие и игрока
    string Way = "_";
    string _minway;

	//минимальное кол-во ходов
	int _minMoves;


    public GameObject prefabStars;

    public PlayHavenContentRequester AdVictory;
    public PlayHavenContentRequester AdDefeat;
    public PlayHavenContentRequester AdRefresh;
    public PlayHavenContentRequester AdStart;
    public PlayHavenContentRequester AdPause;
    public PlayHavenContentRequester AdButtonNext;

    public UICheckbox CheckboxPause;

    /// <summary>
    /// Shows the defeat or win panel and plays its sound. CheckStateGame calls this directly when
    /// sound is muted and otherwise restarts the melody_down tween instead.
    /// </summary>
    public void MelodyDown()
    {
        if (GameOver) {
            if (!Settings.Mute) {
                new OTSound("defeat");
            }
            NGUITools.SetActive(DefPanel, true);
        }
        else
        if (GameWin) {
            if (!Settings.Mute) {
                new OTSound("win");
            }
            NGUITools.SetActive(WinPanel, true);
        }

        if (!Settings.Mute) {
            HOTween.Restart("melody_up");
        }
    }
    public Camera GameCamera;

    public UILabel LMoves;
    public UILabel LLevel;
    public UILabel LMinMoves;
    public UILabel LMyMinMoves;
    public UILabel LWay;
    public UILabel LShortestWay;

    public GameObject ShortestWayButton;

    /// <summary>
    /// Restores the level to its starting layout with LoadCubes. It is ignored while paused or
    /// while the help script does not allow switching.
    /// </summary>
    public void OnRefresh()
    {
        // обновление - начальное состояние
        if (GamePause) {
            return;
        }

        if (!_levelCreate.HelpScript.CanSwitch) {
            return;
        }
        
        //убираем все подсказки
        _levelCreate.HelpScript.HideHelp();

        CountPlay = 0;
        GameWin = false;
        GameOver = false;
        GamePause = false;

        NGUITools.SetActive(WinPanel, false);
        NGUITools.SetActive(WinMedal, false);
        // Resetting and re-enabling the medal's scale tween lets it animate again the next time
        // the medal is shown.
        WinMedal.GetComponent<TweenScale>().Reset();
        WinMedal.GetComponent<TweenScale>().enabled = true;
        NGUITools.SetActive(DefPanel, false);

        Moves = 0;
        Way = "_";

        _levelCreate.LoadCubes();

        if (Settings.ActiveAnalytics) {
            if (GoogleAnalytics.instance != null) {
                GoogleAnalytics.instance.LogEvent("Refresh","LevelPack_" + Settings.CurrentLevelPack + "_Level_" + Settings.CurrentLevel,"refresh",Settings.NameScreen);
            }
        }
    }

    public void OnChooseScene()
    {
        Application.LoadLevel("ChooseScene");
    }

    /// <summary>
    /// Moves to the next level of the pack, or to scene selection after level 20.
    /// </summary>
    public void OnNextLevel()
    {
        GameWin = false;
        GameOver = false;
        Settings.CurrentLevel += 1;
        // Past level 20 the next pack begins at level 1. The pack is increased only while the
        // level number is below 50.
        if (Settings.CurrentLevel > 20) {
            if (Settings.CurrentLevel < 50) {
                Settings.CurrentLevelPack += 1;
            }
            Settings.CurrentLevel = 1;
            Application.LoadLevel("ChooseScene");
            
        }
        else {
            

                NGUITools.SetActive(WinPanel, false);
                NGUITools.SetActive(WinMedal, false);
                WinMedal.GetComponent<TweenScale>().Reset();
                WinMedal.GetComponent<TweenScale>().enabled = true;
                NGUITools.SetActive(DefPanel, false);

                _levelCreate.ReCreate();
                // Every value copied here comes from the freshly recreated level, so the same
                // fields as in Start must be refreshed.
                MinMoves = _levelCreate.MinMoves;
                LShortestWay.text = _levelCreate.ShortWay;
                LLevel.text = Settings.CurrentLevel.ToString();

                Moves = 0;
                direction = Vector3.zero;
                Cubes = _levelCreate.Cubes;
                All = _levelCreate.All;
                SizeArea = _levelCreate.SizeArea;

                Way = "_";
                LMyMinMoves.text = Settings.GetPlayerMinMoves().ToString("000.");
                Minway = Settings.GetPlayerMinWay();

                // The rating panel appears only on a level that is open but not yet passed, and
                // only before the player has agreed to rate. Example: pack 1, level 7 gives 7 + 1
                // - 2 = 6, so 6 % 6 == 0 and the panel shows.
                if ((Settings.GetStatusLevel(Settings.CurrentLevel) == Settings.StatusLevel.Open) && !Settings.isPushRate) {
                    if ((Settings.CurrentLevel == 19) || ((Settings.CurrentLevel + Settings.CurrentLevelPack - 2) % 6 == 0)) {
                        NGUITools.SetActive(RatePanel, true);
                    }
                }
            

            
        }

        _levelCreate.HelpScript.HideHelp();
        _levelCreate.HelpScript.SetCanSwitch();

    }

    /// <summary>
    /// Pausing freezes all HOTween tweens and each cube's sprite animation. Resuming restarts them,
    /// except that both melody tweens stay paused. The GamePause checks make repeated calls with
    /// the same status do nothing.
    /// </summary>
    public void OnPressPause(bool pauseStatus)
    {
        

        if (pauseStatus) {
            if (!GamePause) {
                GamePause = true;

                HOTween.Pause();

                foreach (OTAnimatingSprite sprite in Cubes) {
                    sprite.Pauze();
                }
            }
        }

        if (!pauseStatus) {
            if (GamePause) {
                GamePause = false;

                HOTween.Play();
                HOTween.Pause("melody_up");
                HOTween.Pause("melody_down");

                if (!Settings.Mute) {
                    LevelMelody.Instance.GetComponent<AudioSource>().volume = 1;
                }

                foreach (OTAnimatingSprite sprite in Cubes) {
                    sprite.Resume(true);
                }
            }
        }

    }

    // Use this for initialization
    void Start () {
        // Each plane passes through the grid points (0,0), (1,0) and (0,1), so it lies in the
        // grid's XY layer. Camera rays are intersected with it to turn a sprite's position into a
        // grid cell.
        PlaneGrid = new Plane(Grid.GridToWorld(new Vector3(0, 0, 0)), // planeGridDown
                                    Grid.GridToWorld(new Vector3(1, 0, 0)),
                                    Grid.GridToWorld(new Vector3(0, 1, 0)));
        PlaneGrid2 = new Plane(Grid2.GridToWorld(new Vector3(0, 0, 0)), // planeGridUp
                                    Grid2.GridToWorld(new Vector3(1, 0, 0)),
                                    Grid2.GridToWorld(new Vector3(0, 1, 0)));

        // Gives the Help object a reference back to this script, when one exists in the scene.
        Help h = FindObjectOfType<Help>();
        if (h != null) {
            h.Gui4 = this;
        }

        _levelCreate = gameObject.GetComponent<Level_CreatePack4>();

        GamePause = false;
        _levelCreate.Create();
        
        direction = Vector3.zero;
        
        Cubes = _levelCreate.Cubes;
        All = _levelCreate.All;
        SizeArea = _levelCreate.SizeArea;
        MinMoves = _levelCreate.MinMoves;
        LShortestWay.text = _levelCreate.ShortWay;
        Way = "_";
        
        LLevel.text = Settings.CurrentLevel.ToString();
        LMyMinMoves.text = Settings.GetPlayerMinMoves().ToString("000.");
        Minway = Settings.GetPlayerMinWay();
    }

    /// <summary>
    /// Screen position where the current touch began. Vector2.zero means no swipe is pending: it is
    /// cleared once a swipe is recognized, so one drag produces only one move.
    /// </summary>
    Vector2 TouchStart = Vector2.zero;

    string lettermove = string.Empty;

    // Update is called once per frame
    void Update () {

        // All game input is blocked while the rating panel is shown or while help is attached to
        // the cursor.
        if (RatePanel.activeSelf) {
            return;
        }

        //если хелп приклеен к курсору то смотрим сообщения
        if (_levelCreate.HelpScript.IsShowHelp) {
            return;
        }

        //нажали на ESC
        if (Input.GetKeyUp(KeyCode.Escape)) {
            // Escape leaves to scene selection after the level ends. During play it clicks the
            // pause checkbox, which is what toggles pause.
            if (GameOver || GameWin) {
                Application.LoadLevel("ChooseScene");
            }
            else {
                //ставим воспроизведение или паузу
                CheckboxPause.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
        }

        // Space sets NeedWin_level, so the next CheckStateGame counts every cube as being on a
        // finish cell.
        if (Input.GetKeyUp(KeyCode.Space)) {
            NeedWin_level = true;
        }


        //если не конец игри
        if (!GameOver && !GameWin && !GamePause) {
            if (Input.touchCount == 1) {
                Touch touch = Input.touches[0];

                if (touch.phase == TouchPhase.Began) {
                    TouchStart = touch.position;
                }

                if (touch.phase == TouchPhase.Moved && TouchStart != Vector2.zero) {
                    // The offsets are start minus current, so a positive x means the finger moved
                    // left. The larger axis wins, and it must pass 80 pixels. Example: start
                    // (300,200), now (200,190) gives x=100, y=10, which is a move to the left.
                    float x = TouchStart.x - touch.position.x;
                    float y = TouchStart.y - touch.position.y;

                    if (Mathf.Abs(x) > Mathf.Abs(y)) {
                        if (Mathf.Abs(x) > 80.0f) {
                            if (x > 0) {
                                direction = Vector3.left;
                                lettermove = "L";
                                TouchStart = Vector2.zero;
                            }
                            else {
                                direction = Vector3.right;
                                lettermove = "R";
                                TouchStart = Vector2.zero;
                            }
                        }
                    }
                    else {
                        if (Mathf.Abs(y) > 80.0f) {
                            if (y > 0) {
                                direction = Vector3.down;
                                lettermove = "D";
                                TouchStart = Vector2.zero;
                            }
                            else {
                                direction = Vector3.up;
                                lettermove = "U";
                                TouchStart = Vector2.zero;
                            }
                        }
                    }
                }
            }

            // Arrow keys are checked after the touch, so in the same frame a key press replaces a
            // swipe direction.
            if (Input.GetKeyDown(KeyCode.UpArrow)) {
                direction = Vector3.up;
                lettermove = "U";
            }
            else
            if (Input.GetKeyDown(KeyCode.DownArrow)) {
                direction = Vector3.down;
                lettermove = "D";
            }
            else
            if (Input.GetKeyDown(KeyCode.LeftArrow)) {
                direction = Vector3.left;
                lettermove = "L";
            }
            else
            if (Input.GetKeyDown(KeyCode.RightArrow)) {
                direction = Vector3.right;
                lettermove = "R";
            }

            // A move is accepted only when no cube is still moving or rotating (CountPlay == 0).
            if (direction != Vector3.zero && CountPlay == 0) {
                _needStopConnectedCubes = false;


                    Cubes.ForEach(
                        sprite => {
                            // Cubes marked Inverse receive the opposite direction. Each cube is
                            // moved on the grid it was last found on (GridN).
                            CheckMove(sprite, sprite.GetComponent<CubePos>().Inverse ? direction * -1.0f : direction,sprite.GetComponent<CubePos>().GridN);
                        }
                    );
                    direction = Vector3.zero;
                    TouchStart = Vector3.zero;
 
                // The move is counted and its letter recorded only if at least one cube actually
                // started moving. Blocked cubes do not raise CountPlay.
                if (CountPlay > 0) {
                    Way = Way + lettermove;
                    Moves += 1;
                }
            }
        }
    }

    /// <summary>
    /// Finds the sprite's current cell by casting a camera ray onto its grid plane, then steps one
    /// cell in cubeDirection. Off the area, the cube only plays a look animation and CountPlay is
    /// unchanged. Across the shared edge, the cell is remapped onto the other grid. Otherwise the
    /// cube gets its destination and starts the "move" animation, and CountPlay increases by one.
    /// </summary>
    void CheckMove(OTSprite sprite, Vector3 cubeDirection,int gridN)
    {
        if (gridN == 1) {
            Ray ray = GameCamera.ScreenPointToRay(GameCamera.WorldToScreenPoint(sprite.transform.position));

            float enter = 0.0f;
            PlaneGrid.Raycast(ray, out enter);
            Vector3 intersection = ray.GetPoint(enter); // return the coordinate of the point "enter"            
            
            Vector3 Cell = Grid.WorldToGrid(intersection);
            
            Vector3 cellCurrent = Cell;
            Cell = Cell + cubeDirection;
            
            // A connected cube that is blocked sets _needStopConnectedCubes.
            if ((Cell.x < 0) || (Cell.y < 0) || (Cell.y > SizeArea)) {
                //проигрываем анимацию в направлении куба - просмотр невозможен тк нет следующего шага
                sprite.GetComponent<CubePos>().PlaySeeSide(cubeDirection);
                if (sprite.GetComponent<CubePos>().Connected) {
                    _needStopConnectedCubes = true;
                }
                return;
            }
            
            // Going past the far x edge of grid 1 enters grid 2: grid 1's y becomes grid 2's x,
            // and the cube enters at row 0.5. Example with SizeArea 4: cell (3.5,1.5) moving right
            // becomes (4.5,1.5), which maps to grid 2 cell (1.5,0.5).
            if (Cell.x > SizeArea) {
                //тк следующая клетка уже на второй сетке пересчитываем клетку для нее
                sprite.GetComponent<CubePos>().Destination = new Vector3(Cell.y, 0.5f, Cell.z);
                sprite.GetComponent<CubePos>().DestGrid = 2;
                Cell = Grid2.GridToWorld(new Vector3(Cell.y, 0.5f, Cell.z));
            }
            else {
                sprite.GetComponent<CubePos>().DestGrid = 1; 
                sprite.GetComponent<CubePos>().Destination = Cell;
                Cell = Grid.GridToWorld(Cell);
            }
            
            //хранение направлений
            sprite.GetComponent<CubePos>().LastDirection = cubeDirection;
            sprite.GetComponent<CubePos>().CurrentPos = cellCurrent;
            
            ((OTAnimatingSprite)sprite).PlayLoop("move");
            
            // The world position is sent as a Vector2, so its z is dropped and the cube keeps its
            // own depth.
            sprite.SendMessage("moveto", (Vector2)Cell);
            CountPlay += 1;
            
        }
        else {
            Ray ray = GameCamera.ScreenPointToRay(GameCamera.WorldToScreenPoint(sprite.transform.position));
            
            float enter = 0.0f;
            PlaneGrid2.Raycast(ray, out enter);
            Vector3 intersection = ray.GetPoint(enter); // return the coordinate of the point "enter"            
            
            Vector3 Cell = Grid2.WorldToGrid(intersection);

            Vector3 cellCurrent = Cell;

            //перемещение на второй сетке - инверсия
            if (Math.Abs(cubeDirection.x) > 0.1) {
                cubeDirection.x = -cubeDirection.x;     
            }            

            Cell = Cell + cubeDirection;
            
            if ((Cell.x < 0) || (Cell.x > SizeArea) || (Cell.y > SizeArea)) {
                //проигрываем анимацию в направлении куба - просмотр невозможен тк нет следующего шага
                sprite.GetComponent<CubePos>().PlaySeeSide(cubeDirection);
                if (sprite.GetComponent<CubePos>().Connected) {
                    _needStopConnectedCubes = true;
                }
                return;
            }
            
            // Going below row 0 on grid 2 returns to grid 1's last column, reversing the mapping
            // above. Example with SizeArea 4: grid 2 cell (1.5,0.5) moving down becomes
            // (1.5,-0.5), which maps to grid 1 cell (3.5,1.5).
            if (Cell.y < 0) {
                //тк следующая клетка уже на первой сетке пересчитываем клетку для нее
                sprite.GetComponent<CubePos>().Destination = new Vector3(SizeArea - 0.5f, Cell.x, Cell.z);
                sprite.GetComponent<CubePos>().DestGrid = 1;
                Cell = Grid.GridToWorld(new Vector3(SizeArea - 0.5f, Cell.x, Cell.z));
            }
            else {
                sprite.GetComponent<CubePos>().DestGrid = 2;
                sprite.GetComponent<CubePos>().Destination = Cell;
                Cell = Grid2.GridToWorld(Cell);
            }
            
            //хранение направлений
            sprite.GetComponent<CubePos>().LastDirection = cubeDirection;
            sprite.GetComponent<CubePos>().CurrentPos = cellCurrent;
            
            ((OTAnimatingSprite)sprite).PlayLoop("move");
            
            sprite.SendMessage("moveto", (Vector2)Cell);
            CountPlay += 1;
        }
    }
    
    /// <summary>
    /// Finishes one cube's move: it stops the animation, shows frame 0 and clears the rotation. The
    /// last move to finish runs CheckStateGame and drops any input made during the moves.
    /// </summary>
    void EndTween(OTAnimatingSprite tween)
    {
        tween.GetComponent<CubePos>().Move = false;
        
        CountPlay -= 1;
        tween.Stop();
        tween.ShowFrame(0);
        tween.rotation = 0.0f;
        if (CountPlay == 0) {
            CheckStateGame();
            direction = Vector3.zero;
        }
    }
    private bool NeedWaitNextTouch;

    /// <summary>
    /// Completion callback of a force-tile rotation. The parameters are the cube, the force
    /// direction and its grid. The rotation's count is released, and CheckMove counts it again if
    /// the cube can move, so CountPlay stays above zero through the chain.
    /// </summary>
    void EndRotation(TweenEvent data)
    {
        CountPlay -= 1;
        CheckMove((OTSprite)((object[])data.parms)[0], (Vector3)((object[])data.parms)[1], (int)((object[])data.parms)[2]);

    }

    private bool NeedWin_level;

    private bool _needStopConnectedCubes;

    void CheckStateGame()
    {
        // Counts cube and finish-cell pairs. The level is won when this equals the number of
        // cubes.
        int wincount = 0;

        foreach (OTAnimatingSprite sprite in Cubes) {
            int grid = 0;
            Ray ray = GameCamera.ScreenPointToRay(GameCamera.WorldToScreenPoint(sprite.transform.position));

            float enter = 0.0f;
            PlaneGrid.Raycast(ray, out enter);
            Vector3 intersection = ray.GetPoint(enter); // return the coordinate of the point "enter"            
            
            Vector3 CellInt = Grid.WorldToGrid(intersection);
            
            // Only strictly interior cells count. A cube inside both grids ends with GridN 2
            // because that check runs second. A cube inside neither keeps its previous GridN.
            if ((CellInt.x > 0) && (CellInt.x < SizeArea) && (CellInt.y > 0) && (CellInt.y < SizeArea)) {
                //на первой сетке - 1
                grid = 1;
                sprite.GetComponent<CubePos>().GridN = grid;
            }

            ray = GameCamera.ScreenPointToRay(GameCamera.WorldToScreenPoint(sprite.transform.position));
            
            PlaneGrid2.Raycast(ray, out enter);
            intersection = ray.GetPoint(enter); // return the coordinate of the point "enter"            
            
            Vector3 CellInt2 = Grid2.WorldToGrid(intersection);
            
            if ((CellInt2.x > 0) && (CellInt2.x < SizeArea) && (CellInt2.y > 0) && (CellInt2.y < SizeArea)) {
                //на второй сетке - 2
                grid = 2;
                sprite.GetComponent<CubePos>().GridN = grid;
            }
        }

        foreach (OTSprite sprite in All) {
            // Any cube resting on a mine tile ends the game, and that cube plays its melt and
            // destroy animations.
            if (sprite.CompareTag("mine")) {
                foreach (OTAnimatingSprite cube in Cubes) {
                    if (IsPosSimilar(sprite.worldPosition, cube.worldPosition)) {
                        GameOver = true;
						if (!Settings.Mute)
						HOTween.Restart("melody_down");
						else
							MelodyDown();
                        cube.PlayOnce("down");
						if (!Settings.Mute)
                        new OTSound("melt");
                        CubePos cubePos = cube.GetComponent<CubePos>();
                        cubePos.PlayDestroy();
                    }
                }
            }
            
            if (sprite.CompareTag("escape")) {
                //проверяем сколько кубов на клетках финиша для определения конца игры
                foreach (OTAnimatingSprite cube in Cubes) {
                    if (IsPosSimilar(sprite.worldPosition, cube.worldPosition)) {
                        wincount++;
                    }
                }
            }
        }

        if (!GameOver) {
            foreach (OTAnimatingSprite cube in Cubes) {
               // Only the first force tile found under the cube is used.
               OTSprite forceSprite=null;
                
               foreach (OTSprite sprite in All) {
                    if (IsPosSimilar(sprite.worldPosition,cube.worldPosition)) {
                        if (sprite.CompareTag("force") && (forceSprite == null)) {
                            forceSprite = sprite;
                        }
                    }
               }

                CubePos cubePos = cube.GetComponent<CubePos>();

                // This local direction hides the field of the same name, so the force direction
                // never changes the pending input.
                Vector3 direction = Vector3.zero;

                bool needRotate = false;

                if (forceSprite != null) {
                    // NameForce remembers the force tile the cube already obeyed, so a cube that
                    // stays on it is not pushed again. It is cleared once the cube is off every
                    // force tile.
                    if (cubePos.NameForce != forceSprite.name) {
                        cubePos.NameForce = forceSprite.name;
                        direction = Vector3.zero;
                        needRotate = false;

                        // The direction comes from the tile's child names. The last child whose
                        // name starts with up, down, right or left wins, and any child at all
                        // requests a rotation.
                        for (int i = 0; i < forceSprite.otTransform.childCount; i++) {
                            Transform child = forceSprite.otTransform.GetChild(i);

                            if (child.name.StartsWith("up")) {
                                direction = Vector3.up;
                            }
                            else
                                if (child.name.StartsWith("down")) {
                                direction = Vector3.down;
                            }
                            else
                                if (child.name.StartsWith("right")) {
                                direction = Vector3.right;
                            }
                            else
                                if (child.name.StartsWith("left")) {
                                direction = Vector3.left;
                            }
                            needRotate = true;

                        }
                    }
                }
                else {
                    cubePos.NameForce = string.Empty;
                }

                if (needRotate) {
					if (!Settings.Mute)
                    new OTSound("rotate");
                    
                    cubePos.PlaySpiral();
                    
                    // Counts the rotation as pending work. EndRotation, on the cube's tween,
                    // releases it and pushes the cube in the tile's direction.
                    CountPlay += 1;
                    HOTween.To(forceSprite.otTransform, 0.3f, new TweenParms().Prop("localEulerAngles", new Vector3(0, 0, 360.0f), false).Ease(EaseType.Linear).AutoKill(true));
                    HOTween.To(cube.otTransform, 0.3f, new TweenParms().Prop("localEulerAngles", new Vector3(0, 0, 360.0f), false).Ease(EaseType.Linear).OnComplete(EndRotation, cube, direction, cube.GetComponent<CubePos>().GridN).AutoKill(true));
                    
                    //bounce через размер
                    Vector2 fullSize = cube.size;
                    // The cube shrinks to 70% at once, then grows back to full size over 0.2 s
                    // after the 0.3 s spin, which gives a bounce.
                    cube.size = cube.size * 0.7f;
                    
                    HOTween.To(cube, 0.2f, new TweenParms().Prop("size", fullSize, false).Ease(EaseType.Linear).Delay(0.3f).AutoKill(true));
                    
                }
            }
        }

        if (GameOver) {
            foreach (OTAnimatingSprite cube in Cubes) {
                CubePos cubePos = cube.GetComponent<CubePos>();
                cubePos.PlaySad();
            }
            _levelCreate.HelpScript.HideHelp();
            _levelCreate.HelpScript.SetCanSwitch();
        }
        

        // A win requested with Space overrides a loss found in this same check.
        if (NeedWin_level) {
            wincount = Cubes.Count;
            GameOver = false;
            NeedWin_level = false;
            
        }

        if ((wincount == Cubes.Count) && !GameOver) {
            //выиграли

            //раньше или позже м.к.
            
            if (Moves <= MinMoves) {
                Settings.SetStatusLevel(Settings.CurrentLevel,Settings.StatusLevel.Well); 
                NGUITools.SetActive(WinMedal, true);
            }
            else {
                Settings.SetStatusLevel(Settings.CurrentLevel,Settings.StatusLevel.Pass);
                NGUITools.SetActive(WinMedal, false);
            }
            
            //открытие следующего уровня
            if (Settings.CurrentLevel <= 20) {
                Settings.SetStatusLevel(Settings.CurrentLevel + 1, Settings.StatusLevel.Open);
                
                //если открылось только 2 то сразу следующий уровень 
                if (Settings.GetOpenLevels(Settings.CurrentLevelPack) < 2) {
                    int i = Settings.GetFirstLock(Settings.CurrentLevelPack);
                    if (i > 0) {
                        Settings.SetStatusLevel(i, Settings.StatusLevel.Open);
                    }
                    
                }
            }
            
            //открытие пака
            if ((Settings.CurrentLevel == 20) && (Settings.CurrentLevelPack < 4)) {
                Settings.SetStatusLevel(Settings.CurrentLevelPack + 1, 1, Settings.StatusLevel.Open);
            }

            //если ход наиболее успешный то записываем
            if ((Settings.GetPlayerMinMoves() >= Moves) || (Settings.GetPlayerMinMoves() == 0)) {
                Settings.SetPlayerMinMoves(Moves);
                LMyMinMoves.text = Moves.ToString("000.");
                Settings.SetPlayerMinWay(Way);
                Minway = Way;
            }

            if (Settings.ActiveAnalytics) {
                //ограничение длины пути
                if (Way.Length > 300) {
                    Way = Way.Substring(0,300) + "//";
                }
                

                if (Settings.ActiveAnalytics) {
                    if (GoogleAnalytics.instance != null) {
                        GoogleAnalytics.instance.LogEvent("LevelPack_" + Settings.CurrentLevelPack + "_Level_" + Settings.CurrentLevel,Moves.ToString(),Way,Settings.NameScreen);
                    }
                }
            }
            
            GameWin = true;

            _levelCreate.HelpScript.HideHelp();
            _levelCreate.HelpScript.SetCanSwitch();


            // Finishing the last level of pack 4 loads the Titles scene after 2 seconds.
            if ((Settings.CurrentLevel == 20) && (Settings.CurrentLevelPack == 4)) {
                Invoke("LoadTitles", 2);
            }


			if (!Settings.Mute)
				HOTween.Restart ("melody_down");
			else {
				MelodyDown();
			}

            foreach (OTAnimatingSprite cube in Cubes) {
            
                cube.GetComponent<CubePos>().PlaySmile();

                GameObject star = (GameObject)Instantiate(prefabStars, cube.worldPosition, prefabStars.transform.rotation);
                // Each star effect is sized to the grid cell less 5 units and placed at z = -20.
                star.transform.localScale = new Vector3(Grid.spacing.x - 5, 1, Grid.spacing.y - 5);
                Vector3 pos = star.transform.position;
                pos.z = -20f;
                star.transform.position = pos;

                if (Settings.Mute) {
                    star.GetComponent<NcAttachSound>().m_fVolume = 0;
                }
            }

        }
    }

    private Level_CreatePack4 _levelCreate;
    
    /// <summary>
    /// Treats two positions as the same cell when both axes differ by less than 10 units. Example:
    /// (100,50) and (109,59) match, while (110,50) and (100,50) do not.
    /// </summary>
    public static bool IsPosSimilar(Vector2 a, Vector2 b)
    {
        if ((Math.Abs(a.x - b.x) < 10) && (Math.Abs(a.y - b.y) < 10)) {
            return true;
        }
        return false;
    }

    public void OnShowShortWay()
    {
        // The shortest-way label can be toggled only where Settings reports it as available for
        // this pack.
        if (Settings.GetStatusShortWay(Settings.CurrentLevelPack)) {
            NGUITools.SetActive(LShortestWay.gameObject, !LShortestWay.gameObject.activeSelf);
        }
    }

    public void OnCancelRate()
    {
        NGUITools.SetActive(RatePanel, false);
    }

    public void OnRate()
    {
        NGUITools.SetActive(RatePanel, false);
        // Once set, isPushRate stops the rating panel from appearing again.
        Settings.isPushRate = true;
        Application.OpenURL("market://details?id=com.example.cubepuzzle");
    }

    void LoadTitles()
    {
        Application.LoadLevel("Titles");
    }
    
    
}
