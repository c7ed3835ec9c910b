using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HighscoreTests
{
    [Fact]
    public void ListsDeathsNewestFirstAndBackLoadsTheMenu()
    {
        Host.Reset(1);
        HighscoreList.Highscores.Clear();
        HighscoreList.Highscores.AddRange(new[] { "Ann", "YOU!!", "Bob" });
        HighscoreList.PlayerDiePosition = 1;
        var go = new GameObject("Highscores");
        go.AddComponent<Highscores>().myFont = new Font();
        Host.Frame(1 / 60f);

        Assert.Equal(new[] { "1. Bob", "2. YOU!!", "3. Ann", "Of the 3 people on board you died 2nd" },
            Host.Gui.FindAll(e => e.Kind == "label").ConvertAll(e => e.Text));
        GuiElement back = Host.Gui.Find(e => e.Text == "Back To Mainmenu");
        Host.Click(back.Rect.x + 1, back.Rect.y + 1);
        Host.Frame(1 / 60f);
        Assert.True(NewMenu.ContinueGame);
        Assert.Equal("NewMenu", Host.Level);
        Assert.Empty(Host.Errors.FindAll(e => !e.Contains("not registered")));
    }
}
