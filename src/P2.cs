/*
 * Moves a networked hero around a turn-based board and tracks its energy and status effects.
 * During the player's turn the owning client reads WASD and asks the server to move. The server
 * checks the move cooldown, the remaining moves, energy and walls, then sends the new position and
 * move count to every client. Bleed, poison, sleep and energy changes work the same way: a
 * ServerRpc changes the value and a ClientRpc copies it to all clients. When energy runs out, or
 * the DM's client finds the hero outside a room, an end-game RPC loads the GameOver scene on every
 * client.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class P2 : NetworkBehaviour
{
    /// <summary>
    /// Lowered by poison stacks in PoisionClientRpc and used as the cap for healing.
    /// </summary>
    public int maxEnergy = 100;
    public int energy = 100;
    private HeroUI heroUI;

    /// <summary>
    /// Set from maxEnergy in Start and used as the base that poison reduces.
    /// </summary>
    private int defaultMaxEnergy;

    /// <summary>
    /// Energy lost per bleed stack when a player turn begins in EndTurn.
    /// </summary>
    private int bleedAmount = 5;
    /// <summary>
    /// Max energy removed per poison stack.
    /// </summary>
    private int poisonAmount = 10;

    public int bleedStacks;
    public int poisonStacks;
    /// <summary>
    /// Seconds Move stays locked after each accepted step.
    /// </summary>
    private float moveCD = 0.5f;
    /// <summary>
    /// Starts false, so Move rejects every request until EndTurn allows movement.
    /// </summary>
    private bool canMove;
    private int winCondition;
    private int currentMoveAmount;
    public bool isSleeping;

    public int defaultMoveableAmount = 3;

    private MasterGameManager masterManager;
    private Animator anim;

    private Camera cam;

    public GameObject waitingScreen;


    void Start()
    {
        masterManager = GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>();
        defaultMaxEnergy = maxEnergy;
        anim = gameObject.GetComponent<Animator>();
        heroUI = GameObject.Find("Champion UI").GetComponent<HeroUI>();
        heroUI.SetEnergy(energy, maxEnergy);
        ShowMoveCount();
    }

    private void LateUpdate()
    {
        if (!IsOwner)
        {
            return;
        }

        if (!masterManager.GetIsPlayerTurn())
        {
            return;
        }

        // GetKey fires on every frame the key is held, so a request is sent each frame; the
        // server's cooldown limits this to one step per half second.
        if (Input.GetKey(KeyCode.W))
        {
            RequestMoveServerRpc(Vector2.up);
        }
        else if (Input.GetKey(KeyCode.A))
        {
            RequestMoveServerRpc(Vector2.left);

        }
        else if (Input.GetKey(KeyCode.S))
        {
            RequestMoveServerRpc(Vector2.down);

        }
        else if (Input.GetKey(KeyCode.D))
        {
            RequestMoveServerRpc(Vector2.right);
        }

        
    }

    [ServerRpc(RequireOwnership = false)]
    private void EndGameServerRpc(bool dmIsWinner)
    {
        EndGameClientRpc(dmIsWinner);
    }

    [ClientRpc]
    private void EndGameClientRpc(bool dmIsWinner)
    {
        masterManager.dmIsWinner = dmIsWinner;
        SceneManager.LoadScene("GameOver");
    }

    [ServerRpc(RequireOwnership = false)]
    void RequestMoveServerRpc(Vector2 direction)
    {
        Move(direction);
    }


    [ClientRpc]
    private void MoveClientRpc(Vector2 newPosition, short moveCount)
    {
        currentMoveAmount = moveCount;
        ShowMoveCount();
        // For a half-unit step, normalizing the offset gives an exact unit vector, so one of the
        // four comparisons below matches. If the hero did not move, the result is zero and the
        // animator direction is left unchanged.
        Vector2 facingDirection = (newPosition - (Vector2) transform.position).normalized;
        transform.position = newPosition;
        if (facingDirection == Vector2.down)
        {
            anim.SetInteger("direction", 0);
        }
        else if (facingDirection == Vector2.right)
        {
            anim.SetInteger("direction", 1);
        }
        else if (facingDirection == Vector2.up)
        {
            anim.SetInteger("direction", 2);
        }
        else if (facingDirection == Vector2.left)
        {
            anim.SetInteger("direction", 3);
        }
        heroUI.SetEnergy(energy, maxEnergy);

        if (masterManager.IsDM())
        {
            // Only the DM's client checks this: a 0.1-unit ray along the facing direction into the
            // "room" layer. If it hits nothing, the game ends with dmIsWinner false.
            var hasHitRoom =
                Physics2D.Raycast(transform.position, facingDirection, .1f, LayerMask.GetMask("room"));
            if (hasHitRoom.collider == null)
            {
                EndGameServerRpc(false);
                return;
            }
        }

        if (energy <= 0)
        {
            EndGameServerRpc(true);
        }
    }

    /// <summary>
    /// Runs on the server through RequestMoveServerRpc, so canMove and currentMoveAmount here are
    /// the server's copies.
    /// </summary>
    private void Move(Vector2 direction)
    {
        if (!canMove)
        {
            return;
        }

        if (currentMoveAmount <= 0)
        {
            return;
        }

        // A step costs 5 energy, so the hero cannot move with less than that.
        if (energy < 5)
        {
            return;
        }

        // The wall probe is 0.5 units long, the same as one step.
        var hasHitWall = Physics2D.Raycast(transform.position, direction,.5f,LayerMask.GetMask("walls"));
        if (hasHitWall.collider != null )
        {
            return;
        }
        // Starting the cooldown before the RPCs stops requests that arrive on later frames from
        // stacking extra moves.
        StartCoroutine(MoveCooldown());
        Debug.DrawRay(transform.position, direction * .5f, Color.green, .5f);
        currentMoveAmount--;
        ReduceEnergyServerRpc(5);
        // Steps are half a unit: for example, up (0,1) moves the hero from (2,3) to (2,3.5).
        MoveClientRpc(transform.position + new Vector3(direction.x / 2, direction.y / 2), (short)currentMoveAmount);
    }

    private void ShowMoveCount()
    {
        var movetext = GameObject.Find("move count").gameObject.GetComponent<TextMeshProUGUI>();
        movetext.SetText("Move: " + currentMoveAmount.ToString());
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!IsServer)
            return;

        // Objects on the effects layer have no effect until their room has been placed.
        if (other.gameObject.layer == LayerMask.NameToLayer("effects") && !other.GetComponent<Effects>().RoomIsPlacedBool())
        {
            return;
        }
        if (other.tag == "bleed")
        {
            BleedServerRpc(1);
            GameObject.Find("Champion UI").GetComponent<HeroUI>().UpdateEffectServerRpc();
        }
        else if (other.tag == "poison")
        {
            PoisionServerRpc(1);
            GameObject.Find("Champion UI").GetComponent<HeroUI>().UpdateEffectServerRpc();
        }
        else if (other.tag == "sleep")
        {
            SleepServerRpc();
            GameObject.Find("Champion UI").GetComponent<HeroUI>().UpdateEffectServerRpc();
        }
        else if (other.tag == "mobs")
        { 
            // A mob's energyReduction is subtracted and an item card is spawned where the mob
            // stands.
            ReduceEnergyServerRpc(other.GetComponent<Effects>().energyReduction);
            masterManager.SpawnItemCardServerRpc(other.transform.position);
        }
    }

    private IEnumerator MoveCooldown()
    {
        canMove = false;
        yield return new WaitForSeconds(moveCD);
        canMove = true;
    }

    

    [ServerRpc(RequireOwnership = false)]
    public void ReduceEnergyServerRpc(short reduceEnergyAmount)
    {
        // The server subtracts and then sends the result to all clients, which store it as their
        // own energy value.
        energy -= reduceEnergyAmount;
        SetEnergyClientRpc((short)energy);
    }

    [ClientRpc]
    private void SetEnergyClientRpc(short energyAmount)
    {
        energy = energyAmount;
        heroUI.SetEnergy(energy, maxEnergy);
        // Any client whose copy of energy drops below 1 asks the server to end the game with the
        // DM as winner.
        if (energy < 1)
        {
            EndGameServerRpc(true);
        }
    }

    public int GetEnergy()
    {
        return energy;
    }

    public void EndTurn()
    {
        // Outside the player's turn the hero is locked and the waiting screen is shown, except on
        // the DM's client, where canMove is set back to true.
        canMove = masterManager.GetIsPlayerTurn();
        waitingScreen.SetActive(!canMove);

        if (masterManager.IsDM())
        {
            if (!masterManager.GetIsPlayerTurn())
            {
                canMove = true;
            }
        }
        if (canMove)
        {
            // Refills the move budget, clears sleep and refreshes the effect and energy UI.
            currentMoveAmount = defaultMoveableAmount;
            isSleeping = false;
            heroUI.UpdateEffectServerRpc();
            heroUI.SetEnergy(energy, maxEnergy);
            
            if (!masterManager.GetIsPlayerTurn())
            {
                return;
            }

            // Bleed damage applies only when a player turn begins: for example, 3 stacks × 5 = 15
            // energy.
            ReduceEnergyServerRpc((short)(bleedStacks * bleedAmount));
        }
        else
        {
            currentMoveAmount = 0;
        }
        
        if (!masterManager.IsDM())
        {
            ShowMoveCount();
        }
    }

    [ServerRpc(RequireOwnership = false)]
    public void SleepServerRpc()
    {
        SleepClientRpc();
    }

    [ClientRpc]
    private void SleepClientRpc()
    {
        // Sleeping sets the remaining moves to zero, so Move rejects steps until EndTurn refills
        // them.
        currentMoveAmount = 0;
        isSleeping = true;
        ShowMoveCount();
        heroUI.UpdateEffectServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    public void BleedServerRpc(short amount)
    {
        bleedStacks += amount;
        BleedClientRpc((short)bleedStacks);
    }

    [ClientRpc]
    private void BleedClientRpc(short newAmount)
    {
        bleedStacks = newAmount;
    }

    [ServerRpc(RequireOwnership = false)]
    public void PoisionServerRpc(short amount)
    {
        poisonStacks += amount;
        PoisionClientRpc((short)poisonStacks);
    }

    [ClientRpc]
    private void PoisionClientRpc(short newAmount)
    {
        poisonStacks = newAmount;
        // For example, with a base of 100 and 2 stacks, max energy becomes 100 − 20 = 80, and
        // energy above 80 is lowered to 80.
        maxEnergy = defaultMaxEnergy-(poisonAmount * poisonStacks);
        if (maxEnergy < energy)
        {
            energy = maxEnergy;
        }

        heroUI.SetEnergy(energy, maxEnergy);
    }

    [ServerRpc(RequireOwnership = false)]
    public void CureBleedServerRpc()
    {
        bleedStacks -= 1;
        CureBleedClientRpc((short)bleedStacks);
    }

    [ClientRpc]
    private void CureBleedClientRpc(short newAmount)
    {
        bleedStacks = newAmount;
        GameObject.Find("Champion UI").GetComponent<HeroUI>().UpdateEffectServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    public void CurePoisonServerRpc()
    {
        poisonStacks -= 1;
        CurePoisonClientRpc((short)poisonStacks);
    }

    [ClientRpc]
    private void CurePoisonClientRpc(short newAmount)
    {
        poisonStacks = newAmount;
        PoisionClientRpc((short)poisonStacks);
        GameObject.Find("Champion UI").GetComponent<HeroUI>().UpdateEffectServerRpc();
    }

    [ServerRpc(RequireOwnership = false)]
    public void EatBurgerServerRpc()
    {
        // Random.Range with int arguments excludes the upper bound, so healing is 5 to 25 before
        // capping.
        energy += Random.Range(5, 26);
        if (energy > maxEnergy)
        {
            energy = maxEnergy;
        }
        SetEnergyClientRpc((short)energy);
    }

    public void Rest()
    {
        // Resting is allowed only before any move has been used, only for a client that is not the
        // DM, and only during the player's turn.
        if (currentMoveAmount != defaultMoveableAmount)
        {
            return;
        }
        if (masterManager.IsDM())
        {
            return;
        }

        if (!masterManager.GetIsPlayerTurn())
        {
            return;
        }
        RestServerRpc();

    }


    [ServerRpc(RequireOwnership = false)]
    public void RestServerRpc()
    {
        // For example, 85 + 30 = 115, which is capped to a max energy of 100. The sleep that
        // follows sets the moves to zero, so resting takes the whole turn.
        energy += 30;
        if (energy > maxEnergy)
        {
            energy = maxEnergy;
        }

        SetEnergyClientRpc((short)energy);
        SleepClientRpc();
    }

    public bool MaxMoveBool()
    {
        // True only while no move has been spent this turn. This is the same check Rest uses.
        return currentMoveAmount == defaultMoveableAmount;
    }
}
