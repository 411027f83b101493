/*
 * Drives one card in the hand. At start it keeps one random room layout and a random entrance
 * count. It grows with a sine ease while hovered and slides sideways when its deck pushes it
 * aside. Clicks, decay and tile plays go through the parent CardDeckController, which places the
 * card with SetPosition and nudges it each frame with Move or ResetPosition.
 */
using UnityEngine;
using UnityEngine.UI;

public class Card : MonoBehaviour
{
    private bool isSelected = false;
    private float scaleSpeed = 1.5f;
    private float maxScale = 0.5f;
    private float currentScaleDeg = 0;
    private float originalScale;
    /// <summary>
    /// Slide angle in degrees, kept within 90 to 270; at 180 the x offset is 0, at 90 it is +200
    /// and at 270 it is -200.
    /// </summary>
    private float currentDeg = 180;
    private float maxPosition = 200;
    private float moveSpeed = 1.5f;
    private float originalPosition;
    public GameObject[] roomLayout;
    private GameObject currentRoom;
    private int roomNumber;
    private int entranceCount;

    /// <summary>
    /// Lowered by each DecayCard call, so the card is removed on its third decay.
    /// </summary>
    private int decay = 3;

    [SerializeField]
    private AudioSource cardShuffle;

    // Start is called before the first frame update
    void Start()
    {
        originalScale = transform.localScale.x;
        originalPosition = transform.localPosition.x;
        foreach (GameObject grid in roomLayout)
        {
            grid.SetActive(false);
        }
        roomNumber = Random.Range(0, roomLayout.Length);
        currentRoom = roomLayout[roomNumber];
        currentRoom.SetActive(true);
        // The int maximum is exclusive, so entranceCount is 2 or 3.
        entranceCount = Random.Range(2, 4);
        transform.Find("entrance count").GetComponent<TMPro.TextMeshProUGUI>().SetText(entranceCount.ToString());

        // Unchosen layouts are destroyed, leaving currentRoom as the only one.
        foreach (GameObject grid in roomLayout)
        {
            if(!grid.activeSelf)
            {
                Destroy(grid);
            }
        }
        roomLayout = null;

        UpdateDecay();
    }

    private void UpdateDecay(){
        transform.Find("Decay").GetComponent<TMPro.TextMeshProUGUI>().SetText(decay.ToString());
    }

    public void SetPosition(Vector3 newPos)
    {
        transform.localPosition = newPos;
        // Moves the slide's base too, or Move and ResetPosition would pull the card back to its
        // old x.
        originalPosition = transform.localPosition.x;
    }

    public void PointerEnter(){
        cardShuffle.Play();
        isSelected = true;
    }

    public void PointerExit(){
        transform.parent.gameObject.GetComponent<CardDeckController>().NoCardsSelected();
        isSelected = false;
    }

    /// <summary>
    /// Acts only on the player's turn, for Tiles cards, while the deck still allows a tile play;
    /// the play count itself drops later via PlayTilesCard.
    /// </summary>
    public void PointerClick(){
        if (!transform.parent.GetComponent<CardDeckController>().IsPlayerTurn()){
            return;
        }
        if(currentRoom.GetComponent<RoomUI>().CardType() == "Tiles" && transform.parent.GetComponent<CardDeckController>().CanPlayTilesCard()){
            GameObject.Find("RoomBuilder").gameObject.GetComponent<RoomBuilderController>().ShowUI(gameObject);
            currentRoom.GetComponent<RoomUI>().Select();
            transform.Find("Effects").gameObject.GetComponent<CardEffects>().SelectCard();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(isSelected)
        {
            // Runs every frame while hovered, so neighbours keep sliding apart while this card
            // eases back to its own base x.
            transform.parent.gameObject.GetComponent<CardDeckController>().CardSelected(gameObject);
            ResetPosition();
            // 1.5-degree steps reach 90 after 60 frames; at 45 degrees the scale is originalScale
            // + 0.707 * 0.5.
            if(currentScaleDeg < 90){
                currentScaleDeg += scaleSpeed;
                float newScale = originalScale + Mathf.Sin(Mathf.PI / 180 * currentScaleDeg) * maxScale;
                transform.localScale = new Vector3(newScale, newScale, newScale);
            }
        }
        else if(currentScaleDeg > 0 ){
            currentScaleDeg -= scaleSpeed;
            float newScale = originalScale + Mathf.Sin(Mathf.PI / 180 * currentScaleDeg) * maxScale;
            transform.localScale = new Vector3(newScale, newScale, newScale);
        }
    }

    /// <summary>
    /// Only an x of exactly 1 or -1 moves the angle: 1 slides the card right toward +200, and -1
    /// slides it left toward -200.
    /// </summary>
    public void Move(Vector2 direction){
        if(direction.x == 1 && currentDeg > 90){
            currentDeg -= moveSpeed;
        }
        else if(direction.x == -1 && currentDeg < 270){
            currentDeg += moveSpeed;
        }

        transform.localPosition = new Vector3(originalPosition + Mathf.Sin(Mathf.PI / 180 * currentDeg) * maxPosition, transform.localPosition.y, 0);
    }

    public void ResetPosition(){
        if(currentDeg > 180){
            currentDeg -= moveSpeed;
        }
        else if(currentDeg < 180){
            currentDeg += moveSpeed;
        }

        transform.localPosition = new Vector3(originalPosition + Mathf.Sin(Mathf.PI / 180 * currentDeg) * maxPosition, transform.localPosition.y, 0);
    }

    public void CreateRoom(){
        currentRoom.GetComponent<RoomUI>().CreateRoom();
    }

    public void CancleSelect(){
        transform.Find("Effects").GetComponent<CardEffects>().DeselectCard();
        currentRoom.GetComponent<RoomUI>().Reset();
        GameObject.Find("RoomBuilder").gameObject.GetComponent<RoomBuilderController>().HideUI();
    }

    public string CardType(){
        return currentRoom.GetComponent<RoomUI>().CardType();
    }

    public void DecayCard(){
        decay--;
        UpdateDecay();

        if(decay <= 0){
            transform.parent.GetComponent<CardDeckController>().RemoveCard(gameObject);
        }
    }

    public void PlayTilesCard(){
        transform.parent.GetComponent<CardDeckController>().PlayTilesCard();
    }

    public int GetEntranceCount(){
        return entranceCount;
    }
}
