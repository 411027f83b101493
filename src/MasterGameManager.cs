/*
 * Coordinates a two-player networked session by giving one client the DM role and the other the
 * hero role, tracking whose turn it is, and mirroring item cards, rooms and pickaxe entrances on
 * every client. The server makes the random choices and passes them to clients, so every client
 * uses the same roles and item indexes. Requests follow a fixed relay: any client calls a
 * ServerRpc, which skips the ownership check, the server forwards the data to a ClientRpc, and
 * each client then instantiates its own local copy.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class MasterGameManager : NetworkBehaviour
{
    public GameObject DM;
    public GameObject P2;

    public GameObject[] roomPrefabs;
    public GameObject[] effectsUIPrefabs;
    public GameObject itemCard;
    public GameObject pickaxeEntrance;

    //Turn management
    bool isPlayerTurn = false;

    //Client roles
    private ulong dmClientId;
    private ulong heroClientId;

    //Winner Management
    public bool dmIsWinner = false;

    public override void OnNetworkSpawn()
    {
        // Only the server picks roles; clients learn them from SetRoleClientRpc.
        if (!IsServer) return;

        // Randomly assign roles when the game starts
        dmClientId = (ulong)Random.Range(0, 2); // Randomly pick either client 0 or 1 for DM
        heroClientId = dmClientId == 0 ? 1u : 0u; // Assign the other to Hero

        // Notify both clients of the roles
        SetRoleClientRpc(dmClientId, heroClientId);
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
        if (!IsServer) { return; }
        // Relies on dmClientId and heroClientId having been set in OnNetworkSpawn on the server.
        DM.GetComponent<NetworkObject>().ChangeOwnership(dmClientId);
        P2.GetComponent<NetworkObject>().ChangeOwnership(heroClientId);
    }

    [ClientRpc]
    void SetRoleClientRpc(ulong dmClientId, ulong heroClientId)
    {
        this.dmClientId = dmClientId;
        this.heroClientId = heroClientId;

        // The DM client starts with the turn and the hero client without it, so the flags on the
        // two clients start out opposite.
        if (NetworkManager.Singleton.LocalClientId == dmClientId)
        {
            isPlayerTurn = true;
        }
        else isPlayerTurn = false;

        // The scene objects named Rest, FOV and FOW are removed only on the DM's client.
        if(IsDM())
        {
            //FOV
            Destroy(GameObject.Find("Rest"));
            Destroy(GameObject.Find("FOV"));
            Destroy(GameObject.Find("FOW"));
        }
    }

    public bool IsDM()
    {
        return NetworkManager.Singleton.LocalClientId == dmClientId;
    }

    public void EndTurn()
    {
        // A client may only request an end of turn while its own flag says it is its turn.
        if (!isPlayerTurn) return;

        EndTurnServerRpc();
    }

    public void Rest()
    {
        GameObject.Find("Player 2").GetComponent<P2>().Rest();
    }

    [ServerRpc(RequireOwnership = false)]
    void EndTurnServerRpc()
    {
        EndTurnClientRpc();
    }

    [ClientRpc]
    void EndTurnClientRpc()
    {
        // Every client flips its own flag, so the DM and hero flags stay opposite after each turn
        // change.
        isPlayerTurn = !isPlayerTurn;

        // The DM's deck controller only advances on the DM client, while P2 ends its turn on every
        // client.
        if(NetworkManager.LocalClientId == dmClientId)
            DM.GetComponent<CardDeckController>().EndTurn();
        P2.GetComponent<P2>().EndTurn();
    }

    public bool GetIsPlayerTurn()
    {
        return isPlayerTurn;
    }

    //Spawn item card
    [ServerRpc(RequireOwnership = false)]
    public void SpawnItemCardServerRpc(Vector2 spawnLocation)
    {
        // Randomly select an item from the current item list
        byte chosenItemIndex = (byte)Random.Range(0, itemCard.GetComponent<ItemCard>().itemList.Length);

        SpawnItemCardClientRpc(spawnLocation, chosenItemIndex);
    }

    [ClientRpc]
    private void SpawnItemCardClientRpc(Vector2 spawnLocation, byte chosenItemIndex)
    {
        // Instantiate the item card
        GameObject newItemCard = Instantiate(itemCard);
        newItemCard.GetComponent<ItemCard>().SetItem(chosenItemIndex);
        newItemCard.GetComponent<ItemCard>().SetPosition(spawnLocation);
    }

    // Build Room
    [ServerRpc(RequireOwnership = false)]
    public void BuildRoomServerRpc(int roomNumber, bool[] exits, int[] effects, Vector2 roomPosition, short rotation, ulong excludePlayer)
    {
        BuildRoomClientRpc(roomNumber, exits, effects, roomPosition, rotation, excludePlayer);
    }

    [ClientRpc]
    private void BuildRoomClientRpc(int roomNumber, bool[] exits, int[] effects, Vector2 roomPosition, short rotation, ulong excludePlayer)
    {
        BuildRoom(roomNumber, exits, effects, roomPosition, rotation, excludePlayer);
    }

    private void BuildRoom(int roomNumber, bool[] exits, int[] effects, Vector2 roomPosition, short rotation, ulong excludePlayer)
    {
        // The client whose id equals excludePlayer builds nothing in response to this RPC.
        if (NetworkManager.Singleton.LocalClientId == excludePlayer) return;

        GameObject newRoom = Instantiate(roomPrefabs[roomNumber]);
        // The room is flagged before the coroutine runs, so it is marked as created from an RPC
        // from the moment it exists.
        newRoom.GetComponent<Room>().isRpcCreated = true;
        StartCoroutine(DelayCreation(newRoom, exits, effects, roomPosition, rotation));
    }

    //Place Entrance with Pickaxe
    [ServerRpc(RequireOwnership = false)]
    public void UsePickaxeServerRpc(Vector2 position, float rotation)
    {
        UsePickaxeClientRpc(position, rotation);
    }

    [ClientRpc]
    public void UsePickaxeClientRpc(Vector2 position, float rotation)
    {
        GameObject newEntrancePlacer = Instantiate(pickaxeEntrance, position, Quaternion.Euler(0, 0, rotation));
        newEntrancePlacer.GetComponent<EntranceMaker>().isRpcCreated = true;
    }

    IEnumerator DelayCreation(GameObject newRoom, bool[] exits, int[] effects, Vector2 roomPosition, short rotation)
    {
        // Position, rotation, entrances and effects are applied only after the current frame has
        // finished.
        yield return new WaitForEndOfFrame();

        newRoom.transform.position = roomPosition;
        Room newRoomScript = newRoom.GetComponent<Room>();
        // Each rotation step is a quarter turn clockwise, so rotation 1 gives -90 degrees and
        // rotation 2 gives -180.
        newRoom.GetComponent<Rigidbody2D>().rotation = rotation * -90;
        for (int i = 0; i < newRoomScript.GetEntranceCount(); i++)
        {
            // The exits array must have at least as many elements as the room has entrances,
            // because a false entry removes that entrance and a true entry sets it.
            if (!exits[i]) newRoomScript.RemoveEntrance(i);
            else newRoomScript.SetEntrance(i);
        }
        for (int i = 0; i < effects.Length; i++)
        {
            // An effect value of -1 leaves slot i empty, and any other value indexes into
            // effectsUIPrefabs.
            if (effects[i] != -1) newRoomScript.SetEffects(effectsUIPrefabs[effects[i]], i);
        }
    }



}
