using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds a level of pack 4 on two boards, the floor (Grid) and the wall (Grid2). An object whose
/// PosX is past the floor stands on the wall: it is stored with its axes swapped and SizeArea
/// added, as Create_GUI.Save writes it, so wall cell (x, y) is read from (y + SizeArea, x).
/// </summary>
public class Level_CreatePack4 : MonoBehaviour
{
	public GFRectGrid Grid = null;
	public GFRectGrid Grid2 = null;

	[HideInInspector] public List<OTSprite> All = new List<OTSprite>();
	[HideInInspector] public List<OTAnimatingSprite> Cubes = new List<OTAnimatingSprite>();
	[HideInInspector] public List<OTSprite> Slibes = new List<OTSprite>();
	[HideInInspector] public int SizeArea = 0;
	[HideInInspector] public int MinMoves = 0;
	[HideInInspector] public string ShortWay = "";

	public GameObject ParentCubes;
	public GameObject ParentSlibes;
	public Help HelpScript;

	/// <summary>
	/// Level 100 is the editor's level, read through the X accessors as in Level_Create.
	/// </summary>
	public void Create()
	{
		HelpScript = FindObjectOfType(typeof(Help)) as Help;

		if (Settings.CurrentLevel != 100) {
			if (Settings.ActiveAnalytics && GoogleAnalytics.instance != null)
				GoogleAnalytics.instance.LogScreen ("LevelPack_" + Settings.CurrentLevelPack + "_Level_" + Settings.CurrentLevel);
			Settings.NameScreen = "LevelPack_" + Settings.CurrentLevelPack + "_Level_" + Settings.CurrentLevel;
			SizeArea = LevelDescriptions.GetSizeLevel (Settings.CurrentLevelPack, Settings.CurrentLevel);
			MinMoves = LevelDescriptions.GetMinMoveLevel (Settings.CurrentLevelPack, Settings.CurrentLevel);
			ShortWay = LevelDescriptions.GetShortWay (Settings.CurrentLevelPack, Settings.CurrentLevel);
		} else {
			SizeArea = LevelDescriptions.GetSizeLevelX ();
			MinMoves = LevelDescriptions.GetMinMoveLevelX ();
		}
		if (Settings.CurrentLevel > 2)
			Settings.isPlayMoreTwoLevels = false;

		Grid.spacing = Grid.size / SizeArea * 2;
		Grid2.spacing = Grid2.size / SizeArea * 2;

		List<Vector3> helpPoses = new List<Vector3>();
		PlayObject play;
		for (int count = 0; (play = GetPlayObject (count)) != null; count++) {
			GFRectGrid grid = GetBoard (play);
			if (play.Tag.StartsWith ("cube")) {
				CreateCube (play, grid);
			} else if (play.Tag.StartsWith ("force")) {
				// "<sprite>_<direction>": the arrow child is named after the direction, which the
				// gameplay reads back, and turned to match it.
				string dir = play.Prototype.Substring (play.Prototype.LastIndexOf ('_') + 1);
				OTSprite tile = CreateTile (play.Prototype.Remove (play.Prototype.LastIndexOf ('_')), play, grid, 10);
				OTSprite arrow = tile.transform.GetChild (0).GetComponent<OTSprite> ();
				arrow.name = dir + "_" + count + Settings.CurrentLevel;
				switch (dir) {
				case "up":
					arrow.rotation = 90;
					break;
				case "right":
					arrow.rotation = 0;
					break;
				case "down":
					arrow.rotation = -90;
					break;
				case "left":
					arrow.rotation = 180;
					break;
				}
			} else if (play.Tag.StartsWith ("help")) {
				helpPoses.Add (grid.GridToWorld (play.Pos));
			} else if (play.Tag != string.Empty) {
				CreateTile (play.Prototype, play, grid, -10);
			}
		}

		if (HelpScript != null) {
			HelpScript.Create4 = this;
			HelpScript.Init (helpPoses);
		}
		CreateStaticTiles (Grid);
		CreateStaticTiles (Grid2);
	}

	PlayObject GetPlayObject(int count)
	{
		if (Settings.CurrentLevel != 100)
			return LevelDescriptions.GetPLayObject (Settings.CurrentLevelPack, Settings.CurrentLevel, count);
		return LevelDescriptions.GetPLayObjectX (count);
	}

