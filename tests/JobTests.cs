using System.Linq;
using UnityEngine;
using Xunit;

// One test per job of shared/JOBS.md, through the scene the start builds.
public class JobTests : GameTest
{
    [Fact]
    public void Job01_StartPlaysTutorialFirstThenNewGame()
    {
        Start(tutorialCleared: false);
        Assert.True(hexa.tutorialManager.IsOn);
        Assert.Equal("A", Label("dataSetLabel"));
        Assert.Contains("[bgm] play bgm", log.ToString());

        Start();
        Assert.False(hexa.tutorialManager.IsOn);
        Assert.Equal(Hexa.STATE.PLAY, hexa.GameState);
        Assert.Equal(3, hexa.blockManager.Blocks.Count(b => b.State == RECYCLE_STATE.OCCUPIED));
    }
}
