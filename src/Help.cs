/*
 * Drives a level's hint button. Init stores the hint points by index and wires the button to
 * ClickShow, so it must run first. Pressing the button spends one hint: each cube tweens to the
 * point stored for its index, fades and pulses its scale. Pressing again puts the cubes back.
 * ClickShow saves each cube's position in GamePos under the same index HideHelp reads back, so
 * both loops must see the cubes in the same order. Create4 is used when it is set, otherwise
 * Create, and FixedUpdate redraws the button from _isShowHelp and the hint count.
 */
using System.Collections.Generic;
using UnityEngine;

using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Help : MonoBehaviour {
// ------------------------_fields_-------------------------
	public GameObject HelpPoint;
	public GameObject HelpPointCube;
	public Level_CreatePack4 Create4;
	public Level_Create Create;
	public Level_GUIPack4 Gui4;
	public Level_GUI Gui;

	private bool _isShowHelp;
	public bool IsShowHelp { get { return _isShowHelp; } }

	private List<GameObject> _helpPoints = new List<GameObject>();
	private List<GameObject> _cubePos = new List<GameObject>();
	private List<GameObject> _helpPointsCube = new List<GameObject>();

	public GameObject DollarToHint;
	public GameObject HelpButton;
	public UILabel HelpCount;
	public UISprite HelpBack;
	public UISprite HelpSign;
	public bool CanSwitch = true;
	/// <summary>
	/// Both maps are keyed by cube index. HelpPos holds the targets from Init, and GamePos holds
	/// where the cubes stood when the hint was shown.
	/// </summary>
	private Dictionary<int, Vector3> HelpPos = new Dictionary<int, Vector3>();
	private Dictionary<int, Vector3> GamePos = new Dictionary<int, Vector3>();

	/// <summary>
	/// Registers the scene's loading object with Settings.Billing and hides it.
	/// </summary>
	private void Start() {
		Settings.Billing.Loading = FindObjectOfType<loading>().gameObject;
		NGUITools.SetActive(Settings.Billing.Loading, false);
	}
	  
	public void Init(List<Vector3> points) {
		foreach (var go in _helpPoints)
			NGUITools.Destroy(go);

		HelpPos.Clear();
		_helpPoints.Clear();
		
		int index = 0;
		foreach (var vector3 in points) {
			// Points are keyed 0, 1, 2 in list order, so the i-th cube later moves to the i-th
			// point.
			HelpPos.Add(index++, vector3);
		}

		UIEventListener.Get(HelpButton).onClick = ClickShow;
	}

	/// <summary>
	/// Transparency given to cubes while the hint is shown; HideHelp sets it back to 1.
	/// </summary>
	private float _alpha = 0.8f;
	
	public void ClickShow(GameObject o) {
		// No hint can be shown or hidden while either GUI reports a nonzero CountPlay.
		if (Gui4 != null && Gui4.CountPlay != 0)
			return;
		if (Gui != null && Gui.CountPlay != 0)
			return;

		if (!_isShowHelp) {
			if (Settings.ActiveAnalytics && GoogleAnalytics.instance != null)
				GoogleAnalytics.instance.LogEvent("Hints",
					"LevelPack_" + Settings.CurrentLevelPack + "_Level_" + Settings.CurrentLevel,
					"showHint", Settings.NameScreen);

			if (Settings.HintCount > 0) {
				GamePos.Clear();
				
				if (Create4 != null) {
					int i = 0;
					foreach (var cube in Create4.Cubes) {
						GamePos.Add(i, cube.transform.position);
						Vector3 vector3;
						// A missing index leaves vector3 at zero. The cube's own z then replaces
						// the third component, so the move stays in the cube's depth.
						HelpPos.TryGetValue(i++, out vector3);
						vector3[2] = cube.transform.position.z;
						// With its collider off the cube takes no collider hits until HideHelp
						// turns it back on.
						cube.collider.enabled = false;

						cube.alpha = _alpha;
						HOTween.To(cube.transform, 0.5f, new TweenParms().Prop("position", vector3).Ease(EaseType.Linear));
						// Loops(-1) with Yoyo pulses the scale between full size and 70% with no
						// end, until HideHelp kills the tween.
						HOTween.To(cube.transform, 0.6f, new TweenParms().Prop("localScale", cube.transform.localScale * 0.7f).Ease(EaseType.EaseOutCubic).Loops(-1, LoopType.Yoyo));
					}
				} else {
					int i = 0;
					foreach (var cube in Create.Cubes) {
						GamePos.Add(i, cube.transform.position);
						Vector3 vector3;
						HelpPos.TryGetValue(i++, out vector3);
						vector3[2] = cube.transform.position.z;
						cube.collider.enabled = false;

						cube.alpha = _alpha;
						HOTween.To(cube.transform, 0.5f, new TweenParms().Prop("position", vector3).Ease(EaseType.Linear));
						HOTween.To(cube.transform, 0.6f, new TweenParms().Prop("localScale", cube.transform.localScale * 0.7f).Ease(EaseType.EaseOutCubic).Loops(-1, LoopType.Yoyo));
					}
				}

				_isShowHelp = true;

				Settings.HintCount--;
			} else {
				// With no hints left, the press goes to PushAddHints instead and no cube moves.
				Settings.Billing.PushAddHints();
			}
			CanSwitch = false;
			// For 1.5 seconds a further press cannot hide the hint. Invoke finds SetCanSwitch by
			// its name, so renaming that method stops the unlock.
			Invoke("SetCanSwitch", 1.5f);
		} else if(CanSwitch){
			HideHelp();
		}
	}
	public void SetCanSwitch() {
		CanSwitch = true;
	}

	/// <summary>
	/// Runs every physics step and rebuilds the button look from scratch: green while shown, else
	/// the hint count or, at zero, the dollar sign.
	/// </summary>
	void FixedUpdate() {
		if (_isShowHelp) {
			HelpBack.color = Color.green;
			HelpSign.spriteName = "hint_on";
		} else {
			HelpBack.color = Color.white;
			if (Settings.HintCount <= 0) {
				HelpCount.text = string.Empty;
				HelpSign.spriteName = "dollar";
				HelpBack.color = Color.white;
				NGUITools.SetActive(DollarToHint, false);
			} else {
				HelpCount.text = Settings.HintCount.ToString();
				HelpSign.spriteName = "hint_off";
				NGUITools.SetActive(DollarToHint, true);
			}
		}
	}

    public void HideHelp() {
        if (_isShowHelp) {
			if (Create4 != null) {
				int i = 0;
				foreach (var cube in Create4.Cubes) {
					Vector3 vector3;
					// Reads back the position ClickShow saved for the same index.
					GamePos.TryGetValue(i++, out vector3);
					cube.transform.position = vector3;

					// Restart rewinds each tween to its start values, which returns the pulsed
					// scale, and Kill then removes it.
					var tweeners = HOTween.GetTweenersByTarget(cube.transform, true);
					foreach (var tweener in tweeners) {
						tweener.Restart();
						tweener.Kill();
					}
				}
			} else {
				int i = 0;
				foreach (var cube in Create.Cubes) {
					Vector3 vector3;
					GamePos.TryGetValue(i++, out vector3);
					cube.transform.position = vector3;

					var tweeners = HOTween.GetTweenersByTarget(cube.transform, true);
					foreach (var tweener in tweeners) {
						tweener.Restart();
						tweener.Kill();
					}
				}
			}
			
			if (Create4 != null) {
				foreach (var cube in Create4.Cubes) {
					cube.collider.enabled = true;
					cube.alpha = 1f;
				}
			} else {
				foreach (var cube in Create.Cubes) {
					cube.collider.enabled = true;
					cube.alpha = 1f;
				}
			}

            _isShowHelp = false;
        }
    }
}