	/// <summary>
	/// The board the object stands on. A wall object's Pos is turned back from the stored form
	/// into its cell on Grid2, as Create_GUI.Create does.
	/// </summary>
	GFRectGrid GetBoard(PlayObject play)
	{
		if (play.Pos.x > SizeArea) {
			play.Pos = new Vector2 (play.Pos.y, play.Pos.x - SizeArea);
			return Grid2;
		}
		return Grid;
	}

	/// <summary>
	/// GridN tells Level_GUIPack4 which board the creature starts on.
	/// </summary>
	void CreateCube(PlayObject play, GFRectGrid grid)
	{
		OTAnimatingSprite cube = OT.CreateSprite (play.Prototype) as OTAnimatingSprite;
		CubePos cubePos = cube.GetComponent<CubePos> ();
		if (play.Prototype.Contains ("inverse"))
			cubePos.Inverse = true;
		if (play.Prototype.Contains ("connected"))
			cubePos.Connected = true;
		cubePos.GridN = grid == Grid ? 1 : 2;
		cubePos.DefaultEmotion ();
		cube.worldPosition = grid.GridToWorld (play.Pos);
		cube.size = grid.spacing - new Vector3 (2, 2, 0);
		cube.depth = -30;
		cube.visible = true;
		cube.registerInput = true;
		cube.draggable = false;
		cube.passive = true;
		cube.tag = "cube";
		Cubes.Add (cube);
		cube.ChildOf (ParentCubes);
	}

	/// <summary>
	/// The tile's shorter side is scaled to one cell, then grown by grow units.
	/// </summary>
	OTSprite CreateTile(string prototype, PlayObject play, GFRectGrid grid, float grow)
	{
		OTSprite tile = OT.CreateSprite (prototype);
		tile.worldPosition = grid.GridToWorld (play.Pos);
		float k = grid.spacing.x / Mathf.Min (tile.size.x, tile.size.y);
		tile.size = tile.size * k + new Vector2 (grow, grow);
		tile.depth = -20;
		tile.visible = true;
		tile.registerInput = true;
		tile.draggable = false;
		tile.passive = true;
		All.Add (tile);
		return tile;
	}

	/// <summary>
	/// The floor of one board as a checkerboard, with colliders off as in Level_Create.
	/// </summary>
	void CreateStaticTiles(GFRectGrid grid)
	{
		for (int i = 0; i < SizeArea * SizeArea; i++) {
			OTSprite newTile;
			if (SizeArea % 2 == 0)
				newTile = OT.CreateSprite ("slibe " + ((i + i / SizeArea) % 2 + 1));
			else
				newTile = OT.CreateSprite ("slibe " + (i % 2 + 1));
			newTile.worldPosition = grid.GridToWorld (new Vector3 (i / SizeArea + 0.5f, i % SizeArea + 0.5f, 0));
			newTile.worldSize = grid.spacing - new Vector3 (2, 2, 0);
			newTile.depth = -10;
			newTile.visible = true;
			newTile.registerInput = true;
			newTile.draggable = false;
			newTile.passive = true;
			newTile.collider.enabled = false;
			newTile.tag = "slibe";
			newTile.ChildOf (ParentSlibes);
			Slibes.Add (newTile);
		}
	}

	/// <summary>
	/// Rebuilds only the creatures, on restart. As in Level_Create, it takes the tag "cube" only.
	/// </summary>
	public void LoadCubes()
	{
		Cubes.ForEach (own => Destroy (own.gameObject));
		Cubes.Clear ();
		PlayObject play;
		for (int count = 0; (play = GetPlayObject (count)) != null; count++) {
			GFRectGrid grid = GetBoard (play);
			if (play.Tag == "cube")
				CreateCube (play, grid);
		}
	}

	public void ReCreate()
	{
		Cubes.ForEach (own => Destroy (own.gameObject));
		Cubes.Clear ();
		All.ForEach (own => Destroy (own.gameObject));
		All.Clear ();
		Slibes.ForEach (own => Destroy (own.gameObject));
		Slibes.Clear ();
		Create ();
	}
}
