/*
 * Builds a puzzle level from per-level object records. It asks LevelDescriptions for records by
 * index until one comes back null, spawns an Orthello sprite for each, sizes it from the grid
 * spacing, and fills three lists that Level_GUI reads directly: Cubes, All and Slibes. Cube
 * records become animated sprites under ParentCubes, force and other records go into All, and help
 * records only yield positions that are handed to the Help component. A checkerboard of floor
 * tiles is laid last. LoadCubes rebuilds just the cubes, and ReCreate tears everything down and
 * rebuilds; both empty the existing lists rather than replacing them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Параметры для кубика-объекта в уровне
/// </summary>
[System.Xml.Serialization.XmlRoot("Object")]
public class ObjectDescriptionXml
{
	
	/// <summary>
	/// id объекта
	/// </summary>
	[System.Xml.Serialization.XmlAttribute("id")]
	public int Id;
	/// <summary>
	/// Координата по X
	/// </summary>
	[System.Xml.Serialization.XmlAttribute("PosX")]
	public float PosX;
	/// <summary>
	/// Координата по Y
	/// </summary>
	[System.Xml.Serialization.XmlAttribute("PosY")]
	public float PosY;
	/// <summary>
	/// Тэг объекта
	/// </summary>
	[System.Xml.Serialization.XmlAttribute("Tag")]
	public string Tag;
	/// <summary>
	/// Deafult Constructor
	/// </summary>
	public ObjectDescriptionXml() { }

	[System.Xml.Serialization.XmlAttribute("Prototype")]
	public string Prototype;

	/// <summary>
	/// Инициализирует новый экземпляр класса ObjectDescriptionXml
	/// </summary>
	/// <param name="id">int, id объекта</param>
	/// <param name="posX">float, Координата по X</param>
	/// <param name="posY">float, Координата по Y</param>
	/// <param name="tag">string, Тэг объекта</param>
	/// <param name="prototype">string, Прототип объекта</param>
	public ObjectDescriptionXml(int id, float posX, float posY, string tag, string prototype) {
		this.Id  = id;
		this.PosX  = posX;
		this.PosY  = posY;
		this.Tag = tag;
		Prototype = prototype;
	}
}

/// <summary>
/// Класс создает уровень из файла xml.
/// </summary>
public class Level_Create : MonoBehaviour
{
	
	/// <summary>
	/// Public link to the Grid
	/// </summary>
	public GFRectGrid Grid = null;

	/// <summary>
	/// All holds force and other non-cube tiles, Cubes the player pieces, and Slibes the floor
	/// tiles. Level_GUI keeps references to the first two lists, so they are emptied and refilled
	/// in place, never reassigned.
	/// </summary>
	[HideInInspector] public List<OTSprite> All = new List<OTSprite>();
	[HideInInspector] public List<OTAnimatingSprite> Cubes = new List<OTAnimatingSprite>();
	[HideInInspector] public List<OTSprite> Slibes = new List<OTSprite>();
	/// <summary>
	/// Размер игрового поля.
	/// </summary>
	[HideInInspector] public int SizeArea = 0;

	/// <summary>
	/// MinMoves and ShortWay are looked up per level in Create; ShortWay is left unchanged when
	/// CurrentLevel is 100.
	/// </summary>
	[HideInInspector] public int MinMoves = 0;
	[HideInInspector] public string ShortWay = "";

	/// <summary>
	/// Scratch references to the last sprite spawned; they carry no state between calls.
	/// </summary>
	private OTSprite newTile2;
	private OTAnimatingSprite newTile;

	public GameObject ParentCubes;
	public GameObject ParentSlibes;

	private TextAsset current;
	public Help HelpScript;

	/// <summary>
	///  Создает уровень
	/// </summary>
	public void Create()
	{
		// Help is optional and is looked up on each call, so ReCreate binds to whatever instance
		// exists at that time.
		HelpScript = FindObjectOfType(typeof(Help)) as Help;

		// CurrentLevel 100 takes the X variants of LevelDescriptions throughout this class and
		// skips the screen logging.
		if (Settings.CurrentLevel != 100) {
						if (Settings.ActiveAnalytics && GoogleAnalytics.instance != null)
								GoogleAnalytics.instance.LogScreen ("LevelPack_" + Settings.CurrentLevelPack + "_Level_" + Settings.CurrentLevel);
						Settings.NameScreen = "LevelPack_" + Settings.CurrentLevelPack + "_Level_" + Settings.CurrentLevel;
				}

				if (Settings.CurrentLevel > 2)
						Settings.isPlayMoreTwoLevels = false;


		int count = 0;
		if (Settings.CurrentLevel != 100) {
			SizeArea = LevelDescriptions.GetSizeLevel (Settings.CurrentLevelPack, Settings.CurrentLevel);
			MinMoves = LevelDescriptions.GetMinMoveLevel (Settings.CurrentLevelPack, Settings.CurrentLevel);
			ShortWay = LevelDescriptions.GetShortWay (Settings.CurrentLevelPack, Settings.CurrentLevel);
			
		} else {
			SizeArea = LevelDescriptions.GetSizeLevelX();
			MinMoves = LevelDescriptions.GetMinMoveLevelX();
			
		}
		// Cell size is Grid.size divided by SizeArea and doubled, so Grid.size 320 with SizeArea 4
		// gives a spacing of 160 on each axis. Every tile size below and in CreateStaticTiles
		// depends on it, so it must be set before any sprite is spawned.
		Grid.spacing = Grid.size / SizeArea * 2;

		// Help positions are collected during the loop and handed to Help only after every object
		// has been spawned.
		List<Vector3> helpPoses = new List<Vector3>();

		// count is the record index; a null record marks the end, and setting count to -1 exits
		// the loop.
		while (count >= 0) {
			PlayObject play;

			if (Settings.CurrentLevel != 100) {
				play = LevelDescriptions.GetPLayObject (
				Settings.CurrentLevelPack, 
				Settings.CurrentLevel, 
				count);

			} else {
				play = LevelDescriptions.GetPLayObjectX(count);
			}

			if (play == null)
					count = -1;
			else {
				count++;
					// создаем куб
				if (play.Tag != string.Empty) {
						// Any tag starting with cube spawns a player piece. The prototype name
						// also carries the inverse and connected flags, which CubePos keeps for
						// Level_GUI's movement.
						if (play.Tag.StartsWith ("cube")) {
							newTile = OT.CreateSprite (play.Prototype) as OTAnimatingSprite;
								newTile.GetComponent<CubePos> ().DefaultEmotion ();
							if (play.Prototype.Contains ("inverse"))
									newTile.GetComponent<CubePos> ().Inverse = true;
							if (play.Prototype.Contains ("connected"))
									newTile.GetComponent<CubePos> ().Connected = true;

							newTile.worldPosition = Grid.GridToWorld (play.Pos);
							// Cubes fill a cell minus 2 units. Depth -30, against -20 for tiles
							// and -10 for the floor, sets their layering.
							newTile.size = Grid.spacing - new Vector3(2,2,0);

							newTile.depth = -30;
							newTile.visible = true;
							newTile.registerInput = true;
							newTile.draggable = false;
							newTile.passive = true;
							newTile.tag = "cube";
							Cubes.Add (newTile);
						newTile.ChildOf(ParentCubes);
						
				} else if (play.Tag.StartsWith ("force")) {
					// Force prototypes end in _direction and are split on the last underscore, so
					// force_up gives sprite name force and direction up.
					string name = play.Prototype.Remove (play.Prototype.LastIndexOf ('_'));
					string dir = play.Prototype.Substring (play.Prototype.LastIndexOf ('_') + 1);
					newTile2 = OT.CreateSprite (name);
					OTSprite arrow = newTile2.transform.GetChild (0).GetComponent<OTSprite> ();
					// The arrow child's name begins with the direction, which Level_GUI reads back
					// by prefix when a cube lands on this tile.
					arrow.name = dir + "_" + count + Settings.CurrentLevel;
					// Rotation is in degrees with right as 0, so up is 90 and left is 180; an
					// unknown suffix leaves the arrow as created.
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
					newTile2.worldPosition = Grid.GridToWorld (play.Pos);
					// Scales the sprite so its shorter side equals one cell, then adds 10. A 64x32
					// sprite with spacing 80 gives k1 2.5, so it becomes 160x80 and then 170x90.
					float k1 = Grid.spacing.x / Mathf.Min (newTile2.size.x, newTile2.size.y);
					newTile2.size = newTile2.size * k1 + new Vector2 (10, 10);
					newTile2.depth = -20;
					newTile2.visible = true;
					newTile2.registerInput = true;
					newTile2.draggable = false;
					newTile2.passive = true;
					All.Add (newTile2);

				} else if (play.Tag.StartsWith ("help")) {
					// Help records spawn nothing; only their world position is kept.
					helpPoses.Add(Grid.GridToWorld (play.Pos));
				} else {

					newTile2 = OT.CreateSprite (play.Prototype);
					newTile2.worldPosition = Grid.GridToWorld (play.Pos);
					float k = Grid.spacing.x / Mathf.Min (newTile2.size.x, newTile2.size.y);
					// Same scaling as force tiles, but made 10 smaller instead of 10 larger.
					newTile2.size = newTile2.size * k - new Vector2 (10, 10);
					newTile2.depth = -20;
					newTile2.visible = true;
					newTile2.registerInput = true;
					newTile2.draggable = false;
					newTile2.passive = true;
					All.Add (newTile2);
				}
					} // play
						} // else count
		} // while

		// Help receives this instance as Create before Init gets the positions.
		if(HelpScript != null)
		{
			HelpScript.Create = this;
			HelpScript.Init(helpPoses);
		}
		CreateStaticTiles ();
	} // void

	/// <summary>
	/// Обновление класса. Не передаем.
	/// </summary>
	void Update()
	{}


	void OnGUI()
	{
	}

	private void CreateStaticTiles()
	{
		// Lays SizeArea squared floor tiles column by column. Index i sits at column i / SizeArea
		// and row i % SizeArea, offset by 0.5 to the cell centre.
		for (int i = 0; i < SizeArea * SizeArea; i++) {
			OTSprite newTile;
			// Alternates the two floor sprites as a checkerboard. With an odd size, i % 2 alone
			// flips between columns. With an even size, i / SizeArea shifts the parity per column:
			// for SizeArea 4, column 0 gets 1,2,1,2, and i 4 gives (4+1)%2+1 = 2, so column 1
			// starts with 2.
			if(SizeArea % 2 == 0)
				newTile = OT.CreateSprite("slibe " + ((i + i  / SizeArea) % 2 + 1));
			else
				newTile = OT.CreateSprite("slibe " + (i % 2 + 1));
			
			newTile.worldPosition = Grid.GridToWorld(new Vector3(i / SizeArea + 0.5f, i % SizeArea + 0.5f , 0));
			newTile.worldSize = Grid.spacing - new Vector3(2,2,0);
			newTile.depth = -10;
			newTile.visible = true;
			newTile.registerInput = true;
			newTile.draggable = false;
			newTile.passive = true;
			// The floor's collider is disabled so it takes no input.
			newTile.collider.enabled = false;
			newTile.tag = "slibe";
			newTile.ChildOf(ParentSlibes);
			Slibes.Add(newTile);
		}
	}

	public void LoadCubes()
	{
		// Only cubes are replaced; other tiles and the floor stay. Destroying first and then
		// clearing the same list keeps Level_GUI's reference current.
		Cubes.ForEach(own => Destroy(own.gameObject));
		Cubes.Clear();
		int count = 0;
		while (count >= 0) {
			PlayObject play;
			
			if (Settings.CurrentLevel != 100) {
				play = LevelDescriptions.GetPLayObject (
					Settings.CurrentLevelPack, 
					Settings.CurrentLevel, 
					count);

			} else {
				play = LevelDescriptions.GetPLayObjectX(count);
			}
			if (play == null)
				count = -1;
			else {
				count++;
				// создаем куб
				if (play.Tag == "cube") {
					newTile = OT.CreateSprite(play.Prototype) as OTAnimatingSprite;
					if (play.Prototype.Contains ("inverse"))
						newTile.GetComponent<CubePos> ().Inverse = true;
					if (play.Prototype.Contains ("connected"))
						newTile.GetComponent<CubePos> ().Connected = true;

					newTile.GetComponent<CubePos> ().DefaultEmotion ();
					newTile.worldPosition = Grid.GridToWorld(play.Pos);
					newTile.size = Grid.spacing - new Vector3(2,2,0);
					newTile.depth = -30;
					newTile.visible = true;
					newTile.registerInput = true;
					newTile.draggable = false;
					newTile.passive = true;
					newTile.tag = "cube";
					Cubes.Add(newTile);
					newTile.ChildOf(ParentCubes);
					
				} 
			} // else count
		} // while
	}
	public void ReCreate()
	{
		// All three lists are destroyed and cleared before Create refills them, since Create only
		// appends.
		Cubes.ForEach(own => Destroy(own.gameObject));
		Cubes.Clear();
		All.ForEach(own => Destroy(own.gameObject));
		All.Clear();
		Slibes.ForEach(own => Destroy(own.gameObject));
		Slibes.Clear();
		Create();
	}
}
