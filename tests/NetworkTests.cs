/*
 * Checks hosting, joining and the move from lobby to game through the menu, reading the
 * transport's connection data and the owners of the spawned objects.
 */
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using Xunit;

public class NetworkTests : Play
{
    static ConnectionAddressData Transport => NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData;

    [Fact]
    public void HostListensOnAllAddressesAndOpensTheLobby()
    {
        Host();
        // The host binds to every address on the same port the client uses.
        Assert.Equal("0.0.0.0", Transport.Address);
        Assert.Equal(55332, Transport.Port);
        Assert.True(NetworkManager.Singleton.IsServer);
        // Only the host, client 0, is connected at this point.
        Assert.Equal(new ulong[] { 0 }, NetworkManager.Singleton.ConnectedClientsIds);
        Assert.Equal("Lobby", Scene);
    }

    [Fact]
    public void ClientJoinsTheTypedAddressAndKeepsTheLastOneWhenTheFieldIsEmpty()
    {
        ToMainMenu();
        Run("call Scene Manager SceneManage.MultiPlayer\nframes 1\ncall Canvas/IP TMP_InputField.set_text localhost\ncall Scene Manager SceneManage.Client");
        Assert.Equal("localhost", Transport.Address);
        Assert.Equal(55332, Transport.Port);
        Assert.True(NetworkManager.Singleton.IsClient);
        // Clearing the field and joining again keeps the earlier address.
        Find("Canvas/IP").GetComponent<TMP_InputField>().text = "";
        Run("call Scene Manager SceneManage.Client");
        Assert.Equal("localhost", Transport.Address);
    }

    [Fact]
    public void LobbyTurnsBothSpritesAndStartsTheGameOnceTwoClientsAreIn()
    {
        Host();
        Run("frames 10");
        Assert.Equal("Lobby", Scene);
        // Both lobby sprites have turned after ten frames, and one joining client is enough to
        // load Game.
        Assert.Equal(-1, Find("lobby 1").GetComponent<Rigidbody2D>().rotation, 3);
        Assert.Equal(2, Find("lobby 2").GetComponent<Rigidbody2D>().rotation, 3);
        Run("connect\nframes 1");
        Assert.Equal("Game", Scene);
    }

    [Theory]
    [InlineData(HostIsDungeonMaster)]
    [InlineData(HostIsHero)]
    public void RolesGoToClientZeroOrOneAndTheDungeonMasterMovesFirst(int seed)
    {
        StartGame(seed);
        MasterGameManager manager = Find("MasterGameManager").GetComponent<MasterGameManager>();
        bool hostIsDungeonMaster = seed == HostIsDungeonMaster;
        // The dungeon master owns the deck controller, the hero owns Player 2, and the dungeon
        // master's turn comes first; when the host is dungeon master, FOV, FOW and Rest are absent
        // and the bag stays hidden.
        Assert.Equal(hostIsDungeonMaster, manager.IsDM());
        Assert.Equal(hostIsDungeonMaster ? 0ul : 1ul, Find("Deck Controller").GetComponent<NetworkObject>().OwnerClientId);
        Assert.Equal(hostIsDungeonMaster ? 1ul : 0ul, Find("Player 2").GetComponent<NetworkObject>().OwnerClientId);
        Assert.Equal(hostIsDungeonMaster, manager.GetIsPlayerTurn());
        foreach (string name in new[] { "FOV", "FOW", "Rest" }) Assert.Equal(hostIsDungeonMaster, Find(name) == null);
        Assert.Equal(!hostIsDungeonMaster, Find("Canvas/Champion UI/bag").activeSelf);
    }
}
