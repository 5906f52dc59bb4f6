/*
 * Sizes a UIGrid's square cells to fit the screen width and scales each child to fit inside its
 * cell.
 */
using UnityEngine;

public class StretchGrid : MonoBehaviour {
    private int space= 20;
	private int sizetex= 68;

	// Use this for initialization
	void Start () {
		var t =transform;
		UIGrid grid = GetComponent<UIGrid> ();
        // Integer division, e.g. a 640-pixel screen with 4 per line gives (640-20)/4 = 155, and
        // children scale by 150/68 ≈ 2.21.
        var towidth = (Screen.width - space) / grid.maxPerLine;
		grid.cellWidth=towidth;
        grid.cellHeight = towidth;
        Vector3 position = new Vector3(towidth/2+space, t.localPosition.y, t.localPosition.z);
		t.localPosition = position;
		for(int j=0;j<t.childCount;j++){
			var child=t.GetChild(j);
            child.localScale = new Vector3((towidth - 5) / (float)sizetex, (towidth - 5) / (float)sizetex, 1);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
