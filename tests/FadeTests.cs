/*
 * Starts a fade-in, then a fade-out two frames later, and checks that twenty frames with OnGUI
 * called by hand finish the fade-out.
 */
using UnityEngine;
using Xunit;

public class FadeTests : GameTest
{
    [Fact]
    public void AFadeOutStartedDuringAFadeInEnds()
    {
        FadeManager fadeMng = Singleton<FadeManager>.Instance;
        fadeMng.Initialize(new Texture2D(1, 1));
        fadeMng.FadeIn();
        Engine.Run(2);
        fadeMng.OnGUI();

        fadeMng.FadeOut();
        for (int i = 0; i < 20; i++)
        {
            Engine.Frame();
            fadeMng.OnGUI();
        }
        Assert.True(fadeMng.IsFadeOut());
    }
}
