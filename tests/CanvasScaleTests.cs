/*
 * Checks that the main canvas scale factor follows screen size and DPI, and that the canvas test
 * scene stops scaled time while content layers still slide.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CanvasScaleTests
{
    [Theory]
    [InlineData(480, 800, 160, 1f)]
    [InlineData(1600, 2560, 320, 2.6247f)]
    [InlineData(480, 800, 0, 1.5f)]
    public void CanvasScalesToTheScreen(int width, int height, float dpi, float factor)
    {
        using var game = new Game();
        EngineHost.SetScreen(width, height, dpi);
        LabScene.Build();
        Commands.Frames(1);
        Assert.Equal(factor, MainCanvas.Instance.GetComponent<CanvasScaler>().scaleFactor, 4);
        Assert.Equal(factor, MainCanvas.Instance.ScaleFactor, 4);
    }

    [Fact]
    public void TheCanvasTestSceneStopsScaledTimeWhileTheCanvasStillSlides()
    {
        using var game = new Game();
        LabScene.BuildCanvasTest();
        Commands.Frames(1);
        Assert.Equal(0f, Time.timeScale);

        var layer = MainCanvas.Instance.CreateContentLayer("Test");
        MainCanvas.Instance.RemoveTopContentLayer();
        // Fifteen frames into the removal the layer has moved up. Sixteen frames later it is
        // destroyed, and Unity's bool conversion of a destroyed object gives false.
        Commands.Frames(15);
        Assert.True(layer.anchoredPosition.y > 0);
        Commands.Frames(16);

        Assert.False(layer);
    }
}
