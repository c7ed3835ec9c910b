using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DialogTests
{
    [Fact]
    public void KnownSeedGivesItsRecordAndRandomDrawsEachRecordOnceBeforeRepeating()
    {
        AIText.Dialog skipper = AIText.DialogGenerator.RetrieveDialog(1048577);
        Assert.Equal("Skipper Dorn", skipper.name);
        Assert.Equal(0.9f, skipper.survivability);
        Assert.Equal(3, skipper.callouts.Count);

        // Start from a full pool, as the first passenger of a run does.
        var pool = (List<AIText.Dialog>)typeof(AIText.DialogGenerator).GetField("dialogPool", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        pool.Clear();
        var names = new HashSet<string>();
        for (int i = 0; i < 16; i++) Assert.True(names.Add(AIText.DialogGenerator.RetrieveDialog(-1).name));
        Assert.Contains(AIText.DialogGenerator.RetrieveDialog(-1).name, names);
        Assert.IsType<AudioClip>(Resources.Load("Fire Bell Loud"));
    }
}
