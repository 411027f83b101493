/*
 * Plays the hero's side of a two-player match by scripting key presses, mouse moves and remote
 * calls through the shared command reader, then checks the hero component, its transform and the
 * bag's UI objects. Each test first builds the turn it needs: HeroTurn starts a game with the host
 * as hero and ends the dungeon master's opening turn, NextTurn hands the turn to the dungeon
 * master and straight back, and RoomAbove adds a room whose cells carry effects. The helper
 * properties search for their objects again on every access.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HeroTests : Play
{
    const string DungeonMasterEndsTurn = "call MasterGameManager MasterGameManager.EndTurnServerRpc\nframes 1";
    /// <summary>
    /// The hero ends its own turn first, so after this string it is the hero's turn again with its
    /// moves available.
    /// </summary>
    const string NextTurn = "call MasterGameManager MasterGameManager.EndTurn\n" + DungeonMasterEndsTurn;

    static P2 Hero => Find("Player 2").GetComponent<P2>();
    static Vector3 At => Find("Player 2").transform.position;
    /// <summary>
    /// A slot's child index matches the item number passed to Inventory.AddItem, which is why the
    /// tests select item n as #n.
    /// </summary>
    static GameObject Item(int index) => Find("Canvas/Champion UI/bag/Inventory").transform.GetChild(index).gameObject;
    static int Quantity(int index) => Item(index).GetComponent<ItemUI>().itemQuantity;

    /// <summary>The hero hosts; the dungeon master's first turn ends and the hero's begins.</summary>
    static void HeroTurn()
    {
        StartGame(HostIsHero);
        // The dungeon master moves first, so its turn has to end before the hero can act.
        Run("frames 2\n" + DungeonMasterEndsTurn);
    }

    /// <summary>The dungeon master places room 0 above the start room with a bottom exit and these effects by cell.</summary>
    static void RoomAbove(string effects) =>
        Run("call MasterGameManager MasterGameManager.BuildRoomServerRpc 0 " + string.Join(",", Enumerable.Range(0, 12).Select(k => k == 7))
            + $" {effects} 0,1.5 0 1\nframes 2");

    [Fact]
    public void TheHeroStepsHalfAUnitForFiveEnergyUntilAWallNoMovesOrLowEnergyStopIt()
    {
        HeroTurn();
        // The second W arrives ten frames into the first step and is dropped, so only one
        // half-unit step and one five-energy charge show.
        Run("key W\nframes 10\nkey W\nframes 30");
        Assert.Equal(new Vector3(0, 0.5f, 0), At);
        Assert.Equal(95, Hero.energy);
        Assert.Equal(2, Find("Player 2").GetComponent<Animator>().GetInteger("direction"));
        // The second D leaves the hero at (0.5, 0.5), where the pickaxe test later digs the wall
        // to the right.
        Run("key D\nframes 30\nkey D\nframes 30");
        Assert.Equal(new Vector3(0.5f, 0.5f, 0), At);
        Assert.Equal(1, Find("Player 2").GetComponent<Animator>().GetInteger("direction"));
        // A does not move the hero, and the facing stays 0 from the S step.
        Run("key S\nframes 30\nkey A\nframes 30");
        Assert.Equal(new Vector3(0.5f, 0, 0), At);
        Assert.Equal(0, Find("Player 2").GetComponent<Animator>().GetInteger("direction"));
        // Three steps at five each leave 85, so taking 81 leaves 4, below the cost of one step,
        // and A fails even on a fresh turn.
        Run(NextTurn + "\ncall Player 2 P2.ReduceEnergyServerRpc 81\nkey A\nframes 30");
        Assert.Equal(new Vector3(0.5f, 0, 0), At);
    }

    [Fact]
    public void LeavingEveryRoomWinsForTheHeroNoEnergyLosesAndRestartGoesBackToTheLobby()
    {
        StartGame(HostIsDungeonMaster);
        // Thirty-one frames let the first step finish before the second move is requested.
        Run("frames 2\ncall MasterGameManager MasterGameManager.EndTurn\ncall Player 2 P2.RequestMoveServerRpc 1,0\nframes 31\ncall Player 2 P2.RequestMoveServerRpc 1,0\nframes 2");
        Assert.Equal("GameOver", Scene);
        Assert.True(Find("Game Over/Hero Win").activeSelf);
        Assert.False(Find("Game Over/Hero Lose").activeSelf);
        // Restart returns to Lobby and destroys the manager, and the lobby moves on to Game within
        // three frames without a new connect command.
        Run("frames 1\ncall Game Over RestartGame.Restart\nframes 1");
        Assert.Equal("Lobby", Scene);
        Assert.Null(Find("MasterGameManager"));
        Run("frames 3");
        Assert.Equal("Game", Scene);
        Run("call Player 2 P2.ReduceEnergyServerRpc 100\nframes 2");
        Assert.True(Find("Game Over/Hero Lose").activeSelf);
        Assert.False(Find("Game Over/Hero Win").activeSelf);
    }

    [Fact]
    public void SteppingOnEffectsStacksBleedAndPoisonEndsMovesOnSleepAndMobsCostEnergy()
    {
        HeroTurn();
        RoomAbove("-1,0,-1,1,3,-1,-1,2,-1");
        Transform effects = GameObject.Find("0 Room(Clone)").transform.Find("Effects"), status = Find("Canvas/Champion UI/status").transform;
        Run("key W\nframes 30\nkey W\nframes 30\nkey W\nframes 2");
        // One bleed stack, one poison stack and a maximum of 90 after three steps, with two of the
        // room's effect objects left.
        Assert.Equal((1, 1, 90), (Hero.bleedStacks, Hero.poisonStacks, Hero.maxEnergy));
        Assert.Equal(2, effects.childCount);
        // Active status icons sit 70 apart in the order they were gained, so a third later appears
        // at 140.
        Assert.Equal(new[] { 0f, 70 }, status.Cast<Transform>().Where(i => i.gameObject.activeSelf).Select(i => i.localPosition.x));
        Assert.Equal("1", status.GetChild(1).Find("effect stacks").GetComponent<TMPro.TextMeshProUGUI>().text);
        Run(NextTurn);
        Assert.Equal("80    90", Find("Canvas/Champion UI/energy").GetComponent<TMPro.TextMeshProUGUI>().text);
        Run("frames 30\nkey A\nframes 2");
        // 80 minus 65 is 15, more than one step's five, because the move onto the mob's cell also
        // costs energy and drops an item card.
        Assert.Equal(65, Hero.energy);
        Assert.NotNull(GameObject.Find("Item Card(Clone)"));
        Run("frames 30\nkey D\nframes 30\nkey W\nframes 2");
        // Ending on the sleep cell puts the hero to sleep, sets the move count to 0 and removes
        // the remaining effect objects.
        Assert.True(Hero.isSleeping);
        Assert.Equal(0, effects.childCount);
        Assert.Equal(140, status.GetChild(2).localPosition.x);
        Assert.Equal("Move: 0", Find("Canvas/move count").GetComponent<TMPro.TextMeshProUGUI>().text);
        Run("call Player 2 P2.ReduceEnergyServerRpc 50\n" + NextTurn + "\nframes 2");
        Assert.True(Find("Game Over/Hero Lose").activeSelf);
    }

    [Fact]
    public void AMobDropsAnItemCardThatShowsItsItemFliesOutAndGoesIntoTheBag()
    {
        HeroTurn();
        RoomAbove("-1,-1,-1,-1,-1,-1,-1,1,-1");
        Run("key W\nframes 30\nkey W\nframes 2");
        Transform card = GameObject.Find("Item Card(Clone)").transform;
        // The card shows exactly one Layout child, and that child's index is the item it carries,
        // which names the bag slot to check.
        int item = card.Find("Layout").Cast<Transform>().Select((t, i) => t.gameObject.activeSelf ? i : -1).Single(i => i >= 0);
        Vector3 start = card.position;
        // After 30 frames the card is still in flight and the bag is unchanged; after 60 more the
        // card is destroyed and the slot counts one.
        Run("frames 30");
        Assert.NotEqual(start, card.position);
        Assert.Equal(0, Quantity(item));
        Run("frames 60");
        Assert.True(card == null);
        Assert.Equal(1, Quantity(item));
        Assert.True(Item(item).GetComponent<Image>().enabled);
    }

    [Fact]
    public void TheBagShowsItsItemsAndEachIsUsedOnlyWhenItHelps()
    {
        HeroTurn();
        string bag = "call Champion UI/bag Inventory.";
        Run(bag + "OpenCloseInventory");
        Assert.True(Find("Canvas/Champion UI/bag/Inventory").activeSelf);
        // Adding item 0 twice stacks one slot to 2 instead of filling a second.
        Run($"{bag}AddItem 0\n{bag}AddItem 0\n{bag}AddItem 1\n{bag}AddItem 2\ncall Champion UI/bag/Inventory/#0 ItemUI.OnClick\ncall Champion UI/bag/Inventory/#2 ItemUI.OnClick");
        Assert.Equal(2, Quantity(0));
        Assert.Equal(new[] { 0f, 100, 200 }, Enumerable.Range(0, 3).Select(i => Item(i).transform.localPosition.x));
        Assert.True(Find("Canvas/Champion UI/bag/Use").activeSelf && Find("Canvas/Champion UI/bag/Close").activeSelf);
        // Item 0 is not used at full health, so its count stays and the Use button hides.
        Run($"call Champion UI/bag/Inventory/#0 ItemUI.OnClick\n{bag}UseItem");
        Assert.Equal(2, Quantity(0));
        Assert.False(Find("Canvas/Champion UI/bag/Use").activeSelf);
        Run($"call Champion UI/bag/Inventory/#2 ItemUI.OnClick\n{bag}UseItem");
        Assert.Equal(1, Quantity(2));
        // Items 0 and 1 each clear the stacks and are each spent once, and maximum energy returns
        // to 100.
        Run($"call Player 2 P2.PoisionServerRpc 1\ncall Player 2 P2.BleedServerRpc 1\ncall Champion UI/bag/Inventory/#0 ItemUI.OnClick\n{bag}UseItem\ncall Champion UI/bag/Inventory/#1 ItemUI.OnClick\n{bag}UseItem");
        Assert.Equal((0, 0, 100, 1, 0), (Hero.poisonStacks, Hero.bleedStacks, Hero.maxEnergy, Quantity(0), Quantity(1)));
        // With slot 1 empty, slot 2 moves into the 100 position, so empty slots are skipped in the
        // layout.
        Assert.Equal(new[] { 0f, 100 }, new[] { 0, 2 }.Select(i => Item(i).transform.localPosition.x));
        Run($"call Player 2 P2.ReduceEnergyServerRpc 50\ncall Champion UI/bag/Inventory/#2 ItemUI.OnClick\n{bag}UseItem");
        Assert.InRange(Hero.energy, 45, 65);
        Assert.False(Item(2).GetComponent<Image>().enabled);
        // Using the pickaxe, item 4, spawns the tool in the world and closes the bag.
        Run($"{bag}AddItem 4\ncall Champion UI/bag/Inventory/#4 ItemUI.OnClick\n{bag}UseItem\nframes 1");
        Assert.NotNull(GameObject.Find("Pickaxe(Clone)"));
        Assert.False(Find("Canvas/Champion UI/bag/Inventory").activeSelf);
    }

    [Fact]
    public void ThePickaxeTurnsTowardTheMouseAndDigsTheOneWallItTouches()
    {
        HeroTurn();
        string pick = "call Champion UI/bag/Inventory/#4 ItemUI.OnClick\ncall Champion UI/bag Inventory.UseItem\n";
        Run("key W\nframes 30\nkey D\nframes 30\n" + NextTurn + "\ncall Champion UI/bag Inventory.AddItem 4\n" + pick + "mouse 1176 594\nframes 2");
        GameObject tool = GameObject.Find("Pickaxe(Clone)");
        // The tool sits a quarter unit from the hero toward the mouse and is white when pointing
        // at the wall the later click digs.
        Assert.Equal(new Vector3(0.75f, 0.5f, 0), tool.transform.position);
        Assert.Equal(Color.white, tool.GetComponent<SpriteRenderer>().color);
        Run("mouse 1014 300\nframes 2");
        Assert.Equal(new Vector3(0.5f, 0.25f, 0), tool.transform.position);
        Assert.NotEqual(Color.white, tool.GetComponent<SpriteRenderer>().color);
        // A right click puts the pickaxe away and returns it to the bag.
        Run("click 1\nframes 1");
        Assert.True(tool == null);
        Assert.Equal(1, Quantity(4));
        // A left click digs the wall: the hero sleeps, wall 3 of the start room is gone, an
        // entrance appears and the pickaxe is spent.
        Run(pick + "mouse 1176 594\nframes 2\nclick 0\nframes 2");
        Room start = GameObject.Find("Start Room").GetComponent<Room>();
        Assert.True(Hero.isSleeping);
        Assert.True(start.Walls[3] == null);
        Assert.NotNull(start.transform.Find("Entrance").Find("Pickaxe Entrance(Clone)"));
        Assert.Equal(0, Quantity(4));
        Run(NextTurn + "\nkey D\nframes 2");
        Assert.Equal(new Vector3(1, 0.5f, 0), At);
    }

    [Fact]
    public void RestingBeforeMovingGivesThirtyEnergyUpToTheMaximumAndEndsTheMoves()
    {
        StartGame(HostIsDungeonMaster);
        // With the host as dungeon master, its Rest call leaves the hero's 50 energy unchanged.
        Run("frames 2\ncall MasterGameManager MasterGameManager.EndTurn\ncall Player 2 P2.ReduceEnergyServerRpc 50\ncall MasterGameManager MasterGameManager.Rest");
        Assert.Equal(50, Hero.energy);
        // Begin resets the engine so the test can start a second game with the host as hero.
        Begin();
        HeroTurn();
        // Resting after a step adds nothing and keeps the hero awake.
        Run("key W\nframes 30\ncall MasterGameManager MasterGameManager.Rest");
        Assert.Equal((95, false), (Hero.energy, Hero.isSleeping));
        // Resting before moving raises 45 to 75 and puts the hero to sleep.
        Run(NextTurn + "\ncall Player 2 P2.ReduceEnergyServerRpc 50\ncall MasterGameManager MasterGameManager.Rest");
        Assert.Equal((75, true), (Hero.energy, Hero.isSleeping));
        // 75 plus 30 would be 105, so energy stops at the maximum of 100.
        Run(NextTurn + "\ncall MasterGameManager MasterGameManager.Rest");
        Assert.Equal(100, Hero.energy);
    }
}
