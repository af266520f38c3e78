using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    [Fact]
    public void LicenceCheckRefusesAndQuits()
    {
        Host.Reset();
        Host.LoadScene("Main");
        Host.RunFrames(3);
        Assert.True(Host.QuitRequested);
    }
}
