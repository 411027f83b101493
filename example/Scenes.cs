// The start's scenes: builds each scene the way the engine would load it from its file.
// Blank placeholders stand for art and sound; the scripts are the project's own, as they are.
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Parallel by index with effectTags: MapEffect and EffectIcon take number 0 to 3, so index 1
    /// gives the icon "1 Mob" and a map effect tagged "mobs".
    /// </summary>
    static readonly string[] effectNames = { "Sleep", "Mob", "Bleed", "Poison" };
    static readonly string[] effectTags = { "sleep", "mobs", "bleed", "poison" };
    /// <summary>
    /// One name per item prefab from Item, and one image under the item card's Layout, in the same
    /// order.
    /// </summary>
    static readonly string[] itemNames = { "Antidote", "Bandage", "Burger", "Item", "Pickaxe" };

    /// <summary>Registers the scenes and loads Intro.</summary>
    public static void Begin()
    {
        // Only the registrations happen here; a builder runs when its scene is loaded, and later
        // again on each reload.
        Register("Intro", BuildIntro);
        Register("MainMenu", BuildMainMenu);
        // Multi holds only a canvas with one input field named IP.
        Register("Multi", () => Make("IP", Canvas()).AddComponent<TMP_InputField>());
        Register("Lobby", BuildLobby);
        Register("Tutorial", () => Canvas());
        Register("Credits", () => Canvas());
        Register("GameOver", BuildGameOver);
        Register("Game", BuildGame);
        // Loads Intro at once: the old root objects go, the builder runs, then Awake reaches the
        // new objects.
        Engine.LoadScene("Intro");
    }

    /// <summary>
    /// Wraps the builder so that each load first prints "scene" and its name; registering a name
    /// again replaces the earlier builder.
    /// </summary>
    static void Register(string name, Action build) => Engine.scenes[name] = () =>
    {
        Console.WriteLine("scene " + name);
        build();
    };

    /// <summary>
    /// The parent is set before localPosition, so x and y are offsets from the parent, or world
    /// coordinates when there is none; tag and layer are set only when given.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, string tag = null, string layer = null)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, 0);
        if (tag != null) g.tag = tag;
        if (layer != null) g.layer = LayerMask.NameToLayer(layer);
        return g;
    }

    /// <summary>
    /// Returns the object so that it can be hidden inline where it is assigned.
    /// </summary>
    static GameObject Hidden(GameObject g)
    {
        g.SetActive(false);
        return g;
    }

    /// <summary>
    /// MakePrefab takes the whole hierarchy out of the live objects, so it never gets Awake or
    /// Update and isn't found; it stays only as a template to copy.
    /// </summary>
    static GameObject Prefab(GameObject g)
    {
        Engine.MakePrefab(g);
        return g;
    }

    static GameObject Text(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject g = Make(name, parent, x, y);
        g.AddComponent<TextMeshProUGUI>();
        return g;
    }

    static BoxCollider2D Box(GameObject g, float width, float height)
    {
        BoxCollider2D box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    /// <summary>Sets a serialized private field, as the scene file does.</summary>
    static void Serialized(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>The UI root: a UI object's world position is its screen pixel.</summary>
    static Transform Canvas() => Make("Canvas", null, Engine.ScreenWidth / 2, Engine.ScreenHeight / 2).transform;

    static void BuildIntro()
    {
        Transform canvas = Canvas();
        // Three images, Intro 1 to 3, handed to Intro in that order; each starts white with alpha
        // 0.
        GameObject[] images = Enumerable.Range(1, 3).Select(i => Make("Intro " + i, canvas)).ToArray();
        foreach (GameObject image in images) image.AddComponent<Image>().color = new Color(1, 1, 1, 0);
        Make("Intro").AddComponent<Intro>().introSequence = images;
    }

    static void BuildMainMenu()
    {
        GameObject network = Make("Network Manager");
        network.AddComponent<NetworkManager>();
        network.AddComponent<UnityTransport>();
        Make("Scene Manager", network.transform).AddComponent<SceneManage>();
        GameObject esc = Make("Esc", null, 0, 0, "Esc");
        // The Back To Main child starts hidden, and the Esc object carries the tag "Esc".
        esc.AddComponent<EscMenu>().backToMain = Hidden(Make("Back To Main", esc.transform));

        Transform canvas = Canvas();
        GameObject background = Make("Background", canvas);
        background.AddComponent<Image>();
        background.AddComponent<MainMenuBackground>();
        GameObject leaf = Make("Leaf");
        leaf.AddComponent<Image>();
        leaf.AddComponent<MainmenuLeafParticle>();
        // Both the spawner and the leaf template carry MainmenuLeafParticle; only the spawner gets
        // isParticleSpawner, and the leaf becomes a prefab only as it is handed over.
        MainmenuLeafParticle spawner = Make("Leaves", canvas, 0, 400).AddComponent<MainmenuLeafParticle>();
        spawner.isParticleSpawner = true;
        spawner.leaf = Prefab(leaf);
        Text("Press", canvas, 0, -300).AddComponent<blinkingText>();
    }

    static void BuildLobby()
    {
        // Two bodies at x -2 and 2; only the first carries Lobby.
        GameObject first = Make("lobby 1", null, -2, 0);
        first.AddComponent<Lobby>();
        first.AddComponent<Rigidbody2D>();
        Make("lobby 2", null, 2, 0).AddComponent<Rigidbody2D>();
    }

    static void BuildGameOver()
    {
        GameObject screen = Make("Game Over");
        GameOver gameOver = screen.AddComponent<GameOver>();
        // Both outcome children start hidden.
        gameOver.heroWin = Hidden(Make("Hero Win", screen.transform));
        gameOver.heroLose = Hidden(Make("Hero Lose", screen.transform));
        screen.AddComponent<RestartGame>();
    }

    static void BuildGame()
    {
        GameObject camera = Make("Main Camera", null, 0, 0, "MainCamera");
        camera.transform.localPosition = new Vector3(0, 0, -10);
        // With size 5 the camera sees y from -5 to 5 around the origin, so the templates placed at
        // y 100 below are outside its view.
        camera.AddComponent<Camera>().orthographicSize = 5;
        camera.AddComponent<DungeonMasterControls>();

        // The order matters: each icon keeps its map effect, and the card takes the rooms and
        // icons. Map effects and items become prefabs as they are made; the others become prefabs
        // further down.
        GameObject[] mapEffects = Enumerable.Range(0, 4).Select(MapEffect).ToArray();
        GameObject[] icons = Enumerable.Range(0, 4).Select(i => EffectIcon(i, mapEffects[i])).ToArray();
        GameObject[] rooms = Enumerable.Range(0, 2).Select(RoomPrefab).ToArray();
        GameObject[] items = Enumerable.Range(0, 5).Select(Item).ToArray();
        GameObject card = CardPrefab(rooms, icons);
        GameObject itemCard = Make("Item Card", null, 0, 100);
        itemCard.AddComponent<ItemCard>().itemList = items;
        itemCard.AddComponent<Rigidbody2D>();
        GameObject layout = Make("Layout", itemCard.transform);
        foreach (string item in itemNames) Make(item, layout.transform).AddComponent<Image>();
        GameObject pick = Make("Pickaxe", null, 0, 100);
        pick.AddComponent<pickaxe>();
        pick.AddComponent<SpriteRenderer>();
        Box(pick, 0.1f, 0.1f);
        GameObject pickEntrance = Make("Pickaxe Entrance", null, 0, 100, "entrance");
        pickEntrance.AddComponent<EntranceMaker>();
        pickEntrance.AddComponent<SpriteRenderer>();
        Box(pickEntrance, 0.4f, 0.1f);

        GameObject managerObject = Make("MasterGameManager");
        managerObject.AddComponent<NetworkObject>();
        MasterGameManager manager = managerObject.AddComponent<MasterGameManager>();
        Make("FOV");
        Make("FOW");

        Transform canvas = Canvas();
        GameObject champion = Make("Champion UI", canvas, -700, -350);
        // In the order Bleed, Poison, Sleep; Mob has no icon here.
        champion.AddComponent<HeroUI>().effects = new[] { icons[2], icons[3], icons[0] };
        GameObject bag = Make("bag", champion.transform, 0, 150);
        Inventory inventory = bag.AddComponent<Inventory>();
        inventory.inventoryUI = Hidden(Make("Inventory", bag.transform, 100, 0));
        inventory.itemList = items;
        inventory.operationsButtons = new[] { Hidden(Make("Use", bag.transform, 0, -50)), Hidden(Make("Close", bag.transform, 100, -50)) };
        inventory.pickaxe = Prefab(pick);
        inventory.itemPlaysound = bag.AddComponent<AudioSource>();
        Make("bar", champion.transform).AddComponent<Image>();
        Text("energy", champion.transform, 0, 30);
        Make("status", champion.transform, 0, 60);
        // The same Waiting text is handed to both P2 and CardDeckController.
        GameObject waiting = Text("Waiting", canvas, 0, 300);
        waiting.AddComponent<WaitingTurn>();
        Text("move count", canvas, 800, 450);
        Make("Rest", canvas, 800, 350).AddComponent<Image>();
        RoomBuilderController builder = Make("RoomBuilder", canvas).AddComponent<RoomBuilderController>();
        builder.background = Hidden(Make("background", builder.transform));
        builder.button = Hidden(Make("button", builder.transform, 0, -300));

        GameObject player = Make("Player 2", null, 0, 0, "Player");
        player.AddComponent<NetworkObject>();
        player.AddComponent<P2>().waitingScreen = waiting;
        player.AddComponent<Animator>();
        Box(player, 0.3f, 0.3f);
        // rooms[0] is copied while it is still a scene object, so the copy stays live; all the
        // rooms become prefabs only further down.
        StartRoom(rooms[0]);

        GameObject deck = Make("Deck Controller", canvas, 0, -400);
        deck.AddComponent<NetworkObject>();
        CardDeckController hand = deck.AddComponent<CardDeckController>();
        hand.cards = Prefab(card);
        // The card prefab is also built with up to three effects out of all four icons.
        hand.numberOfCards = 5;
        hand.waitingScreen = waiting;

        manager.DM = deck;
        manager.P2 = player;
        // Prefab marks each object and returns it, so these arrays hold the same objects that were
        // built above.
        manager.roomPrefabs = rooms.Select(Prefab).ToArray();
        manager.effectsUIPrefabs = icons.Select(Prefab).ToArray();
        manager.itemCard = Prefab(itemCard);
        manager.pickaxeEntrance = Prefab(pickEntrance);
    }

    static GameObject MapEffect(int number)
    {
        GameObject effect = Make(number.ToString(), null, 0, 100, effectTags[number], "effects");
        // Only number 1, the mobs effect, gets an energy reduction, 10; the others get 0.
        effect.AddComponent<Effects>().energyReduction = (short)(number == 1 ? 10 : 0);
        effect.AddComponent<SpriteRenderer>();
        Box(effect, 0.3f, 0.3f);
        return Prefab(effect);
    }

    static GameObject EffectIcon(int number, GameObject mapEffect)
    {
        GameObject icon = Make(number + " " + effectNames[number]);
        icon.AddComponent<EffectUI>().effectPrefab = mapEffect;
        icon.AddComponent<Image>();
        // The box is 20 by 20 because UI units are screen pixels.
        Box(icon, 20, 20);
        Text("effect stacks", icon.transform, 10, -10);
        return icon;
    }

    static GameObject Item(int number)
    {
        GameObject item = Make(number + " " + itemNames[number]);
        // AddComponent<AudioSource> runs first, so ItemUI plays through a source on its own
        // object.
        item.AddComponent<ItemUI>().itemPlaysound = item.AddComponent<AudioSource>();
        item.AddComponent<Image>();
        Text("item count", item.transform, 20, -20);
        return Prefab(item);
    }

    /// <summary>Slot k of a room's edge, three a side, clockwise from the top left; unit is one cell.</summary>
    static Vector3 Slot(int k, float unit)
    {
        // Side k/3 is 0 top, 1 right, 2 bottom, 3 left; along is -unit, 0 or +unit and edge is 1.5
        // cells out. With unit 0.5, k 0 gives (-0.5, 0.75), k 4 gives (0.75, 0) and k 8 gives
        // (-0.5, -0.75); k%3 of 1 is the middle of a side.
        float along = (k % 3 - 1) * unit, edge = 1.5f * unit;
        switch (k / 3)
        {
            case 0: return new Vector3(along, edge);
            case 1: return new Vector3(edge, -along);
            case 2: return new Vector3(-along, -edge);
            default: return new Vector3(-edge, along);
        }
    }

    static GameObject RoomPrefab(int number)
    {
        GameObject room = Make(number + " Room", null, 0, 100, "room", "room");
        Room script = room.AddComponent<Room>();
        Serialized(script, "tileSnap", room.AddComponent<AudioSource>());
        room.AddComponent<SpriteRenderer>();
        room.AddComponent<Rigidbody2D>();
        // 1.5 is three cells of 0.5, the unit Edge passes to Slot.
        Box(room, 1.5f, 1.5f);
        Transform entrances = Make("Entrance", room.transform).transform, walls = Make("Walls", room.transform).transform;
        Make("Doors", room.transform);
        Make("Effects", room.transform);
        // Twelve entrances, all hidden, and twelve visible walls share the slot numbering. Both
        // kinds carry EntranceMaker, and only walls get isWall and the "walls" layer.
        script.Entrance = Enumerable.Range(0, 12).Select(k => Hidden(Edge("Entrance " + k, entrances, k, "entrance", null))).ToArray();
        script.Walls = Enumerable.Range(0, 12).Select(k => Edge("Wall " + k, walls, k, "walls", "walls")).ToArray();
        foreach (GameObject wall in script.Walls) wall.GetComponent<EntranceMaker>().isWall = true;
        // Doors starts as an empty array rather than null.
        script.Doors = new GameObject[0];
        return room;
    }

    static GameObject Edge(string name, Transform parent, int k, string tag, string layer)
    {
        Vector3 at = Slot(k, 0.5f);
        GameObject edge = Make(name, parent, at.x, at.y, tag, layer);
        edge.AddComponent<EntranceMaker>();
        edge.AddComponent<SpriteRenderer>();
        // Top and bottom slots (sides 0 and 2) get a flat 0.4 by 0.1 box; the left and right slots
        // get the upright one.
        if (k / 3 % 2 == 0) Box(edge, 0.4f, 0.1f);
        else Box(edge, 0.1f, 0.4f);
        return edge;
    }

    /// <summary>A placed copy of the first room with one open entrance in the middle of each side.</summary>
    static void StartRoom(GameObject prefab)
    {
        GameObject room = UnityEngine.Object.Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);
        room.name = "Start Room";
        Room script = room.GetComponent<Room>();
        script.isRpcCreated = true;
        // The index k here is the original slot, so only 1, 4, 7 and 10 are kept; DestroyImmediate
        // removes the others at once, before any Awake.
        foreach (GameObject entrance in script.Entrance.Where((e, k) => k % 3 != 1)) UnityEngine.Object.DestroyImmediate(entrance);
        // The array is rebuilt to four entries: 0 top, 1 right, 2 bottom, 3 left. Walls keep all
        // twelve.
        script.Entrance = script.Entrance.Where((e, k) => k % 3 == 1).ToArray();
        foreach (GameObject entrance in script.Entrance) entrance.SetActive(true);
    }

    static GameObject CardPrefab(GameObject[] rooms, GameObject[] icons)
    {
        GameObject card = Make("Card");
        Card script = card.AddComponent<Card>();
        Serialized(script, "cardShuffle", card.AddComponent<AudioSource>());
        card.AddComponent<Image>();
        Text("entrance count", card.transform, -40, 70);
        Text("Decay", card.transform, 40, 70);
        CardEffects effects = Make("Effects", card.transform, 45, 0).AddComponent<CardEffects>();
        effects.effects = icons;
        effects.maxNumberOfEffects = 3;
        Transform layouts = Make("Layouts", card.transform).transform;
        // One layout per room prefab, in the same order as the rooms.
        script.roomLayout = rooms.Select((room, i) => Layout(i, room, layouts)).ToArray();
        return card;
    }

    static GameObject Layout(int number, GameObject room, Transform parent)
    {
        GameObject layout = Make("Layout " + number, parent, 0, -20);
        layout.AddComponent<RoomUI>().roomPrefab = room;
        layout.AddComponent<Image>();
        Transform entrances = Make("Entrance", layout.transform).transform, grid = Make("Grid", layout.transform).transform;
        for (int k = 0; k < 12; k++)
        {
            // A scale of 25 pixels per cell puts entrance k at the same slot as the room's
            // entrance k, for example k 1 at (0, 37.5).
            Vector3 at = Slot(k, 25);
            GameObject entrance = Make("Entrance " + k, entrances, at.x, at.y);
            entrance.AddComponent<Entrance>();
            entrance.AddComponent<Image>();
        }
        // A row-major 3 by 3 grid from the top left: k 0 at (-25, 25), k 4 at the centre and k 8
        // at (25, -25); each 20-pixel box leaves a 5-pixel gap.
        for (int k = 0; k < 9; k++) Box(Make(k.ToString(), grid, -25 + 25 * (k % 3), 25 - 25 * (k / 3)), 20, 20);
        return layout;
    }
}
