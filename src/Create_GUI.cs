/*
 * Runs a level editor with two square grids: Grid for sprites above y = 0 and Grid2 for sprites
 * below it, with a palette row of draggable prototypes near y = -375. Start builds the palette and
 * calls Create, which loads the level's objects and lays out checkerboard "slibe" cells. Drag
 * callbacks spawn, move, replace or delete sprites. The All and Slibes lists track what has been
 * spawned, so that resizing, reloading and clearing can rescale or destroy it. Save writes
 * positions back in the same encoding that Create decodes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Class Create GUI for(2) level.
/// </summary>
public class Create_GUI : MonoBehaviour {

	public GFRectGrid Grid;
	public GFRectGrid Grid2;
	OTObject ObjOnDrop;
	/// <summary>
	/// Number of cells per grid side. BackSizeArea keeps the previous value so ChangeSize can read
	/// positions with the old spacing.
	/// </summary>
	int SizeArea=4;
	int BackSizeArea=4;
	Vector3 StartPosDrag;
	string Prototype;

	/// <summary>
	/// True when the current drag began in the palette row (y &lt;= -300). In that case a drop
	/// spawns a copy instead of moving the dragged sprite.
	/// </summary>
	bool isCreate;
	public Transform ParentPrototypes;

	[HideInInspector]
	public List<OTSprite> All=new List<OTSprite>();
	[HideInInspector]
	public List<OTAnimatingSprite> Cubes=new List<OTAnimatingSprite>();
	[HideInInspector]
	public List<OTSprite> Slibes=new List<OTSprite>();
	[HideInInspector]
	public List<GameObject> Escapes=new List<GameObject>();

	[HideInInspector]
	OTSprite newTile2;
	OTAnimatingSprite newTile;
	OTTween mytween;
	public GameObject ParentCubes;
	public GameObject PrefabEscape;
	/// <summary>
	/// Suffix for renamed arrow children. The prefix before '-' carries the direction, which Save
	/// reads back.
	/// </summary>
	int turnCount=0;

    void Start () {
        int count = 0;
		// Children tagged "slibe" are skipped. Each other child becomes a palette sprite 50 units
		// right of the previous one, starting at x = -200, so the third sits at x = -100. Palette
		// sprites get no onInput handler and are not added to All.
		for (int i=0; i<ParentPrototypes.childCount; i++) {
			Transform child = ParentPrototypes.GetChild (i);
		    if (child.tag == "slibe") continue;
		    OTSprite sprite = OT.CreateSprite(child.name);
		    sprite.passive = true;
		    sprite.position = new Vector2(-200 + count*50, -375);
		    sprite.size = new Vector2(50, 50);
		    sprite.visible = true;
		    sprite.registerInput = true;
		    sprite.draggable = true;
		    sprite.onDragStart = _OnDragStart;
		    sprite.onDragEnd = _OnDragEnd;
		    sprite.dragAlpha = 0.5f;
		    sprite.dragDepth = -40;
		    count++;
		}
		Create ();
	}
	
	/// <summary>
	/// Maps a zero-based cell to a centred coordinate in the range -0.5..0.5. With SizeArea 4, cell
	/// (0,0) gives (0.125 - 0.5, 0.5 - 0.125) = (-0.375, 0.375). A negative index returns zero.
	/// </summary>
	Vector2 GetPos(int row,int column){
		if(row<0 || column<0)
			return Vector2.zero;
		row=row+1;
		column=column+1;
		return new Vector2((1.0f/SizeArea*(column-1)+1.0f/SizeArea/2.0f)-0.5f,0.5f-(1.0f/SizeArea*(row-1)+1.0f/SizeArea/2.0f));
	}


	void _OnDragStart(OTObject owner)
	{
		Prototype = owner.protoType;
		StartPosDrag = owner.worldPosition;
		isCreate=true;
		// -300 is the line that separates the palette row from both grids.
		if (StartPosDrag.y > -300)
			isCreate = false;

	}

	void _OnDragEnd(OTObject owner){

		// A drop with no target, or onto the palette row, sends a palette item back to its start.
		// A placed sprite is instead removed from All and destroyed.
		if (owner.dropTarget == null || owner.dropTarget.worldPosition.y<-300) {
			if(isCreate)
				owner.position = StartPosDrag;
			else {
				All.Remove((OTSprite)owner);
				Destroy (owner.gameObject);
			}
		} else {

			// Dropping onto a non-slibe sprite replaces it. Unity's Destroy is deferred to the end
			// of the frame, so the target's worldPosition can still be read afterwards.
			if(owner.dropTarget.tag!="slibe"){
				All.Remove((OTSprite)owner.dropTarget);
				Destroy(owner.dropTarget.gameObject);
				owner.position = owner.dropTarget.worldPosition;
			}
			else owner.position = owner.dropTarget.worldPosition;
			
			// The palette sprite returns home, and a copy is spawned at the target and scaled
			// against Grid.spacing.x. Example: spacing 100 and a 50x40 sprite give scale 2.5, so
			// 125x100, then minus 5 gives 120x95.
			if(isCreate){
				owner.position = StartPosDrag;
				OTSprite created = OT.CreateSprite(Prototype);
				created.position = owner.dropTarget.worldPosition;
				float scale = Grid.spacing.x / Mathf.Min(created.size.x,created.size.y);
				created.size=created.size*scale-new Vector2(5,5);
				created.visible=true;
				created.registerInput=true;
				created.draggable=true;
				created.onDragStart=_OnDragStart;
				created.onDragEnd=_OnDragEnd;
				created.onInput=_onInput;
				created.passive=true;
				created.depth=-50;
				created.dragAlpha=0.5f;
				All.Add(created);
			}
		}
	}

	void _onInput(OTObject owner){
		// Acts only on mouse release over a "force" sprite with a child. The arrow turns -90
		// degrees and its name steps up -> right -> down -> left -> up.
		if(Input.GetMouseButtonUp(0) && owner.tag=="force" && owner.otTransform .childCount>0){
			turnCount++;
			OTObject child = owner.otTransform.GetChild(0).GetComponent<OTSprite>();
			child.rotation -= 90;
			if(child.name.StartsWith("up"))
				child.name="right-"+turnCount;
			else if(child.name.StartsWith("right"))
				child.name="down-"+turnCount;
			else if(child.name.StartsWith("down"))
				child.name="left-"+turnCount;
			else if(child.name.StartsWith("left"))
				child.name="up-"+turnCount;
		}
	}

    //Increase level market width by +1
	void Increase(){
		// The cull runs before SizeArea grows, so it tests against the old bound. Spacing is size
		// / SizeArea * 2: a size of 200 gives 100 at 4 cells and 80 at 5.
		All.RemoveAll (DeleteTiles);
		Slibes.ForEach (own => {Destroy (own.gameObject);});
		Slibes.Clear ();
        BackSizeArea = SizeArea;
		SizeArea++;
		Grid.spacing = Grid.size/SizeArea*2;
		Grid2.spacing = Grid2.size/SizeArea*2;
		All.ForEach (ChangeSize);
		CreateStaticTiles ();
	}

    //Decrease level market width by -1
    void Decrease()
    {
        // Unlike Increase, the cull here runs after SizeArea shrinks, so sprites beyond the
        // smaller bound are destroyed before rescaling.
        Slibes.ForEach(own => { Destroy(own.gameObject); });
        Slibes.Clear();
        BackSizeArea = SizeArea;
        SizeArea--;
        All.RemoveAll(DeleteTiles);
        Grid.spacing = Grid.size / SizeArea * 2;
        Grid2.spacing = Grid2.size / SizeArea * 2;
        All.ForEach(ChangeSize);
        CreateStaticTiles();
    }

    /// <summary>
    /// Converts the sprite to grid coordinates using the old spacing, then back to world
    /// coordinates using the new spacing, so it keeps its cell index. To do this it temporarily
    /// sets the old spacing on the grid and restores the new one. Palette sprites (y &lt;= -300)
    /// are left alone.
    /// </summary>
    void ChangeSize(OTSprite owner){
		if(owner.worldPosition.y>-300){
			if (owner.worldPosition.y > 0) {
				Grid.spacing = Grid.size/BackSizeArea*2;
				Vector3 gridField=Grid.WorldToGrid(owner.position);
				Grid.spacing = Grid.size/SizeArea*2;
				owner.position=Grid.GridToWorld(gridField);
				float scale = Grid.spacing.x / Mathf.Min(owner.size.x,owner.size.y);
				owner.size=owner.size*scale-new Vector2(5,5);
			} else {
				Grid2.spacing = Grid2.size/BackSizeArea*2;
				Vector3 gridField=Grid2.WorldToGrid(owner.position);
				Grid2.spacing = Grid2.size/SizeArea*2;
				owner.position=Grid2.GridToWorld(gridField);
				float scale = Grid2.spacing.x / Mathf.Min(owner.size.x,owner.size.y);
				owner.size=owner.size*scale-new Vector2(5,5);
			}
		}
	}

	void SwitchRegInp(OTSprite owner){
		owner.registerInput = !owner.registerInput;
		owner.draggable = !owner.draggable;
	}

	/// <summary>
	/// Predicate for RemoveAll. It destroys a placed sprite whose grid x or y exceeds SizeArea and
	/// returns true so the list drops it too.
	/// </summary>
	bool DeleteTiles(OTSprite owner){
		if(owner.worldPosition.y>-300){
			if (owner.worldPosition.y > 0) {
				if(Grid.WorldToGrid (owner.position).x>SizeArea){
					Destroy(owner.gameObject);
					return true;
				}
				else if(Grid.WorldToGrid (owner.position).y>SizeArea){
					Destroy(owner.gameObject);
					return true;
				}
			} else {
				if(Grid2.WorldToGrid (owner.position).x>SizeArea){
					Destroy(owner.gameObject);
					return true;
				}
				else if(Grid2.WorldToGrid (owner.position).y>SizeArea){
					Destroy(owner.gameObject);
					return true;
				}
			}
		}
		return false;
	}

    //Create level
    public void Create () {
		int i = 0;
		// Objects are read by index until GetPLayObjectX returns null. Setting i to -1 then ends
		// the loop.
		SizeArea = LevelDescriptions.GetSizeLevelX ();
		Grid.spacing = Grid.size/SizeArea*2;
		Grid2.spacing = Grid2.size/SizeArea*2;
		while (i>=0) {
            PlayObject objectLevel = LevelDescriptions.GetPLayObjectX(i);
		    if (objectLevel == null)
		    {
                i = -1;
		    }
		    else
		    {
		        i++;

                GFRectGrid gridToSpawn;
                // An x beyond SizeArea marks a Grid2 object: x is reduced by SizeArea and the axes
                // are swapped. With SizeArea 4, (6.5, 1.5) becomes (2.5, 1.5) and then (1.5, 2.5).
                // This changes objectLevel.Pos in place.
                if (objectLevel.Pos.x > SizeArea)
                {
                    objectLevel.Pos.x = objectLevel.Pos.x - SizeArea;
                    var temp = objectLevel.Pos.x;
                    objectLevel.Pos.x = objectLevel.Pos.y;
                    objectLevel.Pos.y = temp;
                    gridToSpawn = Grid2;
                }
                else
                {
                    gridToSpawn = Grid;
                }
                
		        // A force prototype stores its direction after the last '_'. For example,
		        // "name_left" spawns "name", renames child 0 to "left-<i>" and sets its rotation
		        // to 180. Force sprites grow by 10, while other sprites shrink by 5.
		        if(objectLevel.Tag.StartsWith("force")){
					string name = objectLevel.Prototype.Remove (objectLevel.Prototype.LastIndexOf ('_'));
					string dir=objectLevel.Prototype.Substring(objectLevel.Prototype.LastIndexOf ('_') + 1);
					newTile2 = OT.CreateSprite (name);
					Transform arrow= newTile2.transform.GetChild (0);
					arrow.name=dir+"-"+i;
					switch (dir){
						case "up":arrow.GetComponent<OTObject>().rotation=90;break;
						case "right":arrow.GetComponent<OTObject>().rotation=0;break;
						case "down":arrow.GetComponent<OTObject>().rotation=-90;break;
						case "left":arrow.GetComponent<OTObject>().rotation=180;break;
					}
					newTile2.worldPosition = gridToSpawn.GridToWorld(objectLevel.Pos);
					float scale = gridToSpawn.spacing.x / Mathf.Min(newTile2.size.x,newTile2.size.y);
					newTile2.size=newTile2.size*scale+new Vector2(10,10);
					newTile2.depth=-50;
					newTile2.visible=true;
					newTile2.registerInput=true;
					newTile2.draggable=true;
					newTile2.passive=true;
					newTile2.onDragStart=_OnDragStart;
					newTile2.onDragEnd=_OnDragEnd;
					newTile2.onInput=_onInput;
					newTile2.dragAlpha=0.5f;
					All.Add (newTile2);
				}
				else if(objectLevel.Tag!=""){
					newTile2 = OT.CreateSprite (objectLevel.Prototype);
					newTile2.worldPosition = gridToSpawn.GridToWorld(objectLevel.Pos);
					float scale = gridToSpawn.spacing.x / Mathf.Min(newTile2.size.x,newTile2.size.y);
					newTile2.size=newTile2.size*scale-new Vector2(5,5);
					newTile2.depth=-50;
					newTile2.visible=true;
					newTile2.registerInput=true;
					newTile2.draggable=true;
					newTile2.passive=true;
					newTile2.onDragStart=_OnDragStart;
					newTile2.onDragEnd=_OnDragEnd;
					newTile2.onInput=_onInput;
					newTile2.dragAlpha=0.5f;
					All.Add (newTile2);
				}
			}
		}
		CreateStaticTiles ();
	}

	void Update () {
	}

	void OnGUI(){
	}

	void CreateStaticTiles ()
	{
		// Builds SizeArea * SizeArea cells per grid, placing cell i at column i / SizeArea and row
		// i % SizeArea. With an even size, adding the column index keeps neighbours different: at
		// SizeArea 4, i = 0 gives "slibe 1" and i = 4 gives "slibe 2". With an odd size, i % 2
		// alone already alternates across columns.
		for (int i=0; i<SizeArea*SizeArea; i++) {
		    OTSprite slibe;
		    if (SizeArea % 2 == 0)
		    {
		        slibe = OT.CreateSprite("slibe " + (((i + (i / SizeArea)) % 2) + 1));
		    }
		    else
		    {
		        slibe = OT.CreateSprite("slibe " + ((i % 2) + 1));
		    }
			slibe.worldPosition = Grid.GridToWorld (new Vector3 (i/SizeArea+0.5f, i%SizeArea+0.5f, 0));
			// The 2-unit reduction leaves a visible gap between cells.
			slibe.worldSize=Grid.spacing-new Vector3(2,2,0);
			slibe.depth=-10;
			slibe.visible=true;
			slibe.registerInput=true;
			slibe.draggable=false;
			slibe.passive=true;
			slibe.collider.enabled=true;
			slibe.tag="slibe";
			Slibes.Add(slibe);
		}
		for (int i=0; i<SizeArea*SizeArea; i++) {
            OTSprite slibe;
            if (SizeArea % 2 == 0)
            {
                slibe = OT.CreateSprite("slibe " + (((i + (i / SizeArea)) % 2) + 1));
            }
            else
            {
                slibe = OT.CreateSprite("slibe " + ((i % 2) + 1));
            }
			slibe.worldPosition = Grid2.GridToWorld (new Vector3 (i/SizeArea+0.5f, i%SizeArea+0.5f, 0));
            slibe.worldSize = Grid2.spacing - new Vector3(2, 2, 0); 
			slibe.depth=-10;
			slibe.visible=true;
			slibe.registerInput=true;
			slibe.draggable=false;
			slibe.passive=true;
			slibe.collider.enabled=true;
			slibe.tag="slibe";
			Slibes.Add(slibe);
		}
	}

    //Recreate level
	public void ReCreate () {
		// Destroys every tracked object and empties each list before Create reloads the level, so
		// nothing is duplicated.
		Cubes.ForEach (own => {Destroy (own.gameObject);});
		Cubes.Clear ();
		
		All.ForEach (own => {Destroy (own.gameObject);});
		All.Clear ();
		
		Slibes.ForEach (own => {Destroy (own.gameObject);});
		Slibes.Clear ();

		Escapes.ForEach (Destroy);
		Escapes.Clear ();

		Create ();
	}

    //Save level (new level)
	public void Save(){
		LevelDescriptions.CreateNew ();
		// Starts a new level description and records the current SizeArea.
		LevelDescriptions.AddLevel (SizeArea,200,//Test
		                            4,100);//Test
		PlayObject[] playObjects = new PlayObject[All.Count];
		int ii = 0;
		foreach (OTSprite owner in All) {
			PlayObject playObject=new PlayObject();
			// This is the inverse of Create's decoding: Grid2 positions are axis-swapped and
			// shifted by SizeArea. With SizeArea 4, grid (1.5, 2.5) is stored as (6.5, 1.5).
			if(owner.position.y>0){
				playObject.Pos=Grid.WorldToGrid(owner.position);
			}
			else{
				playObject.Pos=Grid2.WorldToGrid(owner.position);
				float temp=playObject.Pos.x;
				playObject.Pos.x=playObject.Pos.y+SizeArea;
				playObject.Pos.y=temp;
			}
			if(owner.tag=="force"){
				// Rebuilds the "_direction" suffix from the child's name prefix, so a child named
				// "down-3" yields protoType + "_down".
				playObject.Prototype=owner.protoType+"_"+owner.transform.GetChild(0).name.Remove(owner.transform.GetChild(0).name.IndexOf('-'));
			}
			else{
				playObject.Prototype=owner.protoType;
			}
			playObject.Tag=owner.tag;
			playObject.Id=ii;
			playObjects[ii++]=playObject;
		}
		LevelDescriptions.AddObjects (4, 100, playObjects);
		// Leaves the editor scene after saving.
		Application.LoadLevel ("ChooseScene");
	}

    //Save level (current level)
	public void ReSave(){
		LevelDescriptions.Resave ();
	}

    //Renumber pack 4 and save it
	public void ChangeNum(){
		LevelDescriptions.ChangeNum ();
	}

    //Clear level market
	public void Clear(){
		// Only placed sprites are destroyed. Slibe cells and palette sprites remain.
		All.ForEach (sprite => {Destroy (sprite.gameObject);});
		All.Clear ();
	}
}
