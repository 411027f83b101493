/*
 * Builds and animates the dungeon master's hand. It fans the cards out, pushes neighbours aside
 * around the hovered card, and lowers the deck a second after the pointer leaves. Start and Update
 * return at once unless MasterGameManager reports IsDM, so otherwise nothing is set up. Cards call
 * back into it for hover, tile plays and removal. EndTurn decays the cards and deals a larger deck
 * when the player's turn begins.
 */
using System.Collections;
using Unity.Netcode;
using System.Collections.Generic;
using UnityEngine;

public class CardDeckController : NetworkBehaviour
{
    public GameObject cards;
    public int numberOfCards = 1;

    public int defaultTileCardsPlayable = 3;
    private int tileCardsPlayable;

    private float spacing = 130;
    private float maxRotation = 3;
    private float heighDisplacement = 50;

    private GameObject[] cardsReference;
    private bool noCardsSelected = true;
    private float hideDeckSpeed = 1.5f;
    private float hideDeckPosition = -300;
    private float superHideDeckPosition = -500;
    private GameObject onHandReference;
    private int cardDrawAmount;
    /// <summary>
    /// Hide angle in degrees from 0 to 90; the deck's y offset is sin of it times -300, so the deck
    /// is fully lowered at 90.
    /// </summary>
    private float currentDeg;
    private bool hideDeck;
    public bool superHideDeck;
    private float originalDeckPosition;
    private IEnumerator coroutine;

    public GameObject waitingScreen;

    private MasterGameManager masterManager;

    // Start is called before the first frame update
    void Start()
    {
        masterManager = GameObject.Find("MasterGameManager").GetComponent<MasterGameManager>();
        if (!masterManager.IsDM()){
            return;
        }
        coroutine = HideDeck();
        StartCoroutine(coroutine);
        // An empty array lets the first CleanupDeck copy nothing and leave every slot to be
        // filled.
        cardsReference = new GameObject[0];
        originalDeckPosition = transform.localPosition.y;
        waitingScreen.SetActive(!masterManager.GetIsPlayerTurn());
        CreateNewDeck(numberOfCards);
        ResetPlayableCards();
        cardDrawAmount = 2;
    }

    private void ResetPlayableCards(){
        tileCardsPlayable = defaultTileCardsPlayable;
        ShowPlayableCards();
    }

    /// <summary>
    /// CleanupDeck resizes the array to numberOfCards with existing cards first, and the trailing
    /// empty slots then get new card instances; growing from 3 to 5 keeps the 3 cards and
    /// instantiates 2.
    /// </summary>
    public void CreateNewDeck(int setNumberOfCards){
        numberOfCards = setNumberOfCards;
        CleanupDeck();

        for (int i = 0; i < cardsReference.Length; i++)
        {
            if(cardsReference[i] == null){
                cardsReference[i] = Instantiate(cards, transform);
            }
        }

        DeckPositionReset();
    }

    // Update is called once per frame
    void Update()
    {
        if (!masterManager.IsDM()){
            return;
        }

        // With no card hovered, the cards ease their slide back to centre.
        if(noCardsSelected){
            foreach (GameObject card in cardsReference)
            {
                if(card == null){
                    return;
                }
                card.GetComponent<Card>().ResetPosition();
            }
        }

        if(hideDeck && currentDeg < 90){
            currentDeg += hideDeckSpeed;
        }
        else if(!hideDeck && currentDeg > 0){
            currentDeg -= hideDeckSpeed;
        }

        // The super-hide position is snapped to directly at -500; otherwise y follows the eased
        // hide angle.
        if(superHideDeck && transform.localPosition.y != originalDeckPosition + superHideDeckPosition)
            transform.localPosition = new Vector3(transform.localPosition.x, originalDeckPosition + superHideDeckPosition, 0);
        else if(!superHideDeck && hideDeck && transform.position.y != originalDeckPosition + hideDeckPosition 
        || !superHideDeck && !hideDeck && transform.position.y != originalDeckPosition)
            transform.localPosition = new Vector3(transform.localPosition.x, originalDeckPosition + Mathf.Sin(Mathf.PI / 180 * currentDeg) * hideDeckPosition, 0);
    }

