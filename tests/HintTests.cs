/*
 * Checks that the hint button shows and hides solution spots, spends hints, and turns to the store
 * once none are left.
 */
using UnityEngine;
using Xunit;

/// <summary>Hints and the store behind them.</summary>
public class HintTests : Play {
    static string Sign { get { return Host.Find("HintSign").GetComponent<UISprite>().spriteName; } }

    [Fact]
    public void HintShowsTheSolutionSpotsSpendsOneAndHidesWithEverythingPutBack() {
        Open(1, 1);
        OTAnimatingSprite cube = Object.FindObjectOfType<Level_Create>().Cubes[0];
        string board = Board("Grid");
        Vector3 scale = cube.transform.localScale;
        Do("click Hint");
        Assert.Contains("EC", Board("Grid"));
        Assert.Equal("hint_on", Sign);
        Assert.False(cube.collider.enabled);
        Do("click Hint");
        // Hiding the hint must restore the board, the cube's scale, collider and full alpha, with
        // one hint spent.
        Assert.Equal(board, Board("Grid"));
        Assert.Equal(scale, cube.transform.localScale);
        Assert.True(cube.collider.enabled);
        Assert.Equal(1f, cube.alpha);
        Assert.Equal("4", Text("HintCount"));
        Assert.Equal(4, Settings.HintCount);
    }

    [Fact]
    public void WithNoHintsLeftTheStoreIsAskedAndAnswersUnpaid() {
        Settings.HintCount = 0;
        Open(1, 1);
        string board = Board("Grid");
        Assert.Equal("dollar", Sign);
        Do("click Hint");
        Assert.Contains("Billing: hints unpaid", EngineHost.Log);
        Assert.Equal(0, Settings.HintCount);
        Assert.Equal(board, Board("Grid"));
        // An unpaid answer leaves the count at 0, the board unchanged and no Loading screen shown.
        Assert.False(Shown("Loading"));
    }

    [Fact]
    public void PaidAnswersAddHints() {
        Install();
        Billing.Store.AnswersPaid = true;
        Restart();
        Assert.Equal(12, Settings.HintCount);
        Assert.True(Settings.CheckAddHintInsteadAd());
        Settings.HintCount = 0;
        Open(1, 1);
        Billing.Store.AnswersPaid = true;
        // After the count is reset to 0, a paid answer brings it to 10, both in Settings and on
        // the label.
        Do("click Hint");
        Assert.Equal(10, Settings.HintCount);
        Assert.Equal("10", Text("HintCount"));
    }
}
