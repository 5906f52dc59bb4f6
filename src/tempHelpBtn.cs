/*
 * On click, replaces the current level's objects with one entry per cube at its current grid cell,
 * each with tag and prototype "help".
 */
using UnityEngine;

public class tempHelpBtn : MonoBehaviour {

	public Level_Create levelCreate;
	public Level_GUI LevelGui;
	public Level_CreatePack4 levelCreate4;
	public Level_GUIPack4 LevelGui4;
	public Camera GameCamera;

	// Use this for initialization
	void Start () {
		// WayControl adds this component at runtime, so the links are found here. OnClick handles
		// whichever level type exists.
		levelCreate = FindObjectOfType<Level_Create>();
		LevelGui = FindObjectOfType<Level_GUI>();
		levelCreate4 = FindObjectOfType<Level_CreatePack4>();
		LevelGui4 = FindObjectOfType<Level_GUIPack4>();
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnClick ()
	{
		if (levelCreate != null) {
			// Numbering starts at the object count GetLevel reports before the list is cleared;
			// the edits sit between LevelDescriptions.open and close.
			int number = LevelDescriptions.GetLevel(Settings.CurrentLevelPack, Settings.CurrentLevel).Objects.Count;
			LevelDescriptions.open();
			LevelDescriptionXml level = LevelDescriptions.Read.AddPack(Settings.CurrentLevelPack).AddLevel(Settings.CurrentLevel);
			level.Objects.Clear();
			foreach (var cube in levelCreate.Cubes) {
				// Grid coordinates use the same rounded x − 0.5 convention as the XML positions.
				level.AddObject(new ObjectDescriptionXml(number, Mathf.Round(levelCreate.Grid.WorldToGrid(cube.position).x - 0.5f),
					Mathf.Round(levelCreate.Grid.WorldToGrid(cube.position).y - 0.5f), "help", "help"));
				number++;
			}
			LevelDescriptions.close(); 
		}
		if (levelCreate4 != null) {
			int number = LevelDescriptions.GetLevel(Settings.CurrentLevelPack, Settings.CurrentLevel).Objects.Count;
			LevelDescriptions.open();
            LevelDescriptionXml level = LevelDescriptions.Read.AddPack(Settings.CurrentLevelPack).AddLevel(Settings.CurrentLevel);
            level.Objects.Clear();
			foreach (var cube in levelCreate4.Cubes) {
				// Cubes on the second grid are projected onto that grid's own plane. Their axes are
				// swapped and SizeArea is added, so both grids share one index space.
				if(cube.GetComponent<CubePos>().GridN == 1) {
					// The cube's screen point is cast as a camera ray onto PlaneGrid, and the hit
					// is converted to a cell of Grid.
					Ray ray = LevelGui4.GameCamera.ScreenPointToRay (LevelGui4.GameCamera.WorldToScreenPoint(cube.transform.position));
					float dist;
					LevelGui4.PlaneGrid.Raycast (ray, out dist);
					Vector3 intersection = ray.GetPoint (dist);
					Vector3 cell = LevelGui4.Grid.WorldToGrid(intersection);
					level.AddObject(new ObjectDescriptionXml(number,Mathf.Round(cell.x - 0.5f),Mathf.Round(cell.y - 0.5f),"help","help"));
				} else
				{
					// Other cubes are cast onto PlaneGrid2 and Grid2. The axes are swapped and
					// SizeArea is added, e.g. cell (2.7, 1.2) with SizeArea 5 gives 6 and 2.
					Ray ray = LevelGui4.GameCamera.ScreenPointToRay (LevelGui4.GameCamera.WorldToScreenPoint(cube.transform.position));
					float dist;
					LevelGui4.PlaneGrid2.Raycast (ray, out dist);
					Vector3 intersection = ray.GetPoint (dist);
					Vector3 cell = LevelGui4.Grid2.WorldToGrid(intersection);
					level.AddObject(new ObjectDescriptionXml(number,Mathf.Round(cell.y - 0.5f) + levelCreate4.SizeArea,Mathf.Round(cell.x - 0.5f),"help","help"));
				}
				number++;
			}
			LevelDescriptions.close(); 
		}
	}
}
