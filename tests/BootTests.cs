using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void CortoSetsUpItsManagersLoadsTheMenuAndAsksForTheTitle()
    {
        Corto corto = StartCorto();
        Engine.Run(60);

        Assert.True(Singleton<ResManager>.Instance.IsLoaded("Menu"));
        Assert.NotNull(Singleton<FontManager>.Instance.GetFont("MyriadPro-Bold"));
        // The title's scene is asked for; nothing has built it, so the menu waits for it.
        Assert.True(Singleton<SceneManager>.Instance.IsLoading());
        Assert.False(Singleton<SceneManager>.Instance.IsSceneLoaded("ITitle"));
        Assert.Equal("LoadMenu", corto.GetState().Name);
        Assert.Empty(Engine.Exceptions);
    }
}
