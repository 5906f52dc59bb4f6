/*
 * Runs the pieces of a grid puzzle built on sprite and tween libraries. Each cube is tweened to a
 * target cell, and a collision rewinds that tween with an explosion effect, while the cube's eye
 * and mouth sprites play random or triggered expressions. Other components pulse an exit marker,
 * size a grid and a tutorial table to the screen, and show an averaged frame rate. Level data is
 * XML: a built-in resource is loaded once for reading, and an editable copy under
 * persistentDataPath is opened, changed and written back by paired open/close calls.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using Holoville.HOTween;

/// <summary>
/// One cube piece. Its move tween uses CurNum as its HOTween int id, so Kill and PlayBackwards
/// reach only this cube's move. A rewind ends in Callback, which resets the flags and sends the
/// same EndTween message that a finished move sends.
/// </summary>
public class CubePos : MonoBehaviour
{
    /// <summary>
    /// Given in Start from the static counter, so each cube gets a different tween id. Count is
    /// only incremented, never reset, in this class.
    /// </summary>
    public int CurNum;
    private OTAnimatingSprite Cube;
    
    public GameObject Scripts;
    public GameObject PrefabExplosion;

    public bool Connected = false;
    public bool Inverse;

    /// <summary>
    /// True while the move tween plays backwards after a collision. Together with Move, the test
    /// Move &amp;&amp; !Return means "moving forward" throughout the class.
    /// </summary>
    public bool Return = false;

    public bool Move = false;

    public bool notGo = false;
    /// <summary>
    /// Compared with DestGrid in CheckMove. When it is 2, PlaySeeSide mirrors the x direction.
    /// </summary>
    public int GridN = 1;

    /// <summary>
    /// Target cell of the current move; CheckMove compares it with the cell a bouncing cube
    /// occupies.
    /// </summary>
    [HideInInspector]
    public Vector3 Destination;
    [HideInInspector]
    public int DestGrid;

    /// <summary>
    /// Passed to every cube's CheckMove when this cube bounces back in pack 4.
    /// </summary>
    public Vector3 CurrentPos;

    private Level_CreatePack4 _create4;

    [HideInInspector]
    public Vector3 LastDirection = Vector3.zero;

    /// <summary>
    /// Both colliding cubes must have a non-empty value before the pass-through and stay-collision
    /// rules apply.
    /// </summary>
    public string NameForce = string.Empty;

    /// <summary>
    /// Cleared while a short emotion (spiral, pff, fright, look) plays; DefaultEmotion or
    /// StopEmotion set it back.
    /// </summary>
    private bool _readyOftenEmotion = true;
    /// <summary>
    /// Cleared by smile, destroy and sad. Within this class it is only ever set to false, so once
    /// one of those plays, RandomAnim stops animating the face.
    /// </summary>
    private bool _readySingleEmotion = true;

    public OTAnimatingSprite EyeLeft;
    public OTAnimatingSprite EyeRight;
    public OTAnimatingSprite Mouth;

    private static int Count = 0;
    /// <summary>
    /// Registry of live cubes: Start adds, OnDestroy removes, and PlayBackMove walks it in pack 4.
    /// </summary>
    private static List<CubePos> _allCubes = new List<CubePos>();

    /// <summary>
    /// The sprite must be on the same GameObject, since its collision callbacks are wired here.
    /// _create4 may stay null when no such object exists, which turns off the pack-4 chain check.
    /// </summary>
    void Start()
    {
        this.CurNum = Count++;
        Cube = GetComponent<OTAnimatingSprite>();
        Cube.onCollision = Checkcollision;
        Cube.onStay = CheckStayCollision;
        StartCoroutine("RandomAnim");
        _create4 = FindObjectOfType<Level_CreatePack4>();
        _allCubes.Add(this);
    }

    private void OnDestroy()
    {
        _allCubes.Remove(this);
    }

    /// <summary>
    /// Handles continued overlap. If this cube still moves forward while the other is already
    /// returning, and both have NameForce set, the overlap is treated as a fresh collision so this
    /// cube bounces back too.
    /// </summary>
    void CheckStayCollision(OTObject owner)
    {
        if (owner.collisionObject.tag == "cube")
        {
            if (Move && !Return)
            {
                CubePos stay = owner.collisionObject.GetComponent<CubePos>();
                if (stay.Move && stay.Return && stay.NameForce != string.Empty && this.NameForce != String.Empty)
                {
                    Checkcollision(owner);
                }                
            }
        }
    }

    /// <summary>
    /// Both cubes in a hit receive this callback. Tags escape and mine are ignored. A wall rewinds
    /// the move and plays fright. Any tag that gets past these checks, wall included, spawns an
    /// explosion.
    /// </summary>
    void Checkcollision(OTObject owner)
    {
        //Tutorial - Check collide end animation
        if (owner.collisionObject.tag == "escape")
        {
            return;
        }

        //Tutorial - Check collide balck cells
        if (owner.collisionObject.tag == "mine")
        {
            return;
        }

        //Game, tutorial - Check collide outside walls
        if (owner.collisionObject.tag == "wall")
        {
            PlayBackMove();
            PlayFright(this.LastDirection);
        }
        
        //Tutorial - Check collide cube
        if (owner.collisionObject.tag == "cube")
        {
            // If the other cube is still moving forward and both carry NameForce, nothing happens
            // here; CheckStayCollision handles the case once the other cube starts returning.
            CubePos cube = owner.collisionObject.GetComponent<CubePos>();
            if (!cube.Return && cube.Move && cube.NameForce != string.Empty && this.NameForce != String.Empty)
            {
                return;
            }
            if (Move)
            {
                PlayFright(this.LastDirection);
            }
            PlayBackMove();
        }
        if (owner.collisionObject.tag == "cube")
        {
            // Lets only the cube with the lower or equal hash code go on, so a cube-on-cube hit
            // spawns one explosion instead of two.
            if (owner.collisionObject.GetHashCode() < owner.GetHashCode())
            {
                return;
            }
        }
        if (!Settings.Mute)
        {
            new OTSound("bum");
        }
        GameObject bom = Instantiate(PrefabExplosion) as GameObject;
        Rect rOwner = owner.collisionObject.worldRect;
        Vector2 pos = owner.collisionObject.worldPosition;

        // For an elongated rect (sides differing by more than 10), the effect moves to the quarter
        // point of the long side nearest the owner. Example: a rect at x=0, y=0, width 100, height
        // 40 gives the points (25,20) and (75,20). An owner at (90,20) picks (75,20), and the lerp
        // below places the effect at (82.5,20).
        if (Math.Abs(rOwner.width - rOwner.height) > 10 )
        {
            Vector2 pos2 = Vector2.zero;
            if (rOwner.height > rOwner.width)
            {
                pos = new Vector2(rOwner.x+rOwner.width/2, rOwner.y + rOwner.height / 4); 
                pos2 = new Vector2(rOwner.x + rOwner.width / 2, rOwner.y + rOwner.height / 4*3);
            }
            else
            {
                pos = new Vector2(rOwner.x + rOwner.width / 4, rOwner.y + rOwner.height / 2);
                pos2 = new Vector2(rOwner.x + rOwner.width / 4*3, rOwner.y + rOwner.height / 2);
            }
            if (Vector2.SqrMagnitude(pos - owner.worldPosition) > Vector2.SqrMagnitude(pos2 - owner.worldPosition))
            {
                pos = pos2;
            }
        }
        // Halfway between the chosen point and the owner, at a fixed z of -40.
        Vector3 dif = Vector3.Lerp(pos, owner.worldPosition, 0.5f);
        dif.z = -40;
        bom.transform.position = dif;
        bom.transform.localScale = owner.transform.localScale / 1.5f;
        // Rotation follows the axis of separation. The x test runs second, so it wins when both
        // offsets exceed 5.
        if (Math.Abs(owner.position.y - owner.collisionObject.position.y) > 5)
        {
            bom.transform.eulerAngles = new Vector3(30, 0, 0);
        }
        if (Math.Abs(owner.position.x - owner.collisionObject.position.x) > 5)
        {
            bom.transform.eulerAngles = new Vector3(-90, -60, 0);
        }
    }

    /// <summary>
    /// Acts only once per forward move: setting Return blocks re-entry until Callback clears it.
    /// Return is set before the loop, so this cube's own CheckMove fails its !Return test.
    /// </summary>
    void PlayBackMove()
    {
        if (Move && !Return)
        {
            HOTween.PlayBackwards(CurNum);
            Return = true;

            if (Settings.CurrentLevelPack == 4 && _create4 != null)
            {
                foreach (CubePos cube in _allCubes)
                {
                    cube.CheckMove(CurrentPos, GridN);
                }
            }
        }
    }

    /// <summary>
    /// A forward-moving cube whose destination lies within 0.2 on x and y of busyPos, on the same
    /// grid, is also sent back after 0.03 s, with an explosion at its own position.
    /// </summary>
    public void CheckMove(Vector3 busyPos,int gridNum)
    {
        if (Move && !Return && gridNum == DestGrid && Math.Abs(Destination.x - busyPos.x) < 0.2f && Math.Abs(Destination.y - busyPos.y) < 0.2f)
        {
            Invoke("PlayBackMove",.03f);
            GameObject bom = Instantiate(PrefabExplosion) as GameObject;
            if (!Settings.Mute)
            {
                new OTSound("bum");
            }
            bom.transform.localScale = this.transform.localScale / 1.5f;
            bom.transform.position = this.transform.position;
            bom.transform.position = new Vector3(bom.transform.position.x, bom.transform.position.y, -40);
        }
    }

    /// <summary>
    /// Kills any earlier tween with this id first, so only one move tween per cube exists. The 0.3
    /// s linear move sends EndTween when done (RequireReceiver logs an error if Scripts has no such
    /// method) and calls Callback when fully rewound.
    /// </summary>
    void moveto(Vector2 pos)
    {
        Return = false;
        Move = true;
        HOTween.Kill(CurNum);
        HOTween.To(Cube, 0.3f, new TweenParms().Prop("position", pos).Ease(EaseType.Linear).IntId(CurNum).OnComplete(Scripts, "EndTween", Cube, SendMessageOptions.RequireReceiver).OnRewinded(Callback));
    }

    /// <summary>
    /// Runs on rewind completion; Scripts gets the same EndTween call as for a finished move.
    /// </summary>
    void Callback()
    {
        Return = false;
        Move = false;
        HOTween.Kill(CurNum);
        Scripts.SendMessage("EndTween", Cube);
    }

    /// <summary>
    /// Every 1 to 3 seconds while both flags are ready, each blink part fires when
    /// Random.Range(1,5) exceeds 3, which is 2/4, about half the time. pff fires when
    /// Random.Range(1,10) exceeds 9, about 1 in 9.
    /// </summary>
    IEnumerator RandomAnim()
    {
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(1f, 3f));
            if (ReadyOftenEmotion && ReadySingleEmotion)
            {
                if (Random.Range(1f, 5f) > 3f)
                {
                    EyeLeft.PlayOnce("morgaet_eye_l");
                }
                if (Random.Range(1f, 5f) > 3f)
                {
                    EyeRight.PlayOnce("morgaet_eye_r");
                }
                if (Random.Range(1f, 5f) > 3f)
                {
                    Mouth.PlayOnce("morgaet_mouth");
                }
                if (Random.Range(1f, 10f) > 9f)
                {
                    PlayPff();
                }                
            }
        }
    }

    public bool ReadyOftenEmotion
    {
        get { return _readyOftenEmotion; }
        set { _readyOftenEmotion = value; }
    }

    public bool ReadySingleEmotion
    {
        get { return _readySingleEmotion; }
        set { _readySingleEmotion = value; }
    }

    /// <summary>
    /// Called by Invoke and tween OnComplete. The neutral frames are restored only while no single
    /// emotion has locked the face, so smile, destroy and sad keep their last frame.
    /// </summary>
    public void DefaultEmotion()
    {
        EyeLeft.otRenderer.enabled = true;
        EyeRight.otRenderer.enabled = true;
        Mouth.otRenderer.enabled = true;

        if (_readySingleEmotion)
        {
            EyeLeft.Stop();
            EyeRight.Stop();
            Mouth.Stop();

            EyeLeft.frameName = "morgaet_eye_l_1";
            EyeRight.frameName = "morgaet_eye_r_1";
            Mouth.frameName = "morgaet_mouth_1";
        }

        ReadyOftenEmotion = true;
    }

    /// <summary>
    /// Reopens the often flag. The often-emotion methods call this and then clear the flag, so that
    /// order must stay.
    /// </summary>
    public void StopEmotion()
    {
        EyeLeft.Stop();
        EyeRight.Stop();
        Mouth.Stop();

        ReadyOftenEmotion = true;
    }

    /// <summary>
    /// Turns off the collider so the cube takes no further collisions. It bounces up by half its x
    /// scale and back again, using 2 yoyo loops.
    /// </summary>
    public void PlaySmile()
    {
        if (ReadySingleEmotion)
        {
            ReadySingleEmotion = false;
            StopEmotion();
            EyeLeft.PlayOnce("smile_eye_l");
            EyeRight.PlayOnce("smile_eye_r");
            Mouth.PlayOnce("smile_mouth");
            this.Cube.collider.enabled = false;
            HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", transform.position+Vector3.up*transform.localScale.x*0.5f).Ease(EaseType.EaseInOutBounce).Loops(2, LoopType.Yoyo).AutoKill(true));
        }
    }

    /// <summary>
    /// The black tint is not undone anywhere in this class.
    /// </summary>
    public void PlayDestroy()
    {
        if (ReadySingleEmotion)
        {
            ReadySingleEmotion = false;
            StopEmotion();
            EyeLeft.PlayOnce("destroy_eye_l");
            EyeRight.PlayOnce("destroy_eye_r");
            Mouth.PlayOnce("destroy_mouth");
            Mouth.tintColor = Color.black;
            EyeRight.tintColor = Color.black;
            EyeLeft.tintColor = Color.black;
        }
    }


    public void PlaySad()
    {
        if (ReadySingleEmotion)
        {
            ReadySingleEmotion = false;
            StopEmotion();
            EyeLeft.PlayOnce("sad_eye_l");
            EyeRight.PlayOnce("sad_eye_r");
            Mouth.PlayOnce("sad_mouth");
        }
    }

    /// <summary>
    /// Spins both eyes one full turn in 1 s. Only the right eye's tween restores the default face,
    /// and the mouth is stopped but not animated.
    /// </summary>
    public void PlaySpiral()
    {
        if (ReadyOftenEmotion)
        {
            StopEmotion();
            ReadyOftenEmotion = false;
            EyeLeft.PlayOnce("spiral_eye_l");
            HOTween.To(EyeLeft.otTransform, 1, new TweenParms().Prop("localEulerAngles", new Vector3(0, 0, 360)).Ease(EaseType.Linear).AutoKill(true));
            EyeRight.PlayOnce("spiral_eye_r");
            HOTween.To(EyeRight.otTransform, 1, new TweenParms().Prop("localEulerAngles", new Vector3(0, 0, 360)).Ease(EaseType.Linear).AutoKill(true).OnComplete(DefaultEmotion));
        }
    }

    /// <summary>
    /// The face is restored by a name-based Invoke 0.55 s later.
    /// </summary>
    public void PlayPff()
    {
        if (ReadyOftenEmotion)
        {
            StopEmotion();
            ReadyOftenEmotion = false;
            EyeLeft.PlayOnce("pff_eye_l");
            EyeRight.PlayOnce("pff_eye_r");
            Mouth.PlayOnce("pff_mouth");
            Invoke("DefaultEmotion", 0.55f);
        }
    }

    /// <summary>
    /// Each part jerks toward dir by a sprite width and back, 0.15 s per leg. Only the mouth tween
    /// calls DefaultEmotion on completion.
    /// </summary>
    public void PlayFright(Vector2 dir)
    {
        if (ReadyOftenEmotion)
        {
            StopEmotion();
            ReadyOftenEmotion = false;
            EyeLeft.PlayOnce("fright_eye_l");
            HOTween.To(EyeLeft, 0.15f, new TweenParms().Prop("position", EyeLeft.position + dir*EyeLeft.size.x).Ease(EaseType.EaseOutExpo).Loops(2, LoopType.Yoyo).AutoKill(true));
            EyeRight.PlayOnce("fright_eye_r");
            HOTween.To(EyeRight, 0.15f, new TweenParms().Prop("position", EyeRight.position + dir * EyeRight.size.x).Ease(EaseType.EaseOutExpo).Loops(2, LoopType.Yoyo).AutoKill(true));
            Mouth.PlayOnce("fright_mouth");
            HOTween.To(Mouth, 0.15f, new TweenParms().Prop("position", Mouth.position + dir*EyeLeft.size.x).Ease(EaseType.EaseOutExpo).Loops(2, LoopType.Yoyo).AutoKill(true).OnComplete(DefaultEmotion));
        }
    }

    /// <summary>
    /// dir is compared with the four unit vectors using Unity's near-equality. Example: dir (1,0)
    /// on grid 2 becomes (-1,0) and plays the left look. A diagonal plays nothing, but it still
    /// locks the face and restores it after 0.2 s.
    /// </summary>
    public void PlaySeeSide(Vector2 dir)
    {
        Vector2 d;
        if (GridN == 2)
        {
            d = new Vector3(-dir.x, dir.y);
        } else
        {
            d = new Vector3(dir.x, dir.y);
        }
        if (ReadyOftenEmotion)
        {

            StopEmotion();
            ReadyOftenEmotion = false;
            if (d == Vector2.up)
            {
                EyeLeft.PlayOnce("seeup_eye_l");
                EyeRight.PlayOnce("seeup_eye_r");
            }
            else if (d == -Vector2.up)
            {
                EyeLeft.PlayOnce("seedown_eye_l");
                EyeRight.PlayOnce("seedown_eye_r");
            }
            else if (d == Vector2.right)
            {
                EyeLeft.PlayOnce("seeright_eye_l");
                EyeRight.PlayOnce("seeright_eye_r");
            }
            else if (d == -Vector2.right)
            {
                EyeLeft.PlayOnce("seeleft_eye_l");
                EyeRight.PlayOnce("seeleft_eye_r");
            }
            Invoke("DefaultEmotion", 0.2f);
        }
    }
}

/// <summary>
/// Endless yoyo pulse of scale and alpha. The target scale is taken once, from the scale at Start.
/// </summary>
public class EscapeAnim : MonoBehaviour
{
    private Vector3 _targetScale;

    public float MinSize = 0.5f;
    public float MinAlpha = 0.5f;
    public float Duration = 0.5f;

    void Start()
    {
        _targetScale = transform.localScale * MinSize;

        HOTween.To(transform, Duration, new TweenParms().Prop("localScale", _targetScale).Ease(EaseType.EaseOutCubic).Loops(-1, LoopType.Yoyo));
        HOTween.To(GetComponent<OTSprite>(), Duration, new TweenParms().Prop("alpha", MinAlpha).Ease(EaseType.EaseOutCubic).Loops(-1, LoopType.Yoyo));
    }
}

public class GridPos : MonoBehaviour
{
    GFRectGrid grid;
    public Camera cam;

    void Start()
    {
        grid = GetComponent<GFRectGrid>();
        // Integer division sets square cells of half the screen width minus 10; a width of 800
        // gives 390.
        grid.size = new Vector3(Screen.width / 2 - 10, Screen.width / 2 - 10, 1);
    }

    void Update()
    {
    }

    void OnGUI()
    {
    }
}

/// <summary>
/// Lays out a table of two columns and NumberY rows of DefSizeX by DefSizeY cells, scaled by k to
/// fit the screen.
/// </summary>
public class GridTutorial : MonoBehaviour
{
    public UITable Table;
    public int DefSizeX = 589;
    public int DefSizeY = 678;
    public int NumberY = 3;

    public float k = 1;

    void Start()
    {
        Table = GetComponent<UITable>();

        // k first fits two cells across; if NumberY rows would then overflow the height, k fits
        // the height instead. Example at 1280x800 with the defaults: 640/589 = 1.087, but 800/3 =
        // 266.7 is less than 678 × 1.087, so k = 266.7/678 = 0.393. The next step multiplies by
        // 800/800, the x padding is (1280 - 463)/4 = 204, and the y padding is 0.
        k = Screen.width/2f/DefSizeX;
        if (((float)Screen.height / NumberY) < DefSizeY * k)
        {
            k = (float)Screen.height/NumberY/DefSizeY;
        }
        k = k*800/Screen.height;
        Table.padding = new Vector2((Screen.width - DefSizeX * k * 2) / 4, (Screen.height - DefSizeY * k * NumberY) / 8);
        // Children are resized only when k is below 1, to k times the default size.
        if (k < 1)
        {
            foreach (Transform ch in Table.children)
            {
                ch.localScale = new Vector3(DefSizeX * k,DefSizeY*k);
            }
        }
        Table.Reposition();
    }

    void Update()
    {
    }
}

[AddComponentMenu("Utilities/HUDFPS")]
public class HUDFPS : MonoBehaviour
{
	// Attach this to a GUIText to make a frames/second indicator.
	//
	// It calculates frames/second over each updateInterval,
	// so the display does not keep changing wildly.
	//
	// It is also fairly accurate at very low FPS counts (<10).
	// We do this not by simply counting frames per interval, but
	// by accumulating FPS for each frame. This way we end up with
	// correct overall FPS even if the interval renders something like
	// 5.5 frames.
   
    public float frequency = 0.5F;
    /// <summary>
    /// Decimal places in the shown value, clamped to 0–10 for the "f" format string.
    /// </summary>
    public int nbDecimal = 1;
   
    private string sFPS = "";
   
    float accum = 0;
    int frames = 0;
   
    Color color = Color.white;
   
    public UILabel l_fps;
    public UILabel l_mem;
   
    public Rect startRect = new Rect( 10, 10, 75, 50 );
    public bool updateColor = true;
    public bool allowDrag = true;
   
    // counting how many seconds since our last garbage collect
    private float lastCollect = 0;

    // How many seconds between garbage collects
    private float lastCollectNum = 0;
	private float delta = 0;
	private float lastDeltaTime = 0;

    // How bad is gc thrashing each frame
    private int allocRate = 0;
    private int lastAllocMemory = 0;
    private float lastAllocSet = -9999;

    private int allocMem = 0;

   
    // Memory recently allocated and recently garbage collected
    private int collectAlloc = 0;

    // Peak memory usage
    private int peakAlloc = 0;

    void Start()
    {

        if( l_fps != null )
        {

            StartCoroutine( FPS() );           
        }
		// Keeps the counter alive across scene loads.
		DontDestroyOnLoad(this);

    }

    void Update()
    {
        // Adds this frame's instantaneous rate; when timeScale is 0 the frame adds 0 but still
        // counts.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;   

        if( l_fps != null )
        {
            l_fps.text = "FPS: " + sFPS;
            l_fps.color = color;
        }
    }

    /// <summary>
    /// Each pass averages the rates gathered since the last pass, then resets them, so the label
    /// changes only every frequency seconds.
    /// </summary>
    IEnumerator FPS()
    {                
        while ( true )
        {
            float fps = accum / frames;
            sFPS = fps.ToString("f" + Mathf.Clamp( nbDecimal, 0, 10 ) );        
            // 30 and above is green, above 10 red, otherwise yellow; 20 fps shows red.
            color = (fps >= 30) ? Color.green : ((fps > 10) ? Color.red : Color.yellow);

            accum = 0.0F;
            frames = 0;

            yield return new WaitForSeconds( frequency );
        }       
    }
   
    void FixedUpdate()
    {
    }

    string GetMemText()
    {
        // A change in the generation-0 collection count marks a new collection. The interval since
        // the previous one and the frame time are recorded, along with allocMem from the previous
        // call as the amount held before it.
        int newGc = System.GC.CollectionCount(0);
        if( lastCollectNum != newGc )
        {
            lastCollectNum = newGc;
            delta = Time.realtimeSinceStartup - lastCollect;
            lastCollect = Time.realtimeSinceStartup;
            lastDeltaTime = Time.deltaTime;
            collectAlloc = allocMem;
        }

        allocMem = (int) System.GC.GetTotalMemory(false);

        peakAlloc = ( allocMem > peakAlloc ) ? allocMem : peakAlloc;

        // Updated at most every 0.3 s. A negative difference, as after a collection, keeps the
        // previous rate. The initial -9999 makes the first call update it.
        if (Time.realtimeSinceStartup - lastAllocSet > 0.3f)
        {
            int diff = allocMem - lastAllocMemory;
            lastAllocMemory = allocMem;
            lastAllocSet = Time.realtimeSinceStartup;
            
            if (diff >= 0)
            {
                allocRate = diff;
            }
        }

        System.Text.StringBuilder text = new System.Text.StringBuilder();

        text.Append( "Currently allocated: " );
        text.Append( (allocMem/1000000F).ToString("0") );
        text.Append( "mb\n" );

        text.Append( "Peak allocated: " );
        text.Append( (peakAlloc/1000000F).ToString("0") );
        text.Append( "mb (last\tcollect " );
        text.Append( ( collectAlloc / 1000000F ).ToString("0") );
        text.Append( " mb)\n" );

        text.Append( "Allocation rate: " );
        text.Append( ( allocRate / 1000000F ).ToString("0.0") );
        text.Append( "mb\n" );

        text.Append( "Collection frequency: " );
        text.Append( delta.ToString("0.00") + "s\n" );

        text.Append( "Last collect delta: " );
        text.Append( lastDeltaTime.ToString( "0.000" ) + "s (" );
        text.Append( ( 1 / lastDeltaTime ).ToString( "0.0" ) ) ;
        text.Append( ")" );

        return text.ToString();
    }
}

/// <summary>
/// Holds two separate stores. _levelDescriptionsXml caches the built-in resource loaded by Init and
/// serves the non-X getters. Read is the editable file at path: open loads it, close overwrites it,
/// and the X getters and editing methods use it.
/// </summary>
public class LevelDescriptions
{
    public const string LEVELS_FILE = "Levels/LevelsInfo";

    private static LevelDescriptionsXml _levelDescriptionsXml;

    public static string path = Application.persistentDataPath + "/LevelsInfo.xml";

    public static LevelDescriptionsXml Read = null;

    /// <summary>
    /// Loads and parses the resource once; later calls reuse the cache.
    /// </summary>
    public static void Init()
    {
        if (_levelDescriptionsXml == null)
        {
            var file = Resources.Load(LEVELS_FILE) as TextAsset;

            System.IO.TextReader reader = new System.IO.StringReader(file.text);
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(LevelDescriptionsXml));
            _levelDescriptionsXml = serializer.Deserialize(reader) as LevelDescriptionsXml;
            reader.Close();
        }
    }

    /// <summary>
    /// Creates a document holding pack 4 only when Read is empty, then writes Read to path. This
    /// replaces any file already there.
    /// </summary>
    public static void CreateNew()
    {
        if (Read == null)
        {
            Read = new LevelDescriptionsXml();
            Read.AddPack(4);
        }
        close();		
	}

    /// <summary>
    /// Picks the first free index (level0.xml, level1.xml, and so on), so File.Copy, which does not
    /// overwrite, always gets a new name.
    /// </summary>
    public static void Resave()
    {
        int i = 0;

        var copyPath = "/sdcard/level";

        while (System.IO.File.Exists(copyPath + i + ".xml"))
        {
            i++;
        }

        System.IO.File.Copy(path, copyPath + i + ".xml");
    }

    /// <summary>
    /// Rebuilds the text line by line and replaces Read entirely, so unsaved edits to Read are
    /// lost. Because of the do-while, an empty file yields a single newline.
    /// </summary>
    public static void open()
    {
        string text = string.Empty;
        System.IO.FileInfo f = new System.IO.FileInfo(path);
        System.IO.StreamReader fileReader = f.OpenText();
        string line = fileReader.ReadLine();
        do
        {
            text = text + line + "\n";
            line = fileReader.ReadLine();
        } while (line != null);
        fileReader.Close();

        System.IO.TextReader reader = new System.IO.StringReader(text);
        System.Xml.Serialization.XmlSerializer serializer =
            new System.Xml.Serialization.XmlSerializer(typeof(LevelDescriptionsXml));
        Read = serializer.Deserialize(reader) as LevelDescriptionsXml;
    }

    /// <summary>
    /// Requires Init to have run. Read then refers to the same object as the cache, so renumbering
    /// changes the cache as well. Old ids map to new ones (15 becomes 1, 1 becomes 2, 17 becomes
    /// 11), and ids missing from the table keep their value. Levels are then sorted ascending by Id
    /// and written to path.
    /// </summary>
    public static void ChangeNum()
    {
        Read = _levelDescriptionsXml;
        foreach (var xml in Read.GetPack(4).Levels)
        {
            switch (xml.Id)
            {
                case 15:
                    xml.Id = 1;
                    break;
                case 1:
                    xml.Id = 2;
                    break;
                case 2:
                    xml.Id = 3;
                    break;
                case 3:
                    xml.Id = 4;
                    break;
                case 4:
                    xml.Id = 5;
                    break;
                case 5:
                    xml.Id = 6;
                    break;
                case 6:
                    xml.Id = 7;
                    break;
                case 8:
                    xml.Id = 8;
                    break;
                case 7:
                    xml.Id = 9;
                    break;
                case 9:
                    xml.Id = 10;
                    break;
                case 17:
                    xml.Id = 11;
                    break;
                case 16:
                    xml.Id = 12;
                    break;
                case 10:
                    xml.Id = 13;
                    break;
                case 11:
                    xml.Id = 14;
                    break;
                case 14:
                    xml.Id = 15;
                    break;
                case 13:
                    xml.Id = 16;
                    break;
                case 12:
                    xml.Id = 17;
                    break;
                case 18:
                    xml.Id = 18;
                    break;
                case 19:
                    xml.Id = 19;
                    break;
                case 20:
                    xml.Id = 20;
                    break;
            }
        }
        Read.GetPack(4).Levels.Sort(delegate(LevelDescriptionXml xml, LevelDescriptionXml descriptionXml)
        {
            if (xml.Id == descriptionXml.Id)
            {
                return 0;
            }
            if (xml.Id > descriptionXml.Id)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        });
        close();
    }

    /// <summary>
    /// FileMode.Create truncates or creates the file; nothing is written when Read is null.
    /// </summary>
    public static void close()
    {
        if (Read != null)
        {
            System.IO.FileInfo f;
            f = new System.IO.FileInfo(path);
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(LevelDescriptionsXml));
            System.IO.FileStream reader = f.Open(System.IO.FileMode.Create);
            serializer.Serialize(reader, Read);
            reader.Close();
        }
	}

    /// <summary>
    /// Stores rounded cell corners: Pos minus 0.5, rounded, so (2.5, 3.5) is saved as 2, 3, and the
    /// getters add 0.5 back. Missing packs and levels are created. An object whose Id already
    /// exists keeps its old data. Read must already be loaded.
    /// </summary>
    public static void AddObject(int pack, int level, PlayObject playObject)
    {
        Read.AddPack(pack).AddLevel(level).AddObject(new ObjectDescriptionXml(playObject.Id,
                                                            Mathf.Round(playObject.Pos.x - 0.5f),
                                                            Mathf.Round(playObject.Pos.y - 0.5f),
                                                            playObject.Tag,
                                                            playObject.Prototype));       
    }

    /// <summary>
    /// Loads once, adds every non-null object, then saves once.
    /// </summary>
    public static void AddObjects(int pack, int level, PlayObject[] playObject)
    {
        open();
        foreach (var obj in playObject)
        {
            if (obj != null)
            {
                AddObject(pack, level, obj);
            }
        }
        close();
    }

    /// <summary>
    /// Removing the level first makes the call start a fresh, empty level with the given size and
    /// move count.
    /// </summary>
    public static void AddLevel(int size, int movescomp, int pack = 4, int level = 100)
    {
        open();
        Read.AddPack(pack).RemoveLevel(level);
        var xmlLevel = Read.AddPack(pack).AddLevel(level);
        xmlLevel.Movescomp = movescomp;
        xmlLevel.Size = size;
        close();
    }

    /// <summary>
    /// Returns null when the pack, level or object is missing from the built-in data.
    /// </summary>
    public static PlayObject GetPLayObject(int pack, int level, int obj )
    {
        Init();
        PackDescriptionXml packXml = _levelDescriptionsXml.GetPack(pack);
        if (packXml != null)
        {
            LevelDescriptionXml levelXml = packXml.GetLevel(level);
            if (levelXml != null)
            {
                ObjectDescriptionXml objXml = levelXml.GetObject(obj);
                if (objXml != null)
                {
                    return new PlayObject
                    {
                        Id = objXml.Id,
                        Pos = new Vector2(objXml.PosX + 0.5f, objXml.PosY + 0.5f),
                        Prototype = objXml.Prototype,
                        Tag = objXml.Tag
                    };
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Reads object obj of pack 4, level 100 from the file store. The open/close pair reloads Read
    /// and writes it back before the lookup.
    /// </summary>
    public static PlayObject GetPLayObjectX(int obj)
    {
        Init();

        int pack = 4;
        int level = 100;

        open();

        close();
        PackDescriptionXml packXml = Read.GetPack(pack);
        if (packXml != null)
        {
            LevelDescriptionXml levelXml = packXml.GetLevel(level);
            if (levelXml != null)
            {
                ObjectDescriptionXml objXml = levelXml.GetObject(obj);
                if (objXml != null)
                {
                    return new PlayObject
                    {
                        Id = objXml.Id,
                        Pos = new Vector2(objXml.PosX + 0.5f, objXml.PosY + 0.5f),
                        Prototype = objXml.Prototype,
                        Tag = objXml.Tag
                    };
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 0 means the pack or level was not found.
    /// </summary>
    public static int GetSizeLevel(int pack, int level)
    {
        Init();
        PackDescriptionXml packXml = _levelDescriptionsXml.GetPack(pack);
        if (packXml != null)
        {
            LevelDescriptionXml levelXml = packXml.GetLevel(level);
            if (levelXml != null)
            {
                return levelXml.Size;
            }
        }
        return 0;
    }

    /// <summary>
    /// Size of pack 4, level 100 in the file store, after the same reload-and-save as
    /// GetPLayObjectX.
    /// </summary>
    public static int GetSizeLevelX()
    {
        Init();

        int pack = 4;
        int level = 100;

        open();

        close();
        PackDescriptionXml packXml = Read.GetPack(pack);
        if (packXml != null)
        {
            LevelDescriptionXml levelXml = packXml.GetLevel(level);
            if (levelXml != null)
            {
                return levelXml.Size;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns the level's movescomp attribute, or 0 when not found.
    /// </summary>
    public static int GetMinMoveLevel(int pack, int level)
    {
        Init();
        PackDescriptionXml packXml = _levelDescriptionsXml.GetPack(pack);
        if (packXml != null)
        {
            LevelDescriptionXml levelXml = packXml.GetLevel(level);
            if (levelXml != null)
            {
                return levelXml.Movescomp;
            }
        }
        return 0;
    }

    /// <summary>
    /// Reads movescomp of pack 4, level 100 from the file store.
    /// </summary>
    public static int GetMinMoveLevelX()
    {
        Init();

        int pack = 4;
        int level = 100;

        open();

        close();
        PackDescriptionXml packXml = Read.GetPack(pack);
        if (packXml != null)
        {
            LevelDescriptionXml levelXml = packXml.GetLevel(level);
            if (levelXml != null)
            {
                return levelXml.Movescomp;
            }
        }
        return 0;
    }
    
    /// <summary>
    /// Empty string when the pack or level is missing.
    /// </summary>
    public static string GetShortWay(int pack, int level)
    {
        Init();
        PackDescriptionXml packXml = _levelDescriptionsXml.GetPack(pack);
        if (packXml != null)
        {
            LevelDescriptionXml levelXml = packXml.GetLevel(level);
            if (levelXml != null)
            {
                return levelXml.ShortWay;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Does not call Init, so it relies on an earlier getter having loaded the cache.
    /// </summary>
    public static LevelDescriptionXml GetLevel(int pack, int level)
    {
        PackDescriptionXml packXml = _levelDescriptionsXml.GetPack(pack);
        if (packXml != null)
        {
            LevelDescriptionXml levelXml = packXml.GetLevel(level);
            if (levelXml != null)
            {
                return levelXml;
            }
        }
        return null;
    }
}

/// <summary>
/// Root element Levels; the list has no wrapper, so each Pack element sits directly under the root.
/// </summary>
[System.Xml.Serialization.XmlRootAttribute("Levels")]
public class LevelDescriptionsXml
{
    [System.Xml.Serialization.XmlElement("Pack")]
    public List<PackDescriptionXml> Packs = new List<PackDescriptionXml>();

    public PackDescriptionXml GetPack(int packNumber)
    {
        return Packs.Find(xml => xml.Id == packNumber);
    }

    public void RemovePack(int packNumber)
    {
        Packs.RemoveAll(xml => xml.Id == packNumber);
    }

    /// <summary>
    /// Gets or creates: a new pack starts with an empty level list, and an existing one is returned
    /// unchanged.
    /// </summary>
    public PackDescriptionXml AddPack(int packNumber)
    {
        if (GetPack(packNumber) == null)
        {
            var xml = new PackDescriptionXml();
            xml.Id = packNumber;
            xml.Levels = new List<LevelDescriptionXml>();
            Packs.Add(xml);
            return xml;
        }
        return GetPack(packNumber);
    }
}

[System.Xml.Serialization.XmlRootAttribute("Pack")]
public class PackDescriptionXml
{
    [System.Xml.Serialization.XmlAttribute("id")]
    public int Id;

    [System.Xml.Serialization.XmlElement("Level")]
    public List<LevelDescriptionXml> Levels = new List<LevelDescriptionXml>();

    /// <summary>
    /// Find returns the first level with that Id, or null.
    /// </summary>
    public LevelDescriptionXml GetLevel(int levelNumber)
    {
        return Levels.Find(xml => xml.Id == levelNumber);
    }

    /// <summary>
    /// Removes every level with that Id, duplicates included.
    /// </summary>
    public void RemoveLevel(int levelNumber)
    {
        Levels.RemoveAll(xml => xml.Id == levelNumber);
    }

    /// <summary>
    /// Returns the existing level when there is one, as AddPack does for packs.
    /// </summary>
    public LevelDescriptionXml AddLevel(int levelNumber)
    {
        if (GetLevel(levelNumber) == null)
        {
            var xml = new LevelDescriptionXml();
            xml.Id = levelNumber;
            Levels.Add(xml);
            return xml;
        }
        return GetLevel(levelNumber);
    }
}

/// <summary>
/// One level's attributes; an int attribute absent from the XML deserializes as 0.
/// </summary>
[System.Xml.Serialization.XmlRootAttribute("Level")]
public class LevelDescriptionXml
{

    [System.Xml.Serialization.XmlAttribute("id")]
    public int Id;

    [System.Xml.Serialization.XmlAttribute("min")]
    public int Min;

    [System.Xml.Serialization.XmlAttribute("movescomp")]
    public int Movescomp;

    [System.Xml.Serialization.XmlAttribute("size")]
    public int Size;    

    [System.Xml.Serialization.XmlAttribute("shortWay")]
    public string ShortWay;    

    [System.Xml.Serialization.XmlElement("Object")]
    public List<ObjectDescriptionXml> Objects = new List<ObjectDescriptionXml>();

    public ObjectDescriptionXml GetObject(int obj)
    {
        return Objects.Find(xml => xml.Id == obj);
    }

    /// <summary>
    /// First one wins: if an object with the same Id exists, that one is returned and obj is not
    /// added.
    /// </summary>
    public ObjectDescriptionXml AddObject(ObjectDescriptionXml obj)
    {
        if (GetObject(obj.Id) == null)
        {
            Objects.Add(obj);
            return obj;
        }
        return GetObject(obj.Id);
    }
}
