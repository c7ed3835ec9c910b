/*
 * Checks the highscore screen. It lists death names newest first with their rank and ends with the
 * player's ordinal or a last-survivor line. It also checks the ten-entry cap and where the Back
 * button leads.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HighscoreTests
{
    [Fact]
    public void ListsDeathsNewestFirstAndBackContinuesAtTheAbilityChoice()
    {
        Play.Start("HighscoreScreen", () =>
        {
            HighscoreList.Highscores.AddRange(new[] { "Ann", "YOU!!", "Bob" });
            // Position 1 in a list of three is the second death, so the closing line says 2nd and
            // YOU!! sits in the middle of the list.
            HighscoreList.PlayerDiePosition = 1;
        });
        Assert.Equal(new[] { "1. Bob", "2. YOU!!", "3. Ann", "Of the 3 people on board you died 2nd" },
            Host.Gui.FindAll(e => e.Kind == "label").ConvertAll(e => e.Text));
        Play.Click("Back To Mainmenu");
        Assert.True(Play.Shows("Thrower") && !Play.Shows("Start"));
        Assert.Empty(Host.Errors);
    }
}

public class HighscoreRuleTests
{
    private static string EndText(int count, int playerPosition)
    {
        Play.Start("HighscoreScreen");
        for (int i = 0; i < count; i++) HighscoreList.Highscores.Add("P" + i);
        HighscoreList.PlayerDiePosition = playerPosition;
        Host.Frame(1 / 60f);
        // Play.Start has already drawn one frame with an empty list, so a second frame is needed
        // to show the added names. The closing line is the last label not shaped like a ". P"
        // entry.
        return Host.Gui.FindAll(e => e.Kind == "label").ConvertAll(e => e.Text).FindLast(t => !t.Contains(". P"));
    }

    [Fact]
    public void ShowsOnlyTheLastTenNewestAsOne()
    {
        EndText(12, 0);
        var lines = Host.Gui.FindAll(e => e.Kind == "label" && e.Text.Contains(". P")).ConvertAll(e => e.Text);
        Assert.Equal(10, lines.Count);
        Assert.Equal("1. P11", lines[0]);
        Assert.Equal("10. P2", lines[9]);
    }

    [Fact]
    public void EndTextGivesTheOrdinalOrTheLastSurvivor()
    {
        Assert.Equal("Of the 30 people on board you died 1st", EndText(30, 0));
        Assert.Equal("Of the 30 people on board you died 3rd", EndText(30, 2));
        Assert.Equal("Of the 30 people on board you died 11th", EndText(30, 10));
        Assert.Equal("Of the 30 people on board you died 22nd", EndText(30, 21));
        Assert.Equal("Of the 30 people on board you died 24th", EndText(30, 23));
        // Position 29 of 30 is the last death, so no ordinal is shown.
        Assert.Equal("You were the last survivor!!", EndText(30, 29));
    }
}
