/*
 * Runs play on the board built by Level_Create. It turns arrow keys or an 80-pixel swipe into one
 * direction and moves every cube one cell that way at once, with inverse cubes going the opposite
 * way. CountPlay counts running move and spin animations: input is only taken at zero, and when
 * the last animation ends CheckStateGame looks for cubes on mines, exits and force tiles. Force
 * tiles spin a cube and push it again, which can chain until the board settles. A win or loss
 * records level status and best results, shows panels and opens later levels; the public handlers
 * serve the UI buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Контроллер игрового поля.
/// </summary>
public class Level_GUI : MonoBehaviour {
	
	#region Fields
	
	/// <summary>
	/// Pending move direction, where zero means none; it is cleared once the cubes have been sent.
	/// </summary>
	Vector3 direction = Vector3.zero;
	Vector3 lastDirection;

	List<OTAnimatingSprite>	Cubes = new List<OTAnimatingSprite>();
	List<OTSprite> All = new List<OTSprite>();

	/// <summary>
	/// Move history: it starts with _ and gains one of U, D, L or R per counted move.
	/// </summary>
	string Way = "_";

	public GFRectGrid Grid; 
	/// <summary>
	/// Number of cube animations still running; moves are accepted only when it is zero.
	/// </summary>
	public int CountPlay = 0;

	int SizeArea;
	bool GameOver = false, GameWin = false, GamePause = false;

	/// <summary>
	/// Start point of the current swipe. Zero means no swipe is pending, so one drag yields at most
	/// one move.
	/// </summary>
	Vector2 TouchStart = Vector2.zero;
	OTTween mytween;

	public GameObject WinPanel;
	public GameObject DefPanel;
	public GameObject WinMedal;
	public GameObject RatePanel;

	int _moves;
	int _minMoves;
	string _minway;

	public GameObject prefabStars;

	public PlayHaven.PlayHavenContentRequester AdVictory;
	public PlayHaven.PlayHavenContentRequester AdDefeat;
	public PlayHaven.PlayHavenContentRequester AdRefresh;
	public PlayHaven.PlayHavenContentRequester AdStart;
	public PlayHaven.PlayHavenContentRequester AdPause;
	public PlayHaven.PlayHavenContentRequester AdButtonNext;
	public UICheckbox CheckboxPause;
	public UILabel LMoves, LLevel, LMinMoves, LMyMinMoves, LWay;
	private Level_Create _levelCreate;

	#endregion
	
	#region Properties
	/// <summary>
	/// Clamped to 999 and shown padded to three digits.
	/// </summary>
	public int Moves { 
		get{ return _moves; }
		set{
			_moves = value;
			if (_moves > 999)
				_moves = 999;
			LMoves.text = _moves.ToString ("000.");
		}
	}

	public int MinMoves { 
		get{ return _minMoves; }
		set{ 
			_minMoves = value;
			if (_minMoves > 999)
				_minMoves = 999;
			LMinMoves.text = _minMoves.ToString ("000.");
		}
	}

	/// <summary>
	/// Shown with a leading underscore, matching the form of Way.
	/// </summary>
	public string Minway { 
		get{ return _minway; }
		set{ 
			_minway = value;
			LWay.text = "_" + _minway;
		}
	}

	#endregion
	// Use this for initialization
	void Start () {
		Help Helps = FindObjectOfType (typeof(Help)) as Help;
		if(Helps != null)
			Helps.Gui = this;
		
		// Create must run before the lists and SizeArea are copied, since Create is what fills
		// them.
		_levelCreate = gameObject.GetComponent<Level_Create> ();
		GamePause = false;
		_levelCreate.Create ();
		direction = Vector3.zero;
		Cubes = _levelCreate.Cubes;
		All = _levelCreate.All;
		SizeArea = _levelCreate.SizeArea;
		MinMoves = _levelCreate.MinMoves;
		Way = "_";
		LLevel.text = Settings.CurrentLevel.ToString();
		LMyMinMoves.text = Settings.GetPlayerMinMoves().ToString("000.");
		Minway = Settings.GetPlayerMinWay();
	}
	
	// Update is called once per frame
	void Update () {
		// While the rate panel or help is shown, all input is ignored, Escape included.
		if (RatePanel.activeSelf)
		    return;

			if (_levelCreate.HelpScript.IsShowHelp)
			return;

				// After a win or loss, Escape leaves to the level selection; otherwise it forwards
				// a click to the pause checkbox.
				if (Input.GetKeyUp (KeyCode.Escape)) {
						if (GameOver || GameWin)
								Application.LoadLevel ("ChooseScene");
						else
								CheckboxPause.gameObject.SendMessage ("OnClick", SendMessageOptions.DontRequireReceiver);
				}
		// Space marks the level so that the next state check counts every cube as on an exit and
		// clears a loss.
		if (Input.GetKeyUp (KeyCode.Space))
		    NeedWin_level = true;
		if (!GameOver && !GameWin && !GamePause) {
			if(Input.touchCount == 1) {
				var t = Input.touches[0];
				if(t.phase == TouchPhase.Began)//Если палец нажал на экран - сохраняем точку
					TouchStart = t.position;
				if (t.phase == TouchPhase.Moved && TouchStart != Vector2.zero)//Если палец был в движении
					{
						// Differences are start minus current, so a positive x means the finger
						// moved left. A start x of 300 and a current x of 200 give 100, which is
						// past the 80 threshold, so the move is left.
						float x = TouchStart.x - t.position.x;//Получаем разницу между точкой начала и текущей точкой.
						float y = TouchStart.y - t.position.y;
						// The larger axis decides, so a diagonal drag counts as a single move.
						if(Mathf.Abs(x) > Mathf.Abs(y))//Если свайп по горизонтали
						{
							if(Mathf.Abs(x) > 80f)
							{
								if(x > 0){
									direction = Vector3.left;
									lettermove = "L";
									TouchStart = Vector2.zero;
								}
								else{
									direction = Vector3.right;
									lettermove = "R";
									TouchStart = Vector2.zero;
								}
							}
						}
						else//если свайп по вертикали
						{
							if(Mathf.Abs(y) > 80f)
							{
								if(y > 0){
									direction = Vector3.down;
									lettermove = "D";
									TouchStart = Vector2.zero;
								}
								else{
									direction = Vector3.up;
									lettermove = "U";
									TouchStart = Vector2.zero;
								}				    
							}
						}
					}
			} // if - input.touch
			
			// Keys are read after touch and replace any direction the touch set this frame.
			if (Input.GetKeyDown (KeyCode.UpArrow)) {
					direction = Vector3.up;
					lettermove = "U";
			} else if (Input.GetKeyDown (KeyCode.DownArrow)) {
					direction = Vector3.down;
					lettermove = "D";
			} else if (Input.GetKeyDown (KeyCode.LeftArrow)) {
					direction = Vector3.left;
					lettermove = "L";
			} else if (Input.GetKeyDown (KeyCode.RightArrow)) {
					direction = Vector3.right;
					lettermove = "R";
			}
			
			// A direction given while animations run stays pending until EndTween clears it when
			// they finish.
			if (direction != Vector3.zero && CountPlay == 0) {
				_needStopConnectedCubes = false;
					
					// Every cube gets the same direction, inverted for Inverse cubes; CheckMove
					// raises CountPlay for each cube that can move.
					Cubes.ForEach (sprite => 
					               CheckMove (sprite, 
					           		sprite.GetComponent<CubePos>().Inverse ? 
					           			direction * -1 : direction));

					direction = Vector3.zero;
				TouchStart = Vector3.zero;
				// A move is counted only if at least one cube moved; if all were blocked, Moves
				// and Way stay unchanged.
				if (CountPlay > 0) {
						Way += lettermove;
								Moves++;

				}
			}
		}
	}
	
	private void CheckMove(OTSprite sprite, Vector3 cubeDirection) {
		// Bounds are in grid units, where cell centres sit at n + 0.5. With SizeArea 4, a cube at
		// 3.5 moving right reaches 4.5 and is blocked, and one at 0.5 moving left reaches -0.5 and
		// is blocked.
		Vector3 pos = Grid.WorldToGrid (sprite.position);
		pos += cubeDirection;
		if (pos.x >= 0 && pos.y >= 0 && pos.x <= SizeArea && pos.y <= SizeArea) {
			pos = Grid.GridToWorld (pos);
			var curSprite = sprite as OTAnimatingSprite;
			curSprite.GetComponent<CubePos>().LastDirection = cubeDirection;
			curSprite.PlayLoop ("move");
			// The cube tweens itself to the world position it receives; each started move adds one
			// to CountPlay.
			curSprite.SendMessage ("moveto", (Vector2)pos);

			CountPlay ++;
		}else{
			// A blocked cube plays its side look instead, and a connected cube sets
			// _needStopConnectedCubes.
			sprite.GetComponent<CubePos>().PlaySeeSide(cubeDirection);
			if(sprite.GetComponent<CubePos>().Connected)
				_needStopConnectedCubes = true;
		}
	}
	private bool NeedWaitNextTouch;
	// End
	void EndTween(OTAnimatingSprite tween) {
		tween.GetComponent<CubePos> ().Move = false;
		CountPlay--;
		tween.Stop ();
		tween.ShowFrame (0);
		tween.rotation = 0;
		if (CountPlay == 0) {
			CheckStateGame ();
			direction = Vector3.zero;
		}
	}

	/// <summary>
	/// OnComplete callback of the force spin, whose parms hold the cube and the force direction.
	/// The spin's count is released before CheckMove pushes the cube one cell, which counts again
	/// if the cube can move.
	/// </summary>
	void EndRotation(TweenEvent data){
		CountPlay --;
		CheckMove ((OTSprite)((object[])data.parms)[0], (Vector3)((object[])data.parms)[1]);
	}

	void CheckStateGame() {
		// wincount counts creatures standing on exits; a win needs every creature on one.
		int wincount = 0;

		#region PassedMines And Finish
		// проверяем, все ли мины пройдены или пришли на финиш
		foreach (OTSprite sprite in All) {
			// A cube within 10 units of a mine ends the game. When muted, the melody_down tween is
			// skipped and MelodyDown runs at once.
			if (sprite.CompareTag ("mine")) {
				foreach (OTAnimatingSprite cub in Cubes) {
					if(IsPosSimilar(sprite.worldPosition, cub.worldPosition)){
						GameOver = true;
						
						if(!Settings.Mute)
							HOTween.Restart("melody_down");
						else
							MelodyDown();
						
						cub.PlayOnce("down");
						if(!Settings.Mute)	
							new OTSound("melt");
						
						CubePos cubepos = cub.GetComponent<CubePos>();
						cubepos.PlayDestroy();
					}
						
				}
			}
			// Each cube standing on an exit adds one to wincount.
			if (sprite.CompareTag ("escape")) {
				foreach (OTAnimatingSprite cub in Cubes) {
					if (IsPosSimilar(sprite.worldPosition, cub.worldPosition)) {
						wincount++;
					}
					}
			}
		}
		#endregion
		// каждый кубик проверяем на место силы)
		#region Force
		if (!GameOver) {
			// Force tiles are only checked when no cube has hit a mine.
			foreach (OTAnimatingSprite cub in Cubes) {
				OTSprite forceSprite = null;
				// Only the first force tile found under the cube is taken.
				foreach (OTSprite tile in All)
					if (IsPosSimilar(tile.worldPosition, cub.worldPosition))
						if (tile.CompareTag ("force"))
						if (forceSprite == null) {
						forceSprite = tile;
					}
				CubePos cubepos = cub.GetComponent<CubePos>();
				Vector3 directionForce = Vector3.zero;
				bool isTurn = false;
				if(forceSprite != null){
					// NameForce holds the force tile the cube last turned on, so a cube resting on
					// the same tile is not pushed again; leaving all force tiles clears it.
					if(cubepos.NameForce != forceSprite.name)
					{
						cubepos.NameForce = forceSprite.name;
						directionForce = Vector3.zero;
						isTurn = false;
						// The direction comes from the child name prefix set by Level_Create. The
						// last child decides, and any child at all sets isTurn.
						for(int i = 0; i < forceSprite.otTransform.childCount; i ++)
						{
							Transform t = forceSprite.otTransform.GetChild(i);
							if(t.name.StartsWith("up")) directionForce = Vector3.up;
							else if(t.name.StartsWith("down")) directionForce = Vector3.down;
							else if(t.name.StartsWith("right")) directionForce = Vector3.right;
							else if(t.name.StartsWith("left")) directionForce = Vector3.left;
							isTurn = true;
						}
					}
				}else{
					cubepos.NameForce = string.Empty;
				}
				if (isTurn) {
					if(!Settings.Mute)	
						new OTSound("rotate");
					cubepos.PlaySpiral();
					// The spin counts as a running animation, which keeps input locked until
					// EndRotation.
					CountPlay++;
					// The tile and the cube both turn to 360 degrees over 0.3 s, and the cube's
					// OnComplete hands it and directionForce to EndRotation.
					HOTween.To(forceSprite.otTransform, 
						0.3f,
					           new TweenParms()
					           .Prop("localEulerAngles", new Vector3(0,0,360), false)
					           .Ease(EaseType.Linear)
					           .AutoKill(true)
					           );
					HOTween.To(cub.otTransform, 
					           0.3f,
					           new TweenParms()
					           .Prop("localEulerAngles", new Vector3(0,0,360), false)
					           .Ease(EaseType.Linear)
					           .OnComplete(EndRotation, cub, directionForce)
					           .AutoKill(true)
					           );
					// The cube drops to 70% of its size and grows back over 0.2 s once the 0.3 s
					// spin is over.
					Vector2 fullSize = cub.size;
					cub.size = cub.size*0.7f;
					HOTween.To(cub, 
					           0.2f,
					           new TweenParms()
					           .Prop("size", fullSize, false)
					           .Ease(EaseType.Linear)
					           .Delay(0.3f)
					           .AutoKill(true)
					           
					           );
				}
				
			}
		}
		#endregion
		// если смерть - останавливаем всех в постоянной анимации
		if (GameOver) {
			// On a loss, every cube looks sad and help is hidden and allowed to switch again.
			foreach (OTAnimatingSprite cub in Cubes){
				CubePos cubepos = cub.GetComponent<CubePos>();
				cubepos.PlaySad();
			} // if end
			_levelCreate.HelpScript.HideHelp();
			_levelCreate.HelpScript.SetCanSwitch();
		} // if end

		// The Space flag forces a win here and is consumed.
		if (NeedWin_level) {
			wincount = Cubes.Count;
			GameOver = false;
			NeedWin_level = false;
		}
		if (wincount == Cubes.Count && !GameOver) {

			// Finishing within MinMoves earns the Well status and the medal; otherwise the level
			// gets Pass.
			if(Moves <= MinMoves){
				Settings.SetStatusLevel(Settings.CurrentLevel, Settings.StatusLevel.Well);
				NGUITools.SetActive(WinMedal, true);
			}
			else{
				Settings.SetStatusLevel(Settings.CurrentLevel, Settings.StatusLevel.Pass);
				NGUITools.SetActive(WinMedal, false);

			}

			// Completing level 20 or below opens the next level. If the pack then has fewer than 2
			// open levels, the first locked one is opened too, provided GetFirstLock gives a value
			// above 0.
			if (Settings.CurrentLevel <= 20) {
				Settings.SetStatusLevel (Settings.CurrentLevel + 1, Settings.StatusLevel.Open);
				if(Settings.GetOpenLevels(Settings.CurrentLevelPack) < 2)
				{
					int i = Settings.GetFirstLock(Settings.CurrentLevelPack);
					if(i > 0)
						Settings.SetStatusLevel(i, Settings.StatusLevel.Open);
				}
			}
			// Level 20 in a pack numbered below 4 also opens level 1 of the next pack.
			if (Settings.CurrentLevel == 20 && Settings.CurrentLevelPack < 4) {
				Settings.SetStatusLevel (Settings.CurrentLevelPack + 1, 1, Settings.StatusLevel.Open);
			}

			// A stored best of 0 counts as no record, and a tie also replaces the stored way.
			if(Settings.GetPlayerMinMoves() >= Moves || Settings.GetPlayerMinMoves() == 0){
					Settings.SetPlayerMinMoves(Moves);
				LMyMinMoves.text = Moves.ToString("000.");
					Settings.SetPlayerMinWay(Way);
				Minway = Way;
				}

			if(Settings.ActiveAnalytics)
			{
				// Way is cut to 300 characters plus // before it is sent as the event label.
				if(Way.Length > 300)
				{
					Way = Way.Substring(0, 300) + "//";
				}

				if (Settings.ActiveAnalytics && GoogleAnalytics.instance != null)
					GoogleAnalytics.instance.LogEvent("LevelPack_" + Settings.CurrentLevelPack + "_Level_" + Settings.CurrentLevel, Moves.ToString(), Way, Settings.NameScreen);
			}
			GameWin = true;
			
			_levelCreate.HelpScript.HideHelp();
			_levelCreate.HelpScript.SetCanSwitch();
			
			// After level 20 of pack 4, the Titles scene loads 2 seconds later.
			if(Settings.CurrentLevel == 20 && Settings.CurrentLevelPack == 4)
				Invoke("LoadTitles", 2.0f);
			
			if(!Settings.Mute)	
				HOTween.Restart("melody_down");
			else
				MelodyDown();
			
			foreach (OTAnimatingSprite cub in Cubes) {
				
				CubePos cubepos = cub.GetComponent<CubePos>();
				cubepos.PlaySmile();
				
				// One star effect per cube, scaled to the cell less 5 and moved to z -20; when
				// muted, its sound volume is set to 0.
				GameObject star = (GameObject) Instantiate(prefabStars, cub.worldPosition, prefabStars.transform.rotation);
				star.transform.localScale = new Vector3(Grid.spacing.x - 5, 1, Grid.spacing.y - 5);
				Vector3 pos = star.transform.position;
				pos.z = -20.0f;
				star.transform.position = pos;
				if(Settings.Mute)
					star.GetComponent<NcAttachSound>().m_fVolume = 0;
			} // each cubes
		} // if bind win

	}
	
	bool _needStopConnectedCubes;
	public void OnRefresh() {
		// Ignored while paused or while help forbids switching.
		if (GamePause)
				return;
		if (!_levelCreate.HelpScript.CanSwitch)
			return;
		_levelCreate.HelpScript.HideHelp();
		CountPlay = 0;
		GameWin = false;

		GameOver = false;
		GamePause = false;
				NGUITools.SetActive(WinPanel, false);
				NGUITools.SetActive(WinMedal, false);
		WinMedal.GetComponent<TweenScale>().Reset();
		WinMedal.GetComponent<TweenScale>().enabled = true;
		NGUITools.SetActive(DefPanel, false);
		Moves = 0;
		Way = "_";
		// Only cubes are respawned. LoadCubes refills the same list this class holds, so Cubes
		// needs no reassignment.
		_levelCreate.LoadCubes();
		if(Settings.ActiveAnalytics && GoogleAnalytics.instance != null)
			GoogleAnalytics.instance.LogEvent("Refresh","LevelPack_" + Settings.CurrentLevelPack + "_Level_" + Settings.CurrentLevel, "refresh", Settings.NameScreen);
	}

	public void OnChooseScene(){
		Application.LoadLevel ("ChooseScene");
	}
	public void OnNextLevel() {
		GameWin = false;
		GameOver = false;
		// Past level 20, the pack advances only while the incremented level is below 50; the level
		// resets to 1 and the player returns to level selection.
		Settings.CurrentLevel++;
		if (Settings.CurrentLevel > 20) {
			if(Settings.CurrentLevel < 50)
				Settings.CurrentLevelPack ++;
			Settings.CurrentLevel = 1;
			Application.LoadLevel("ChooseScene");
		} else {
			NGUITools.SetActive (WinPanel, false);
			NGUITools.SetActive(WinMedal, false);
			WinMedal.GetComponent<TweenScale>().Reset();
			WinMedal.GetComponent<TweenScale>().enabled = true;
			NGUITools.SetActive (DefPanel, false);
			// Otherwise the board is rebuilt in place, and all cached values are read again from
			// Level_Create.
			_levelCreate.ReCreate ();
			MinMoves = _levelCreate.MinMoves;
			LLevel.text = Settings.CurrentLevel.ToString();
			Moves = 0;
			direction = Vector3.zero;
			Cubes = _levelCreate.Cubes;
			All = _levelCreate.All;
			SizeArea = _levelCreate.SizeArea;
			Way = "_";
			LMyMinMoves.text = Settings.GetPlayerMinMoves().ToString("000.");
			Minway = Settings.GetPlayerMinWay();
			// The rate panel appears for a level with Open status, unless rating was already
			// chosen, on level 19 or when level + pack - 2 is a multiple of 6; for example, pack 1
			// level 7 gives 6.
			if(Settings.GetStatusLevel(Settings.CurrentLevel) == Settings.StatusLevel.Open 
			   && !Settings.isPushRate)
			{
				if(Settings.CurrentLevel == 19 || 
				   (Settings.CurrentLevel + Settings.CurrentLevelPack - 2) % 6 == 0)
				{
					NGUITools.SetActive(RatePanel, true);
				}
			}
		}
		_levelCreate.HelpScript.HideHelp();
		_levelCreate.HelpScript.SetCanSwitch();
	}
	
	public void OnPressPause (bool pauseStatus) {
		// Acts only on a change of state, so repeated calls with the same value do nothing.
		if(pauseStatus && !GamePause)
		{
			GamePause = true;
			HOTween.Pause();
			foreach(OTAnimatingSprite sprite in Cubes)
				sprite.Pauze();
		}
		if(!pauseStatus && GamePause){
			GamePause = false;
			// All tweens resume, then the two melody tweens are paused again so they stay stopped.
			HOTween.Play();
			HOTween.Pause("melody_up");
			HOTween.Pause("melody_down");
			if(!Settings.Mute)
			LevelMelody.Instance.GetComponent<AudioSource>().volume = 1;
			foreach(OTAnimatingSprite sprite in Cubes)
				sprite.Resume(true);
		}
	}

	/// <summary>
	/// Shows the defeat or win panel for the current state, then restarts melody_up unless muted.
	/// </summary>
	public void MelodyDown(){
		if (GameOver) {
			if(!Settings.Mute)
				new OTSound("defeat");
			NGUITools.SetActive (DefPanel, true);
		}else if(GameWin){
			if(!Settings.Mute)
				new OTSound("win");
			NGUITools.SetActive (WinPanel, true);
		}
		
		if(!Settings.Mute)
			HOTween.Restart("melody_up");
	}
	void LoadTitles(){
		Application.LoadLevel("Titles");
	}
	private bool NeedWin_level;
	
	private string lettermove = string.Empty;
	
	public static bool IsPosSimilar(Vector2 a, Vector2 b)
	{
		// Positions count as the same when both axes differ by less than 10 world units: (100,50)
		// and (108,41) match, while (100,50) and (110,50) do not.
		if(System.Math.Abs(a.x - b.x) < 10 && System.Math.Abs(a.y - b.y) < 10)
			return true;
		return false;
	}

	public void OnCancelRate(){
		NGUITools.SetActive (RatePanel, false);
	}
	public void OnRate(){
		NGUITools.SetActive (RatePanel, false);
		// isPushRate stops the rate panel from being offered again.
		Settings.isPushRate = true;
		Application.OpenURL ("market://details?id=com.example.cubepuzzle");
	}
}
