/*
 * Drives the intro, the main menu and the escape panel through the shared command reader, then
 * checks image alpha, scene names and which objects survive a return to the menu.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    static float Alpha(string image) => Find("Canvas/" + image).GetComponent<Image>().color.a;

    [Fact]
    public void IntroFadesEachImageSkipsOnSpaceOrClickThenLoadsMainMenu()
    {
        // A key press or a click hides the image that is showing and starts the next one's fade.
        Run("frames 900");
        Assert.True(Alpha("Intro 1") > 0.99f);
        Assert.Equal(0, Alpha("Intro 2"));
        Run("key Space");
        Assert.Equal(0, Alpha("Intro 1"));
        Assert.True(Alpha("Intro 2") > 0);
        Run("click 0");
        Assert.Equal(0, Alpha("Intro 2"));
        // The scene change comes between 1795 and 1805 frames after the click.
        Run("frames 1795");
        Assert.Equal("Intro", Scene);
        Run("frames 10");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void EachMenuButtonLoadsItsScene()
    {
        ToMainMenu();
        // Each pair names a SceneManage method and the scene it should open one frame later.
        foreach (var (button, scene) in new[] { ("MultiPlayer", "Multi"), ("Tutorial", "Tutorial"), ("Credits", "Credits"), ("MultiPlayerLoby", "Lobby"), ("StartGame", "Game") })
        {
            Run($"call Scene Manager SceneManage.{button}\nframes 1");
            Assert.Equal(scene, Scene);
        }
    }

    [Fact]
    public void MainMenuBackdropEasesWaitsFallsFadesWhileLeavesComeAndGo()
    {
        ToMainMenu();
        Transform background = Find("Canvas/Background").transform;
        GameObject firstLeaf = Find("Canvas/Leaves/#0");
        TextMeshProUGUI prompt = Find("Canvas/Press").GetComponent<TextMeshProUGUI>();
        float alpha = prompt.alpha;
        Run("frames 950");
        Assert.NotEqual(alpha, prompt.alpha);
        // The backdrop rises to a y of 1140 and stays there through 100 more frames.
        Assert.Equal(1140, background.localPosition.y, 1);
        Assert.Equal(6, Find("Canvas/Leaves").transform.childCount);
        Run("frames 100");
        Assert.Equal(1140, background.localPosition.y, 1);
        // A click makes it fall past 3000 while fading, and later it and the first leaf are
        // destroyed.
        Run("click 0\nframes 950");
        Assert.True(background.localPosition.y > 3000);
        Assert.True(background.GetComponent<Image>().color.a < 1);
        Run("frames 950");
        Assert.True(background == null);
        Assert.True(firstLeaf == null);
    }

    [Fact]
    public void EscapeTogglesBackToMainOutsideMainMenuAndItsButtonReturnsWithOneOfEach()
    {
        ToMainMenu();
        GameObject panel = Find("Esc/Back To Main");
        // Escape does nothing in the main menu.
        Run("key Escape");
        Assert.False(panel.activeSelf);
        Run("call Scene Manager SceneManage.MultiPlayer\nframes 1\nkey Escape");
        Assert.True(panel.activeSelf);
        Run("key Escape");
        Assert.False(panel.activeSelf);
        GameObject network = Find("Network Manager"), sceneManager = Find("Scene Manager");
        // Going back reloads MainMenu with new network and scene managers, destroys the old ones,
        // and leaves exactly one object tagged Esc with its panel closed.
        Run("key Escape\ncall Esc EscMenu.OnButtonClickBackToMain\nframes 1");
        Assert.Equal("MainMenu", Scene);
        Assert.Single(GameObject.FindGameObjectsWithTag("Esc"));
        Assert.False(Find("Esc/Back To Main").activeSelf);
        Assert.True(network == null && sceneManager == null);
        Assert.Equal(Find("Network Manager").GetComponent<NetworkManager>(), NetworkManager.Singleton);
        Assert.NotNull(Find("Scene Manager"));
    }
}
