using UnityEngine;

/// <summary>
/// One object of a level as the builders and the level files hand it on. Pos is the cell centre,
/// the stored cell index plus 0.5.
/// </summary>
public class PlayObject {
	public int Id;
	public Vector2 Pos;
	public string Tag = string.Empty;
	public string Prototype = string.Empty;
}
