/*
 * Keeps the game's persistent settings and level progress as static members backed by PlayerPrefs,
 * with one instance that survives scene loads. Progress is stored under keys built from pack and
 * level numbers, such as "StatusP2L5" for a level's status and "MinMovesP2L5" for its best move
 * count. Overloads that take no pack use CurrentLevelPack and CurrentLevel instead. Start keeps a
 * single instance, attaches billing, runs one-time upgrades, loads the mute flag and the current
 * pack and level into static fields, and reapplies muting. Mute and the level setters write to
 * storage and flush at once.
 */
using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class Settings : MonoBehaviour {
    /// <summary>
    /// Stored as the numbers 0 to 3, so comparisons such as &gt;= Pass rely on the order Lock &lt;
    /// Open &lt; Pass &lt; Well.
    /// </summary>
    public enum StatusLevel {
        Lock,
        Open,
        Pass,
        Well
    }

    /// <summary>
    /// Every analytics call in this class checks both this flag and that the analytics instance
    /// exists.
    /// </summary>
    public static bool ActiveAnalytics = true;
    public static string NameScreen = string.Empty;
    /// <summary>
    /// Both stay zero until Start loads them from storage, with a default of 1. The getters read
    /// only these fields.
    /// </summary>
    private static int _currentLevelPack;
    private static int _currentLevelNumber;

    public static Settings Instance = null;
    private static bool _mute;

    public static bool FixInterconnectionCubes = false;

    public GameObject PlayHavenManager;
    public static bool IsRate;

    /// <summary>
    /// Medals needed to enter the current pack are 7, 14 and 20 for packs 2, 3 and 4. The need is
    /// waived once level 20 of the previous pack is at Pass or Well. For example, pack 3 with
    /// StatusP2L20 at Open gives 14, while pack 1 or any other pack number gives 0.
    /// </summary>
    public static int NeedMedalPack {
        get {
            if (CurrentLevelPack == 1) {
                return 0;
            }
            if (CurrentLevelPack == 2 && GetStatusLevel(20, 1) >= StatusLevel.Pass) {
                return 0;
            }
            if (CurrentLevelPack == 2) {
                return 7;
            }
            if (CurrentLevelPack == 3 && GetStatusLevel(20, 2) >= StatusLevel.Pass) {
                return 0;
            }
            if (CurrentLevelPack == 3) {
                return 14;
            }
            if (CurrentLevelPack == 4 && GetStatusLevel(20, 3) >= StatusLevel.Pass) {
                return 0;
            }
            if (CurrentLevelPack == 4) {
                return 20;
            }
            return 0;
        }
    }

    public static bool isPlayMoreTwoLevels {
        get { return PlayerPrefs.GetBool("isPlayMoreTwoLevels", true); }
        set {
            PlayerPrefs.SetBool("isPlayMoreTwoLevels", value);
            PlayerPrefs.Flush();
        }

    }

    public static bool isPushRate {
        get { return PlayerPrefs.GetBool("isPushRate", false); }
        set {
            PlayerPrefs.SetBool("isPushRate", value);
            PlayerPrefs.Flush();
        }

    }

    public static void DoOnlyOneTimeEver() {
        if (!PlayerPrefs.GetBool("DoOneTime", false)) {
            PlayerPrefs.SetBool("DoOneTime", true);
            if (ActiveAnalytics && GoogleAnalytics.instance != null) {
                GoogleAnalytics.instance.LogEvent("OS", SystemInfo.operatingSystem, SystemInfo.deviceModel, NameScreen);
            }
        }

    }

    /// <summary>
    /// Gives five hints when the key has never been set. That default is stored only once the
    /// setter runs, for example through AddHintInsteadAd.
    /// </summary>
    public static int HintCount {
        get {
            if (!PlayerPrefs.HasKey("HintCount")) {
                int result = PlayerPrefs.GetInt("HintCount", 5);
                PlayerPrefs.Flush();
                return result;
            }
            return PlayerPrefs.GetInt("HintCount", 5);
        }
        set {
            PlayerPrefs.SetInt("HintCount", value);
            PlayerPrefs.Flush();
        }
    }

    /// <summary>
    /// Saving, the NGUI volume and, when analytics is on and present, its event all follow the new
    /// value, and then every AudioSource present is muted or unmuted to match.
    /// </summary>
    public static bool Mute {
        get { return _mute; }
        set {
            _mute = value;
            PlayerPrefs.SetBool("Mute", value);
            PlayerPrefs.Flush();
            if (_mute) {
                NGUITools.soundVolume = 0;
                if (ActiveAnalytics && GoogleAnalytics.instance != null) {
                    GoogleAnalytics.instance.LogEvent("Sounds", "Sound", "off", NameScreen);
                }
            } else {
                NGUITools.soundVolume = 1;
                if (ActiveAnalytics && GoogleAnalytics.instance != null) {
                    GoogleAnalytics.instance.LogEvent("Sounds", "Sound", "on", NameScreen);
                }
            }
            CheckVolumeSound();
        }
    }

    public static int CurrentLevel {
        get { return _currentLevelNumber; }
        set {
            _currentLevelNumber = value;
            PlayerPrefs.SetInt("LevelNumber", value);
            PlayerPrefs.Flush();
        }
    }

    /// <summary>
    /// Values above 4 are ignored and leave both the field and storage unchanged. Lower values,
    /// including zero or negatives, are accepted.
    /// </summary>
    public static int CurrentLevelPack {
        get { return _currentLevelPack; }
        set {
            if (value <= 4) {
                _currentLevelPack = value;
                PlayerPrefs.SetInt("LevelPack", value);
                PlayerPrefs.Flush();
            }
        }
    }

    /// <summary>
    /// Reads a level's status in the current pack. A missing key gives Lock, and any stored value
    /// outside 0–3 also maps to Lock.
    /// </summary>
    public static StatusLevel GetStatusLevel(int numberLevel) {
        int status = PlayerPrefs.GetInt("StatusP" + CurrentLevelPack + "L" + numberLevel, 0);
        if (status >= 0 && status < 4) {
            return (StatusLevel)status;
        } else {
            return StatusLevel.Lock;
        }
    }

    /// <summary>
    /// Applies the same mapping as the overload above, but for an explicit pack.
    /// </summary>
    public static StatusLevel GetStatusLevel(int numberLevel, int numberPack) {
        int status = PlayerPrefs.GetInt("StatusP" + numberPack + "L" + numberLevel, 0);
        if (status >= 0 && status < 4) {
            return (StatusLevel)status;
        } else {
            return StatusLevel.Lock;
        }
    }

    /// <summary>
    /// Counts levels 1 to 20 of a pack whose status is exactly Open; Pass and Well levels are not
    /// counted.
    /// </summary>
    public static int GetOpenLevels(int numberPack) {
        int res = 0;
        for (int i = 1; i < 21; i++) {
            int status = PlayerPrefs.GetInt("StatusP" + numberPack + "L" + i, 0);
            if (status == (int)StatusLevel.Open) {
                res++;
            }
        }
        return res;
    }

    /// <summary>
    /// Returns the lowest level in 1–20 that is still Locked, counting unset keys as Lock. Returns
    /// -1 when every level is at least Open.
    /// </summary>
    public static int GetFirstLock(int numberPack) {
        for (int i = 1; i < 21; i++) {
            int status = PlayerPrefs.GetInt("StatusP" + numberPack + "L" + i, 0);
            if (status == (int)StatusLevel.Lock) {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Status only ever rises: writing Open over Pass is ignored, so callers can set Open
    /// repeatedly without undoing progress. Flush runs even when nothing was written.
    /// </summary>
    public static void SetStatusLevel(int numberLevel, StatusLevel status) {
        int statusNow = PlayerPrefs.GetInt("StatusP" + CurrentLevelPack + "L" + numberLevel, 0);
        if ((int)status > statusNow) {
            PlayerPrefs.SetInt("StatusP" + CurrentLevelPack + "L" + numberLevel, (int)status);
        }
        PlayerPrefs.Flush();
    }

    public static void SetStatusLevel(int numberPack, int numberLevel, StatusLevel status) {
        int statusNow = PlayerPrefs.GetInt("StatusP" + numberPack + "L" + numberLevel, 0);
        if ((int)status > statusNow) {
            PlayerPrefs.SetInt("StatusP" + numberPack + "L" + numberLevel, (int)status);
        }
        PlayerPrefs.Flush();
    }

    /// <summary>
    /// Counts Well levels in packs 1 to 3 only.
    /// </summary>
    public static int CountMedals() {
        int count = 0;
        for (int i = 1; i < 4; i++) {
            for (int j = 1; j < 21; j++) {
                if (PlayerPrefs.GetInt("StatusP" + i + "L" + j, 0) == (int)StatusLevel.Well) {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// A value of 1000 marks an unrecorded result, and any stored value of 1000 or more is reported
    /// as 0.
    /// </summary>
    public static int GetPlayerMinMoves(int numberPack, int numberLevel) {
        int result = PlayerPrefs.GetInt("MinMovesP" + numberPack + "L" + numberLevel, 1000);
        if (result < 1000) {
            return result;
        }
        return 0;
    }

    public static int GetPlayerMinMoves() {
        int result = PlayerPrefs.GetInt("MinMovesP" + CurrentLevelPack + "L" + CurrentLevel, 1000);
        if (result < 1000) {
            return result;
        }
        return 0;
    }

    /// <summary>
    /// Overwrites whatever was stored; no comparison with the previous best is made here.
    /// </summary>
    public static void SetPlayerMinMoves(int numberPack, int numberLevel, int moves) {
        PlayerPrefs.SetInt("MinMovesP" + numberPack + "L" + numberLevel, moves);
        PlayerPrefs.Flush();
    }

    public static void SetPlayerMinMoves(int moves) {
        PlayerPrefs.SetInt("MinMovesP" + CurrentLevelPack + "L" + CurrentLevel, moves);
        PlayerPrefs.Flush();
    }

    /// <summary>
    /// Returns "_" when no path is stored for the current level.
    /// </summary>
    public static string GetPlayerMinWay() {
        return PlayerPrefs.GetString("MinWayP" + CurrentLevelPack + "L" + CurrentLevel, "_");
    }

    public static void SetPlayerMinWay(string way) {
        PlayerPrefs.SetString("MinWayP" + CurrentLevelPack + "L" + CurrentLevel, way);
        PlayerPrefs.Flush();
    }

    public static bool GetStatusShortWay(int currentPack) {
        return PlayerPrefs.GetBool("OpenShortWayP" + currentPack, false);
    }

    public static void SetStatusShortWay(int currentPack, bool isOpen) {
        PlayerPrefs.SetBool("OpenShortWayP" + currentPack, isOpen);
        PlayerPrefs.Flush();
    }

    /// <summary>
    /// Sets the flag, then adds 7 hints through HintCount, whose setter saves and flushes. From the
    /// default of 5 the count becomes 12.
    /// </summary>
    public static void AddHintInsteadAd() {
        PlayerPrefs.SetBool("AddHintInsteadAd", true);
        HintCount += 7;
    }
    
    public static bool CheckAddHintInsteadAd() {
        return PlayerPrefs.GetBool("AddHintInsteadAd", false);
    }
    
	void Awake() {
	}

    void Start() {

        // Instance is static and outlives scenes, so a later copy of this object finds it already
        // set. That newer copy is destroyed and the rest of Start is skipped.
        if (Instance != null && Instance != this) {
            Destroy(this.gameObject);
            Debug.Log("One Setting Destroyed");
            return;
        }

        // Billing is created and initialised before the one-time block below uses it.
        Billing = this.gameObject.AddComponent<MyBilling>();
        Billing.Init();
                
        Instance = this;
        
        // Runs once per install, because the key is stored here and its presence skips the ad
        // purchase check and medal recalculation afterwards.
        if (!PlayerPrefs.HasKey("RunVersion1.1")) {
            PlayerPrefs.SetBool("RunVersion1.1", true);
            PlayerPrefs.Flush();
            Billing.CheckAdPurshase();
            RecalcMedals();
        }
        
        // Keeps the first level of pack 1 playable; SetStatusLevel never lowers a higher status.
        SetStatusLevel(1, 1, StatusLevel.Open);
        NameScreen = "MainMenu";
        DoOnlyOneTimeEver();

        // Keeps this object alive across scene loads, so OnLevelWasLoaded and OnApplicationQuit
        // keep firing on it.
        DontDestroyOnLoad(gameObject);

        // On first run, the setter stores false, sets the volume and logs an event if analytics is
        // on; afterwards only the field is loaded.
        if (!PlayerPrefs.HasKey("Mute")) {
            Mute = false;
        } else {
            _mute = PlayerPrefs.GetBool("Mute", false);
        }

        // Loads pack 1 and level 1 when nothing was saved. The values go straight into the fields,
        // so the setters neither rewrite nor flush.
        _currentLevelPack = PlayerPrefs.GetInt("LevelPack", 1);
		_currentLevelNumber = PlayerPrefs.GetInt("LevelNumber", 1);

        // Applies the loaded mute flag to the audio sources already in this scene.
        OnLevelWasLoaded(0);
        if (ActiveAnalytics && GoogleAnalytics.instance != null) {
            GoogleAnalytics.instance.LogScreen("MainMenu");
            GoogleAnalytics.instance.LogEvent("Game", "Start", "start", NameScreen);
        }
    }

    /// <summary>
    /// Upgrades saved progress across packs 1 to 4. A Pass level whose best move count is below the
    /// level's minimum from LevelDescriptions becomes Well. A pack whose first level is at least
    /// Pass but has fewer than two Open levels gets its first Locked level opened.
    /// </summary>
    void RecalcMedals() {
        for (int pack = 1; pack < 5; pack++) {
            for (int i = 1; i < 21; i++) {
                if (GetStatusLevel(i, pack) == StatusLevel.Pass && GetPlayerMinMoves(pack,i) < LevelDescriptions.GetMinMoveLevel(pack,i)) {
                    SetStatusLevel(pack, i, StatusLevel.Well);
                }
            }

            if (GetStatusLevel(1, pack) >= StatusLevel.Pass && GetOpenLevels(pack) < 2) {
                int first = GetFirstLock(pack);
                if (first > 0) {
                    SetStatusLevel(pack, first, StatusLevel.Open);
                }
            }
        }
    }

    /// <summary>
    /// Unity calls this on scene loads; since the object survives loads, audio sources in each new
    /// scene pick up the current mute state.
    /// </summary>
    void OnLevelWasLoaded(int level) {
        CheckVolumeSound();
    }

    /// <summary>
    /// Sets mute on every active AudioSource found to match _mute. Sources created later are not
    /// affected until the next call.
    /// </summary>
    private static void CheckVolumeSound() {
        AudioSource[] allSources = FindObjectsOfType(typeof (AudioSource)) as AudioSource[];
        if (allSources != null && allSources.Length>0) {
            foreach (var source in allSources) {
                source.mute = _mute;
            }
        }
    }

    void OnApplicationFocus(bool focusStatus) {
    }

    void OnApplicationPause(bool pauseStatus) {
    }

    /// <summary>
    /// Logs the quit event with the screen name last stored in NameScreen.
    /// </summary>
    void OnApplicationQuit() {
        if (ActiveAnalytics && GoogleAnalytics.instance != null) {
            GoogleAnalytics.instance.LogEvent("Game", "Quit", "quit", NameScreen);
        }
    }

	/// <summary>
	/// Assigned in Start on the surviving instance and null until then.
	/// </summary>
	public static MyBilling Billing;
}
