/*
 * Drives the dungeon master's side of a hosted game through Run's script commands. It checks the
 * fanned hand, the room builder, placing and deleting rooms, a room built for the hero, camera
 * zoom and pan, and the turn cycle. The helpers read the deck under the Canvas, open its first
 * card, drop its effect icons on cells and toggle entrances. CreateRoomAt uses them to leave an
 * unplaced room that follows the mouse. Most tests let two frames pass after StartGame before
 * acting.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class DungeonMasterTests : Play
{
    /// <summary>
    /// Entrances are toggled in this order, and a card asking for n takes the first n: 2 gives 10
    /// and 4, and 3 adds 1.
    /// </summary>
    static readonly int[] Exits = { 10, 4, 1 };

    static Transform Deck => Find("Canvas/Deck Controller").transform;
    static string Text(Transform t, string child) => t.Find(child).GetComponent<TMPro.TextMeshProUGUI>().text;
    static MasterGameManager Manager => Find("MasterGameManager").GetComponent<MasterGameManager>();

    /// <summary>Clicks the first card, drags each of its effects onto a cell of its own and toggles the entrances it asks for.</summary>
    static (string layout, string[] icons, int exits) OpenFirstCard(bool latchAll = true)
    {
        // The layout, icon names and count are read before the click, because afterwards the
        // layout and icons sit under the Canvas, where the later paths look for them.
        Transform card = Deck.GetChild(0);
        string layout = card.Find("Layouts").GetChild(0).name;
        string[] icons = card.Find("Effects").Cast<Transform>().Select(t => t.name).ToArray();
        int exits = int.Parse(Text(card, "entrance count"));
        // The 91 frames let the card open before anything is dragged. Icon i then drops at (960 +
        // 100·i, 640), and with latchAll false the last icon stays unplaced.
        Run("call Canvas/Deck Controller/#0 Card.PointerClick\nframes 91");
        for (int i = 0; i < icons.Length - (latchAll ? 0 : 1); i++)
            Run($"mouse {960 + 100 * i} 640\ncall Canvas/{icons[i]} EffectUI.OnDrag\nframes 1\ncall Canvas/{icons[i]} EffectUI.OnRelease");
        foreach (int exit in Exits.Take(exits)) Run($"call Canvas/{layout}/Entrance/#{exit} Entrance.OnClick");
        return (layout, icons, exits);
    }

    static void CreateRoomAt(float x, float y)
    {
        OpenFirstCard();
        // The mouse goes to pixels (960 + 108·x, 540 + 108·y), so (1.3, 0.2) becomes (1100.4,
        // 561.6). Camera.ScreenToWorldPoint turns that back into world (1.3, 0.2) for a camera at
        // x, y = 0 with size 5.
        Run($"call RoomBuilder RoomBuilderController.CreateRoom\nmouse {960 + 108 * x} {540 + 108 * y}\nframes 2");
    }

    /// <summary>
    /// Gives the newest object tagged room other than the start room, or null when none was built.
    /// </summary>
    static GameObject NewRoom => GameObject.FindGameObjectsWithTag("room").LastOrDefault(room => room.name != "Start Room");

    [Fact]
    public void TheDungeonMasterGetsAFannedHandThatGrowsOnHoverAndHidesAfterLeaving()
    {
        StartGame(HostIsDungeonMaster);
        Run("frames 2");
        Assert.Equal(5, Deck.childCount);
        for (int i = 0; i < 5; i++)
        {
            Transform card = Deck.GetChild(i);
            // Cards sit 130 apart from -260 to 260 and rise on a sine of height 50, so card 2 is
            // at 50 and the ends at 0. They tilt from 7.5° down by 3.75° per card, so card 4 reads
            // 352.5.
            Assert.Equal(-260 + 130 * i, card.localPosition.x, 2);
            Assert.Equal(Mathf.Sin(Mathf.PI / 4 * i) * 50, card.localPosition.y, 2);
            Assert.Equal((360 + 7.5f - 3.75f * i) % 360, card.eulerAngles.z, 2);
            Assert.Equal(1, card.Find("Layouts").childCount);
            Assert.Contains(Text(card, "entrance count"), new[] { "2", "3" });
            Assert.Equal("3", Text(card, "Decay"));
        }
        // Hovering card 2 grows it past 1.4 and pushes its neighbours more than 150 beyond -130
        // and 130.
        Run("call Canvas/Deck Controller/#2 Card.PointerEnter\nframes 60");
        Assert.True(Deck.GetChild(2).localScale.x > 1.4f);
        Assert.True(Deck.GetChild(1).localPosition.x < -130 - 150);
        Assert.True(Deck.GetChild(3).localPosition.x > 130 + 150);
        // After the pointer leaves, the hand is at -400 by frame 58 and at -700 by frame 120.
        Run("call Canvas/Deck Controller/#2 Card.PointerExit\nframes 58");
        Assert.Equal(-400, Deck.localPosition.y, 1);
        Run("frames 62");
        Assert.Equal(-700, Deck.localPosition.y, 1);
    }

    [Fact]
    public void TheHeroGetsNoCards()
    {
        StartGame(HostIsHero);
        Run("frames 2");
        Assert.Equal(0, Deck.childCount);
    }

    [Fact]
    public void ACardOpensTheBuilderAndMakesARoomOnlyWithEveryEffectLatchedAndTheRightEntrances()
    {
        StartGame(HostIsDungeonMaster);
        Run("frames 2");
        var (layout, icons, exits) = OpenFirstCard(latchAll: false);
        // The builder opens with one icon still unlatched. The layout shows at (960, 660) at four
        // times its size, the free icon waits at x 1760, and the first icon, dropped at (960,
        // 640), reports cell 4.
        Assert.True(Find("RoomBuilder/background").activeSelf);
        Transform shown = Find("Canvas/" + layout).transform;
        Assert.Equal(new Vector3(960, 660, 0), shown.position);
        Assert.Equal(4, shown.localScale.x, 3);
        Assert.Equal(1760, Find("Canvas/" + icons[^1]).transform.position.x, 1);
        Assert.Equal(960, Find("Canvas/" + icons[0]).transform.position.x, 1);
        Assert.Equal(4, Find("Canvas/" + icons[0]).GetComponent<EffectUI>().GetEffectPosition());
        Entrance toggle = Find($"Canvas/{layout}/Entrance/#{Exits[0]}").GetComponent<Entrance>();
        Assert.True(toggle.IsActive());
        // CreateRoom builds nothing with an icon unlatched, nor with entrance 10 toggled off. Only
        // the third try builds the room.
        Run("call RoomBuilder RoomBuilderController.CreateRoom\nframes 1");
        Assert.Null(NewRoom);
        Run($"mouse 1060 640\ncall Canvas/{icons[^1]} EffectUI.OnDrag\nframes 1\ncall Canvas/{icons[^1]} EffectUI.OnRelease");
        Run($"call Canvas/{layout}/Entrance/#{Exits[0]} Entrance.OnClick\ncall RoomBuilder RoomBuilderController.CreateRoom\nframes 1");
        Assert.False(toggle.IsActive());
        Assert.Null(NewRoom);
        Run($"call Canvas/{layout}/Entrance/#{Exits[0]} Entrance.OnClick\ncall RoomBuilder RoomBuilderController.CreateRoom\nframes 1");
        Room room = NewRoom.GetComponent<Room>();
        // The room's non-null entrances over 0 to 11 must match the toggled exits exactly, in
        // ascending order.
        Assert.Equal(Exits.Take(exits).OrderBy(k => k), Enumerable.Range(0, 12).Where(k => room.Entrance[k] != null));
        Assert.Equal(icons.Length, room.transform.Find("Effects").childCount);
        Assert.False(Find("RoomBuilder/background").activeSelf);
    }

    [Fact]
    public void ARightClickTakesTheLayoutBackAndAClickMovesItAndItsEffectsOutFromTheCard()
    {
        StartGame(HostIsDungeonMaster);
        Run("frames 2");
        Transform shown = Find("Canvas/" + OpenFirstCard().layout).transform;
        // After one frame of the right click the layout is still within 10 of y 660. After 90 more
        // frames it is back under the card at scale 1.
        Run("click 1\nframes 1");
        Assert.Equal(660, shown.position.y, 10.0);
        Run("frames 90");
        Assert.False(Find("RoomBuilder/background").activeSelf);
        Assert.Equal(Deck.GetChild(0), shown.parent.parent);
        Assert.Equal(1, shown.localScale.x, 3);
        Transform icon = Deck.GetChild(0).Find("Effects").GetChild(0);
        Vector3 layoutAt = shown.position, iconAt = icon.position;
        // On reopening, the layout and icon move only 30 and 50 at most in two frames, so they
        // travel out from the card rather than jump.
        Run("call Canvas/Deck Controller/#0 Card.PointerClick\nframes 2");
        Assert.Equal(layoutAt.x, shown.position.x, 30.0);
        Assert.Equal(layoutAt.y, shown.position.y, 30.0);
        Assert.Equal(iconAt.x, icon.position.x, 50.0);
        Assert.Equal(iconAt.y, icon.position.y, 50.0);
    }

    static bool Red(GameObject room) => room.GetComponent<SpriteRenderer>().color != Color.white;

    [Fact]
    public void ARoomFollowsTheMouseTurnsShowsWhereItFitsAndIsPlacedThere()
    {
        StartGame(HostIsDungeonMaster);
        Run("frames 2");
        CreateRoomAt(1.3f, 0.2f);
        GameObject room = NewRoom;
        // The mouse at world (1.3, 0.2) shows the room at (1.5, 0), where it fits and is not
        // tinted.
        Assert.Equal(new Vector3(1.5f, 0, 0), room.transform.position);
        Assert.False(Red(room));
        // One R turns the room to 270°, where it turns red; three more bring it back round to a
        // pose that fits.
        Run("key R\nframes 2");
        Assert.Equal(270, room.transform.eulerAngles.z, 3);
        Assert.True(Red(room));
        Run("key R\nkey R\nkey R\nframes 2");
        Assert.False(Red(room));
        // Pixel 1014 is world x 0.5 and (1500, 900) is about (5, 3.3); the room is red at both.
        Run("mouse 1014 540\nframes 2");
        Assert.True(Red(room));
        Run("mouse 1500 900\nframes 2");
        Assert.True(Red(room));
        // A click on a red spot places nothing, so the hand keeps five cards.
        Run("click 0");
        Assert.Equal(5, Deck.childCount);
        // At pixel 1122, which is world x 1.5, the room is placed. Tiles drop to 2, one card
        // leaves the hand, the other four close up 130 apart, and each effect reports the room
        // placed.
        Run("mouse 1122 540\nframes 2\nclick 0\nframes 1");
        Assert.Equal("Tiles: 2", Text(Find("Canvas").transform, "move count"));
        Assert.Equal(4, Deck.childCount);
        Assert.Equal(new[] { -195.0, -65, 65, 195 }, Deck.Cast<Transform>().Select(c => System.Math.Round(c.localPosition.x)));
        Assert.All(room.transform.Find("Effects").Cast<Transform>(), e => Assert.True(e.GetComponent<Effects>().RoomIsPlacedBool()));
        Run("mouse 0 0\nframes 2");
        Assert.Equal(new Vector3(1.5f, 0, 0), room.transform.position);
    }

    [Fact]
    public void AnEffectOfAnUnplacedRoomDoesNothingToTheHero()
    {
        StartGame(HostIsDungeonMaster);
        Run("frames 2");
        CreateRoomAt(0, 0);
        Run("frames 2");
        P2 hero = Find("Player 2").GetComponent<P2>();
        Assert.Equal((0, 0, 100), (hero.bleedStacks, hero.poisonStacks, hero.energy));
        Assert.Equal(2, NewRoom.transform.Find("Effects").childCount);
    }

    [Fact]
    public void AQuickRightClickDeletesAnUnplacedRoom()
    {
        StartGame(HostIsDungeonMaster);
        Run("frames 2");
        CreateRoomAt(1.5f, 0);
        GameObject room = NewRoom;
        // The right click with 20 does not delete the room within 20 frames. A plain right click
        // deletes it within 12 frames, and the hand is back to five cards.
        Run("click 1 20\nframes 20");
        Assert.NotNull(room);
        Run("click 1\nframes 12");
        Assert.True(room == null);
        Assert.Equal(5, Deck.childCount);
    }

    [Fact]
    public void APlacedRoomReachesTheHeroTurnedWithItsExitsAndArmedEffectsMaskedUntilEntered()
    {
        StartGame(HostIsHero);
        // Only flags 4 and 10 are true, and the effect list holds 2 at index 4 and 3 at index 8.
        // The room appears at (0, 1.5) turned 270°, open with no walls at 4 and 10, with effects 2
        // and 3 armed, and masked.
        Run("frames 2\ncall MasterGameManager MasterGameManager.BuildRoomServerRpc 1 " + string.Join(",", Enumerable.Range(0, 12).Select(k => k == 4 || k == 10 ? "true" : "false"))
            + " -1,-1,-1,-1,2,-1,-1,-1,3 0,1.5 1 1\nframes 2");
        Room room = GameObject.Find("1 Room(Clone)").GetComponent<Room>();
        Assert.Equal(new Vector3(0, 1.5f, 0), room.transform.position);
        Assert.Equal(270, room.transform.eulerAngles.z, 3);
        Assert.Equal(new[] { 4, 10 }, Enumerable.Range(0, 12).Where(k => room.Entrance[k] != null && room.Entrance[k].activeSelf));
        Assert.Equal(new[] { 4, 10 }, Enumerable.Range(0, 12).Where(k => room.Walls[k] == null));
        Assert.Equal(new[] { "2(Clone)", "3(Clone)" }, room.transform.Find("Effects").Cast<Transform>().Select(e => e.name));
        Assert.All(room.transform.Find("Effects").Cast<Transform>(), e => Assert.True(e.GetComponent<Effects>().RoomIsPlacedBool()));
        Assert.Equal(SpriteMaskInteraction.VisibleInsideMask, room.GetComponent<SpriteRenderer>().maskInteraction);
        // The room stays masked through 30 frames after one W press. It is unmasked only after a
        // second W.
        Run("call MasterGameManager MasterGameManager.EndTurnServerRpc\nkey W\nframes 30");
        Assert.Equal(SpriteMaskInteraction.VisibleInsideMask, room.GetComponent<SpriteRenderer>().maskInteraction);
        Run("key W\nframes 2");
        Assert.Equal(SpriteMaskInteraction.None, room.GetComponent<SpriteRenderer>().maskInteraction);
    }

    [Fact]
    public void ScrollingZoomsWithinItsLimitsAndEdgesPanTheCamera()
    {
        StartGame(HostIsDungeonMaster);
        Camera camera = Find("Main Camera").GetComponent<Camera>();
        Run("scroll 1");
        // A scroll of 1 gives size 4. A scroll of 10 stops at 0.5, and -10 stops at 6.5.
        Assert.Equal(4, camera.orthographicSize, 3);
        Run("scroll 10");
        Assert.Equal(0.5f, camera.orthographicSize, 3);
        Run("scroll -10");
        Assert.Equal(6.5f, camera.orthographicSize, 3);
        // Edge pans of 0.1 and -0.2 held for 10 frames move the camera by 1 and -2. The 10 frames
        // after the exits add nothing, and z stays -10.
        Run("call Main Camera DungeonMasterControls.PointerEnterEventXaxis 0.1\ncall Main Camera DungeonMasterControls.PointerEnterEventYaxis -0.2\nframes 10");
        Run("call Main Camera DungeonMasterControls.PointerExitEventXaxis\ncall Main Camera DungeonMasterControls.PointerExitEventYaxis\nframes 10");
        Assert.Equal(new Vector3(1, -2, -10), camera.transform.position);
    }

    [Fact]
    public void EndingTheTurnWaitsForTheHeroThenDecaysDrawsAndRestoresTiles()
    {
        StartGame(HostIsDungeonMaster);
        Run("frames 2");
        CreateRoomAt(1.5f, 0);
        Run("click 0\nframes 1");
        CreateRoomAt(-1.5f, 0);
        GameObject unplaced = NewRoom;
        TextMeshProUGUI waiting = Find("Canvas/Waiting").GetComponent<TextMeshProUGUI>();
        // The first EndTurn removes the unplaced room and shows the waiting text. A second EndTurn
        // while waiting leaves the turn with the other player.
        Run("call MasterGameManager MasterGameManager.EndTurn\nframes 1");
        Assert.False(Manager.GetIsPlayerTurn());
        Assert.True(waiting.gameObject.activeSelf);
        Assert.True(unplaced == null);
        Run("call MasterGameManager MasterGameManager.EndTurn\nframes 1");
        Assert.False(Manager.GetIsPlayerTurn());
        string text = waiting.text;
        Run("frames 60");
        Assert.NotEqual(text, waiting.text);
        Assert.StartsWith("Waiting For Your Turn", waiting.text);
        // The hero's EndTurnServerRpc hands the turn back: tiles return to 3, and the hand holds
        // six cards, four at decay 2 and two at 3.
        Run("call MasterGameManager MasterGameManager.EndTurnServerRpc\nframes 1");
        Assert.True(Manager.GetIsPlayerTurn());
        Assert.False(waiting.gameObject.activeSelf);
        Assert.Equal("Tiles: 3", Text(Find("Canvas").transform, "move count"));
        Assert.Equal(6, Deck.childCount);
        Assert.Equal(new[] { "2", "2", "2", "2", "3", "3" }, Deck.Cast<Transform>().Select(c => Text(c, "Decay")));
        for (int round = 0; round < 2; round++)
            Run("call MasterGameManager MasterGameManager.EndTurn\ncall MasterGameManager MasterGameManager.EndTurnServerRpc\nframes 1");
        Assert.Equal(new[] { "1", "1", "2", "2", "3", "3" }, Deck.Cast<Transform>().Select(c => Text(c, "Decay")));
    }
}
