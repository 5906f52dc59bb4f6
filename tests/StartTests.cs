using UnityEngine;
using Xunit;

public class StartTests : Play {
    [Fact]
    public void FirstLevelWinsWithItsShortWay() {
        Do("load ChooseScene", "click 01", "click SkipStory", "click SkipTutorial1", "right", "right", "up");
        Assert.True(Host.Find("WinPanel") != null);
    }
}