    public void CardSelected(GameObject obj){
        noCardsSelected = false;
        hideDeck = false;
        // Cancels a pending hide so the deck stays up while a card is hovered.
        StopCoroutine(coroutine);

        // Cards before the hovered one in the array slide left, and those after it slide right.
        bool moveLeft = true;
        for (int i = 0; i < cardsReference.Length; i++)
        {
            if(obj == cardsReference[i]){
                moveLeft = false;
            }
            else if (moveLeft){
                cardsReference[i].GetComponent<Card>().Move(Vector2.left);
            }
            else{
                cardsReference[i].GetComponent<Card>().Move(Vector2.right);
            }
        }
    }

    public void NoCardsSelected(){
        noCardsSelected = true;
        // Restarts the one-second timer, so the deck lowers only if no card is hovered again in
        // that time.
        coroutine = HideDeck();
        StartCoroutine(coroutine);
    }

    public void RemoveCard(GameObject card){
        numberOfCards--;
        DestroyImmediate(card);
        CleanupDeck();
        DeckPositionReset();
    }

    private void ShowPlayableCards(){
        GameObject.Find("move count").gameObject.GetComponent<TMPro.TextMeshProUGUI>().SetText("Tiles: " + tileCardsPlayable);
    }

    /// <summary>
    /// Compacts the live cards to the front of a new array of numberOfCards slots and leaves any
    /// extra slots null.
    /// </summary>
    private void CleanupDeck(){
        GameObject[] tempList = cardsReference;
        cardsReference = new GameObject[numberOfCards];
        int j = 0;
        foreach (GameObject card in tempList)
        {
            if(card.gameObject != null){
                cardsReference[j] = card;
                j++;
            }
        }
    }

    /// <summary>
    /// Fans the cards evenly around x = 0. With 3 cards, x is -130, 0 and 130, the heights along a
    /// half sine arc are 0, 50 and about 0, and the tilts are 4.5, 0 and -4.5 degrees. A single
    /// card sits at 0 with a 1.5 degree tilt.
    /// </summary>
    private void DeckPositionReset(){
        float maxDeckRotation = maxRotation * numberOfCards;
        float tempRotation = numberOfCards == 1 ? 0 : maxDeckRotation / (numberOfCards - 1);
        float tempPosition = -(spacing * (numberOfCards - 1))/2;
        for (int i = 0; i < numberOfCards; i++)
        {
            float nextPosition = tempPosition + spacing * i;
            float nextHeight = numberOfCards == 1 ? 0 : Mathf.Sin(Mathf.PI / 180 * (180f / (numberOfCards - 1)) * i) * heighDisplacement;
            float nextRotation = maxDeckRotation / 2 + -tempRotation * i;
            cardsReference[i].GetComponent<Card>().SetPosition(new Vector3(nextPosition, nextHeight, 0));
            cardsReference[i].transform.rotation = Quaternion.Euler(new Vector3(0, 0, nextRotation));
        }
    }

    private IEnumerator HideDeck() {
            yield return new WaitForSeconds(1);
        hideDeck = true;
    }

    public bool IsPlayerTurn(){
        return masterManager.GetIsPlayerTurn();
    }

    public void EndTurn(){
        superHideDeck = false;
        DeleteOnHand();
        waitingScreen.SetActive(!masterManager.GetIsPlayerTurn());
        // Each card loses one decay, and the new deck size is numberOfCards plus cardDrawAmount,
        // so 3 cards become 5 when none decay away.
        if (masterManager.GetIsPlayerTurn()){
            foreach (GameObject card in cardsReference)
            {
                if(card == null){
                    return;
                }
                card.GetComponent<Card>().DecayCard();
            }
            CreateNewDeck(numberOfCards + cardDrawAmount);
            ResetPlayableCards();
        }
    }

    public bool CanPlayTilesCard(){
        return tileCardsPlayable > 0;
    }

    public void PlayTilesCard(){
        tileCardsPlayable--;
        ShowPlayableCards();
    }

    public void SetOnHandReferenct(GameObject obj){
        onHandReference = obj;
    }

    public void DeleteOnHand(){
        if(onHandReference != null){
            Destroy(onHandReference);
        }
    }
}
