using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartRestoresTheSavedLevelAndGoesFromSplashToMenu()
    {
        var dir = GameHost.Fresh();
        File.WriteAllText(Path.Combine(dir, "progress.json"), "{\"progresses\":[],\"currentLevel\":{\"worldNum\":1,\"levelNum\":1}}");

        Scenes.StartRoot();
        SceneLoader.instance.LoadInitialIfNeeded();
        Assert.Equal(new LevelInfo(1, 1), CurrentLevel.levelInfo);
        Assert.Same(FeaturesManager.instance.mainLevelSlice, CurrentLevel.levelSlice);

        Host.Run(0.6f);
        Assert.Equal("Splash", SceneBehaviour.current.mySceneSO.buildName);
        Assert.True(Host.RunUntil(() => SceneBehaviour.current.mySceneSO == Scenes.menu && !SceneLoader.instance.isWorking, 3));
        Assert.False(SceneBehaviour.sceneBehaviours["Splash"].isLoaded);
        Assert.Equal("ymers_garden", SoundEngine.states["state_world"]);
        Assert.True(SoundEngine.isMusicPlaying);
        Assert.Empty(Host.exceptions);
    }
}
