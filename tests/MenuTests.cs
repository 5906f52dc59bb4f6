/*
 * Drives the main menu and the scenes it leads to and checks several things. Settings survive a
 * scene reload and a restart, the sound switch mutes every audio source, and menu music pauses in
 * a level and resumes near where it stopped. It also checks the rate prompt and the
 * language-dependent social link. Finally it checks that the layout helpers size grids, buttons,
 * colliders and tables. Where reaching a state through the UI would take long, the tests set
 * Settings directly.
 */
using System.Globalization;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The start, sound, music, rating and social links, and the layout helpers.</summary>
public class MenuTests : Play {
    [Fact]
    public void StartBringsUpSettingsOnceAndRestoresSoundPackAndLevel() {
        Assert.Equal(Settings.StatusLevel.Open, Settings.GetStatusLevel(1, 1));
        Do("click Sound");
        Settings.CurrentLevelPack = 3;
        Settings.CurrentLevel = 7;
        // Each loaded scene brings its own Settings object, but only one may stay alive; the log
        // line shows that the extra copy was destroyed, not that it was never made.
        Do("load ChooseScene", "load MainMenu");
        Assert.Single(Object.FindObjectsOfType(typeof(Settings)));
        Assert.Contains("One Setting Destroyed", EngineHost.Log);

        // The restart shows that mute, pack and level were stored, not just kept in the surviving
        // object.
        Restart();
        Assert.True(Settings.Mute);
        Assert.True(Host.Find("Sound").GetComponent<UICheckbox>().isChecked);
        Assert.Equal(3, Settings.CurrentLevelPack);
        Assert.Equal(7, Settings.CurrentLevel);
    }

    [Fact]
    public void SoundSwitchMutesEverySourceAndIsRemembered() {
        Do("click Sound");
        Open(1, 2);
        foreach (AudioSource source in Object.FindObjectsOfType(typeof(AudioSource))) Assert.True(source.mute);
        // Counting the sources keeps the mute loop above from passing on an empty set.
        Assert.Equal(2, Object.FindObjectsOfType(typeof(AudioSource)).Length);
        Do("load MainMenu", "click Sound");
        Assert.False(Settings.Mute);
        Assert.False(Host.Find("MuteMelody").GetComponent<AudioSource>().mute);
        // With the analytics instance cleared, the sound toggle must still work.
        GoogleAnalytics.instance = null;
        Do("click Sound");
        Assert.True(Host.Find("MuteMelody").GetComponent<AudioSource>().mute);
    }

    [Fact]
    public void MenuMusicPausesInLevelsAndResumesWhereItStopped() {
        AudioSource music = Host.Find("MuteMelody").GetComponent<AudioSource>();
        Do("wait 1");
        Open(1, 2);
        float stopped = music.time;
        Assert.False(music.isPlaying);
        Assert.True(Host.Find("LevelMelody").GetComponent<AudioSource>().isPlaying);
        Do("wait 1", "load ChooseScene");
        Assert.True(music.isPlaying);
        // The music stopped at time t after about a second of play. Resuming from the stop point
        // puts it between t and t + 1.5, while a restart from zero would fall below t.
        Assert.InRange(music.time, stopped, stopped + 1.5f);
    }

    [Fact]
    public void RatePromptShowsAfterTwoLevelsAndOpensTheStore() {
        Assert.False(Host.Find("RateLabel").GetComponent<UILabel>().enabled);
        Open(1, 3);
        Do("load MainMenu");
        Assert.True(Host.Find("RateLabel").GetComponent<UILabel>().enabled);
        Do("click Rate");
        Assert.StartsWith("market://details?id=", Application.lastOpenedURL);
        // After rating, isPushRate is set and the label stays hidden on the next menu load.
        Assert.True(Settings.isPushRate);
        Do("load MainMenu");
        Assert.False(Host.Find("RateLabel").GetComponent<UILabel>().enabled);
    }

    [Fact]
    public void SocialLinkFollowsTheSystemLanguage() {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        try {
            Assert.True(Shown("fb") && !Shown("vk"));
            // The UI culture is switched to Russian to bring up the vk link. The finally block
            // restores it, so later tests keep the system culture even when an assertion fails.
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
            Do("load MainMenu", "click vk");
            Assert.False(Shown("fb"));
            Assert.Equal("http://www.vk.com/examplestudio", Application.lastOpenedURL);
        } finally {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void LayoutHelpersFitTheScreen() {
        Do("wait 1");
        Assert.Equal("FPS: 50.0", Text("FPS"));
        Assert.Contains("720=1280", GUI.Captions);
        Do("load ChooseScene");
        UIGrid grid = Host.Find("Levels").GetComponent<UIGrid>();
        Assert.Equal(140, grid.cellWidth);
        float first = Host.Find("01").transform.localPosition.x;
        // Buttons sit one cell width apart, so button 05 is four cells, 4 × 140 = 560 units, to
        // the right of 01.
        Assert.Equal(first + 140, Host.Find("02").transform.localPosition.x);
        Assert.Equal(first + 4 * 140, Host.Find("05").transform.localPosition.x);
        Assert.Equal(135f / 68, Host.Find("01").transform.localScale.x, 3);
        BoxCollider box = Host.Find("EditorLevel").GetComponent<BoxCollider>();
        Assert.True(box.isTrigger);
        Assert.Equal(new Vector3(140, 50, 0), box.size);
        Settings.CurrentLevelPack = 2;
        Do("load Tutorial");
        Vector2 padding = Host.Find("Pages").GetComponent<UITable>().padding;
        Assert.Equal(67.5f, padding.x, 1);
        Assert.Equal(62.9f, padding.y, 1);
        Assert.Equal(225, Host.Find("Page1").transform.localScale.x, 0);
        Design(5, new[] { "...", "...", "C.E" });
        // Opens the custom layout just given to Design as level 100, the same way the play tests
        // do.
        Open(1, 100);
        Assert.Equal(new Vector3(350, 350, 1), Host.Find("Grid").GetComponent<GFRectGrid>().size);
        Do("click Way");
        Assert.False(Host.Find("Way").GetComponent<UILabel>().enabled);
        Assert.NotNull(Host.Find("Way").GetComponent<tempHelpBtn>());
        Transform exit = Object.FindObjectOfType<EscapeAnim>().transform;
        Vector3 scale = exit.localScale;
        Do("wait 0.25");
        // A quarter second later the exit's scale must be below its starting scale, which shows
        // that its animation runs.
        Assert.True(exit.localScale.x < scale.x);
    }
}
