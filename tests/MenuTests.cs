using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    static float Alpha(string image) => Find("Canvas/" + image).GetComponent<Image>().color.a;

    [Fact]
    public void IntroFadesEachImageSkipsOnSpaceOrClickThenLoadsMainMenu()
    {
        Run("frames 900");
        Assert.True(Alpha("Intro 1") > 0.99f);
        Assert.Equal(0, Alpha("Intro 2"));
        Run("key Space");
        Assert.Equal(0, Alpha("Intro 1"));
        Assert.True(Alpha("Intro 2") > 0);
        Run("click 0");
        Assert.Equal(0, Alpha("Intro 2"));
        Run("frames 1795");
        Assert.Equal("Intro", Scene);
        Run("frames 10");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void EachMenuButtonLoadsItsScene()
    {
        Run("key Space\nkey Space\nkey Space\nframes 1");
        foreach (var (button, scene) in new[] { ("MultiPlayer", "Multi"), ("Tutorial", "Tutorial"), ("Credits", "Credits"), ("MultiPlayerLoby", "Lobby"), ("StartGame", "Game") })
        {
            Run($"call Scene Manager SceneManage.{button}\nframes 1");
            Assert.Equal(scene, Scene);
        }
    }
}
