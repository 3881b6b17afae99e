/*
 * Plays whole games from the main menu through Play's text commands and checks the board, score,
 * record, sounds and panels that the program reports. Start stores the mode, level and sound
 * setting through the menu before loading, and Lay then repaints the tags so a tap hits a known
 * group. Cells are column and row on a 10 by 16 board, with row 0 at the bottom and columns
 * packing towards column 9.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests : Play
{
    const string Header = "/Canvas_Front/Header/", GameOver = "/Canvas_Front/GameOverPanel/Table/";

    // Plays from the menu in the mode, at the level, with the sound effects as the settings store them
    static string Start(bool survival, int level = 1, bool soundEffects = true)
    {
        Run("send " + Menu + " ShowSettingsPanel true", "send " + MenuSettings + "combo_box_level/ComboBox OnSelect " + level);
        if (!soundEffects)
        {
            Run("toggle " + MenuSettings + "tgl_sound_effects");
        }
        Run("send " + Menu + " SaveSettings");
        return Run("send " + Menu + " LoadGame " + (survival ? "true" : "false"));
    }

    /// <summary>
    /// Sorted distinct first letters of all 160 tags, a fingerprint of the board's colours; a
    /// missing bubble gives null and makes this throw, so it needs a full board.
    /// </summary>
    static string Colours() => new string(Enumerable.Range(0, 160).Select(i => Bubble(i / 16, i % 16).tag[0]).Distinct().OrderBy(c => c).ToArray());

    [Fact]
    public void NewBoardHoldsTheLevelsColoursModeIconScoreAndRecord()
    {
        string shown = Start(false);
        // Bubbles are named column_row, so a full board holds 160 and none sits at column 10 or
        // row 16.
        Assert.Equal(160, Enumerable.Range(0, 160).Count(i => Bubble(i / 16, i % 16) != null));
        Assert.Null(Bubble(10, 0));
        Assert.Null(Bubble(0, 16));
        Assert.Equal("bgry", Colours());
        Assert.Contains(Header + "txt_mode: Classic", shown);
        Assert.Contains(Header + "img_level: image easy_icon", shown);
        Assert.Contains(Header + "Score/txtScore: 0", shown);
        Assert.Contains(Header + "Record/txtRecord: 0", shown);
        Assert.Contains("banner: hidden", shown);

        Run("send " + Game + " LoadScene 0");
        Start(true, 2);
        Assert.Equal("bgpry", Colours());
        Run("send " + Game + " LoadScene 0");
        shown = Start(true, 3);
        Assert.Equal("bgopry", Colours());
        Assert.Contains(Header + "txt_mode: Survival", shown);
        Assert.Contains(Header + "img_level: image hard_icon", shown);
    }

    [Fact]
    public void TapSelectsTheWholeGroupOfItsColour()
    {
        Start(false);
        // Red at (4,0), (5,0) and (4,1) makes a group of three and purple at (8,0), (8,1) a pair;
        // Stripes keeps all other neighbours apart.
        Lay((column, row) => column >= 4 && column <= 5 && row == 0 || column == 4 && row == 1 ? "red" : column == 8 && row <= 1 ? "purple" : Stripes(column, row));

        string shown = Run("tap 4 1");
        // The points fit n × (n − 1) for a group of n: 3 × 2 = 6 here, and 2 × 1 = 2 for the pair
        // below.
        Assert.Equal(3, shown.Count(c => c == '*'));
        Assert.True(Bubble(5, 0).transform.Find("background").gameObject.activeSelf);
        Assert.Contains("/PointsIndicator/txtPoints: 6", shown);
        Assert.Contains("sounds: tick", shown);

        // Another group instead, then a lone bubble selects nothing
        shown = Run("tap 8 0");
        Assert.Contains("/PointsIndicator/txtPoints: 2", shown);
        Assert.False(Bubble(4, 0).transform.Find("background").gameObject.activeSelf);
        Assert.True(Bubble(8, 1).transform.Find("background").gameObject.activeSelf);
        shown = Run("tap 0 0");
        Assert.DoesNotContain("*", shown);
        Assert.DoesNotContain("txtPoints", shown);
        Assert.Contains("sounds: \n", shown);
    }

    [Fact]
    public void PopRemovesTheGroupScoresAndLetsTheRestFallAndPack()
    {
        Start(false, 1, false);
        Lay((column, row) => column == 3 && (row == 5 || row == 6) ? "red" : Stripes(column, row));
        string above = Bubble(3, 7).tag;

        // The first tap selects the pair and a second tap on it pops it, adding 2 to the score.
        Run("tap 3 5");
        string shown = Run("tap 3 6");
        Assert.Contains(Header + "Score/txtScore: 2", shown);
        Assert.DoesNotContain("txtPoints", shown);
        Assert.Contains("sounds: \n", shown);
        // The bubble from (3,7) falls two rows to (3,5), leaving rows 14 and 15 of column 3 empty.
        Assert.Equal(above, Bubble(3, 5).tag);
        Assert.Null(Bubble(3, 14));
        Assert.NotNull(Bubble(3, 13));

        // A whole column gone: the others pack to the right, and classic mode leaves the left one empty
        Lay((column, row) => column == 9 ? "red" : Stripes(column, row));
        // Lay stops each column at its first missing bubble, so column 3's emptied top stays
        // empty; the all-red column 9 is one group of 16.
        string left = Bubble(0, 0).tag;
        shown = Run("tap 9 0", "tap 9 0");
        // 242 is the earlier 2 plus 16 × 15 = 240 for the column.
        Assert.Contains(Header + "Score/txtScore: 242", shown);
        Assert.Null(Bubble(0, 0));
        Assert.Equal(left, Bubble(1, 0).tag);
        Assert.NotNull(Bubble(9, 0));
    }

    [Fact]
    public void SurvivalFillsTheEmptiedColumns()
    {
        Start(true);
        Lay((column, row) => column >= 8 ? "red" : Stripes(column, row));
        string left = Bubble(0, 0).tag;

        string shown = Run("tap 9 0", "tap 9 0");
        Assert.Contains("sounds: blop", shown);
        // Columns 8 and 9 form one red group of 32; after it pops the rest shift two places right
        // and new bubbles bring the board back to 160.
        Assert.Equal(left, Bubble(2, 0).tag);
        Assert.Equal(160, Enumerable.Range(0, 160).Count(i => Bubble(i / 16, i % 16) != null));
        Assert.DoesNotContain("GameOverPanel", shown);
    }

    [Fact]
    public void GameOverStoresOnlyAHigherScoreAsTheRecord()
    {
        Start(false);
        // Red in the top two cells of column 0 is the only group; once it is popped Stripes leaves
        // no two neighbours alike, so the game ends.
        Lay((column, row) => column == 0 && row >= 14 ? "red" : Stripes(column, row));
        Run("tap 0 15");
        string shown = Run("tap 0 15");
        Assert.Contains(GameOver + "Header/Text: New Record!", shown);
        // 2 beats the stored 0, so the score is green while the record line still shows the old
        // value.
        Assert.Contains(GameOver + "Content/txt_score: 2 (green)", shown);
        Assert.Contains(GameOver + "Content/txt_record: 0", shown);
        Assert.Contains("interstitial: loaded, shown 0", shown);

        // Taps do nothing while the panel is open
        Run("tap 5 5");
        Assert.DoesNotContain("*", Program.Show());

        // Restart, and a game below the record: the title is Game Over again
        shown = Run("send " + Game + " ReloadGame true");
        Assert.Contains(Header + "Score/txtScore: 0", shown);
        Assert.Contains(Header + "Record/txtRecord: 2", shown);
        Assert.False(Shown("/Canvas_Front/GameOverPanel"));
        // With no group anywhere, the first tap ends the game at 0, below the record of 2, so the
        // score shows red.
        Lay(Stripes);
        shown = Run("tap 5 5");
        Assert.Contains(GameOver + "Header/Text: Game Over", shown);
        Assert.Contains(GameOver + "Content/txt_score: 0 (red)", shown);
        Assert.Contains("interstitial: not loaded, shown 1", shown);

        // A score equal to the record is not a new one
        Run("send " + Game + " ReloadGame true");
        Lay((column, row) => column == 0 && row >= 14 ? "red" : Stripes(column, row));
        shown = Run("tap 0 15", "tap 0 15");
        Assert.Contains(GameOver + "Header/Text: Game Over", shown);
        Assert.Contains(GameOver + "Content/txt_record: 2", shown);
        Assert.Contains("interstitial: loaded, shown 0", shown);
    }

    [Fact]
    public void EmptyBoardIsGameOver()
    {
        Start(false);
        Lay((column, row) => "red");
        // The first tap selects all 160 red bubbles and the second pops them, leaving column 9
        // empty and scoring 160 × 159 = 25440.
        string shown = Run("tap 0 0", "tap 0 0");
        Assert.Null(Bubble(9, 0));
        Assert.Contains(GameOver + "Content/txt_score: 25440 (green)", shown);
    }

    [Fact]
    public void SettingsInTheGameStartANewBoardOrCancel()
    {
        Start(false);
        string shown = Run("key menu");
        Assert.Contains(GameSettings + "combo_box_mode/ComboBox/InputField/Text: Classic", shown);
        Assert.Contains(GameSettings + "combo_box_level/ComboBox/InputField/Text: Easy", shown);
        Assert.Contains(GameSettings + "tgl_music: on", shown);

        // Picking Survival and then closing the panel without saving leaves the game in Classic,
        // and the picker shows Classic when reopened.
        Run("send " + GameSettings + "combo_box_mode/ComboBox OnSelect true", "send " + Game + " ShowSettingsPanel false");
        Assert.Contains(Header + "txt_mode: Classic", Run("key menu"));
        Assert.Contains(GameSettings + "combo_box_mode/ComboBox/InputField/Text: Classic", Program.Show());

        Run("send " + GameSettings + "combo_box_mode/ComboBox OnSelect true", "send " + GameSettings + "combo_box_level/ComboBox OnSelect 3",
            "toggle " + GameSettings + "tgl_music", "toggle " + GameSettings + "tgl_sound_effects");
        // Saving starts a new board at once: survival mode, the hard level's six colours, music
        // stopped, and the settings manager holding level 3 and survival.
        shown = Run("send " + Game + " SaveSettings");
        Assert.Contains(Header + "txt_mode: Survival", shown);
        Assert.Contains(Header + "img_level: image hard_icon", shown);
        Assert.Contains("music: stopped", shown);
        Assert.Equal("bgopry", Colours());
        Assert.Equal(3, SettingsManager.Instance.CurrentLevel);
        Assert.True(SettingsManager.Instance.IsSurvival);
        Lay((column, row) => column == 0 && row >= 14 ? "red" : Stripes(column, row));
        // Sound effects were toggled off, so even selecting this pair, which plays tick with them
        // on, gives an empty sounds line.
        Assert.Contains("sounds: \n", Run("tap 0 15"));
    }

    [Fact]
    public void MainMenuRestartExitAndKeys()
    {
        Start(false);
        Run("key escape");
        Assert.True(Shown("/Canvas_Front/ExitPanel"));
        Run("key escape");
        Assert.False(Shown("/Canvas_Front/ExitPanel"));
        Run("send " + Game + " ShowExitPanel true", "send " + Game + " ShowExitPanel false");
        Assert.False(Shown("/Canvas_Front/ExitPanel"));
        Run("key menu", "key escape");
        Assert.False(Shown("/Canvas_Front/SettingsPanel"));

        // After a game over the menu key does nothing and the back key leaves for the menu
        Lay(Stripes);
        // On stripes the tap finds no group and the game ends, after which the menu key opens
        // nothing.
        Run("tap 1 1", "key menu");
        Assert.False(Shown("/Canvas_Front/SettingsPanel"));
        string shown = Run("key escape");
        Assert.Contains("btn_play_classic/Text: Classic Mode", shown);
        Assert.Contains("music: playing", shown);
        Assert.DoesNotContain("music", shown.Split('\n').Last(l => l.StartsWith("sounds:")));
        Assert.Contains("banner: shown", shown);
    }
}
