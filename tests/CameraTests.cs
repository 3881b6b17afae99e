/*
 * Checks that a screen taller or wider than 720 by 1280 gets a narrowed camera viewport and a
 * moved camera, and that taps still reach the bubble under them.
 */
using Xunit;

public class CameraTests : Play
{
    [Fact]
    public void ViewKeepsTheDesignRatioAndTapsStillReachTheirBubble()
    {
        Run("send " + Menu + " LoadGame false");
        // Red pairs sit at the top-right and bottom-left corners, so each screen shape is tapped
        // at a far edge of the board.
        Lay((column, row) => row == 15 && column >= 8 || row == 0 && column <= 1 ? "red" : Stripes(column, row));

        string shown = Run("screen 720 1440");
        Assert.Contains("camera: viewport 0 0.0556 1 0.8889 at 2.95 5.3 -10", shown);
        Assert.Contains("/PointsIndicator/txtPoints: 2", Run("tap 9 15"));
        Assert.True(Bubble(8, 15).transform.Find("background").gameObject.activeSelf);

        shown = Run("screen 1440 720");
        Assert.Contains("camera: viewport 0.0556 0 0.8889 1 at 7 5 -10", shown);
        Run("tap 0 0");
        Assert.True(Bubble(1, 0).transform.Find("background").gameObject.activeSelf);
        Assert.False(Bubble(8, 15).transform.Find("background").gameObject.activeSelf);
    }
}
