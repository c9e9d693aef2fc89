using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using GarbeRio.GameEngine;

/// <summary>
/// Base for the paged card lists in the deck editor. Subclasses supply the layout and the moves
/// between lists. This class keeps cardItems, their UIButton.data indexes and the page position of
/// mover in step.
/// </summary>
public abstract class EditorScrollList : MonoBehaviour {

    private const float doubleTapDelay = 0.5f;

    protected CardStorage cardStorage;
    protected DeckEditor deckEditor;

    /// <summary>
    /// This is static, so one pointer id is shared by every list. While it is non-negative, button
    /// input from other pointers is ignored in all lists; -1 means no pointer owns input.
    /// </summary>
    public static int activePtr = -1;

    // actual UI objects and lists related to UI objects
    public GameObject cardRingPrefab;
    public Transform mover;
    
    public UIButton buttonScrollLeft;
    public UIButton buttonScrollRight;

    /// <summary>
    /// A missing key reads as a count of 0.
    /// </summary>
    protected Dictionary<int, int> cardCounts = new Dictionary<int, int>();    // cardClass:int / count:int
    protected List<GameObject> cardItems = new List<GameObject>(32);           // preinstatiated cards
    private BoxCollider listArea;
    private float cardItemWidth;
    protected float yOffset = 0.5f;
    /// <summary>
    /// Index of a tap waiting out the double-tap delay, or -1 when none is pending.
    /// </summary>
    private int cardPressed = -1;

    // for dragging cards from list
    protected Transform dragCard;
    protected float dragCardZOffset = -0.2f;
    protected int activeButtonIndex = -1;
    protected Vector3 dragOffset = Vector3.zero;
    protected Vector3 followPoint = Vector3.zero;

    // for moving the list by swipeing and buttons
    private Vector3 firstPagePosition = Vector3.zero;
    protected int currentPage = 0;
    /// <summary>
    /// Must stay above zero, because the page arithmetic divides by it.
    /// </summary>
    protected int cardItemsOnPage = 1;
    protected bool swipe = false;
    private Vector3 swipeStartPos = Vector3.zero;

    // Abstract funtions
    public abstract Vector3 GetPositionForCardItem(int index);
    public abstract void MoveCard(int cardClass, int index);
    public abstract void RemoveCard(int cardClass, int index);
    public abstract void AddCard(int cardClass);
    protected abstract bool BeginDrag(ref POINTER_INFO ptr);
    protected abstract void ButtonPressed(int index);
    protected abstract void ButtonDragFirstTime(ref POINTER_INFO ptr);
    protected abstract void ButtonDrag(ref POINTER_INFO ptr);
    protected abstract void ButtonPress(ref POINTER_INFO ptr);
    protected abstract void ButtonRelease(ref POINTER_INFO ptr);
    protected abstract void ButtonTap(ref POINTER_INFO ptr);
    

    protected virtual void Awake() {
        cardStorage = CardStorage.Instance;
        
        // Read before any paging moves mover, so it is the page 0 position used by Clean and
        // MoveListToPage.
        firstPagePosition = mover.position;
        listArea = transform.GetComponent<BoxCollider>();
    }

    protected virtual void Start() {
        deckEditor = DeckEditor.Instance;
    }
 
    private void Update() {
        // While the exit or trash menu is open, swipes and the dragged card are not updated.
        if (deckEditor.ExitMenuActive || deckEditor.TrashMenuActive) {
            return;
        }
        CheckInput();
        MoveDragCard();
    }

    private void CheckInput() {
        Vector3 mouseWorldPos = Camera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        
        // if on scroll area -> collect swipe
        if(Input.GetButtonDown("Fire1") && !swipe && IsPointOnListArea(mouseWorldPos)) {
            // The screen position is kept so the release can measure the swipe in pixels.
            swipeStartPos = Input.mousePosition;
            swipe = true;
        }
        
        // check for swipe
        else if (Input.GetButtonUp("Fire1") && swipe) {
            swipe = false;
            
            // A release outside the list ends the swipe without paging.
            if(!IsPointOnListArea(mouseWorldPos)) {
                return;
            }

            // This is start minus end, so a leftward finger move gives a positive x. Example:
            // press at x=300 and release at x=220 gives 80, which pages right. Moves within 50
            // pixels either way do nothing.
            Vector3 swipeMove = swipeStartPos - Input.mousePosition;

            // move right
            if (swipeMove.x > 50) {
                MoveRight();         
            } 
            // move left
            else  if (swipeMove.x < -50) {
                MoveLeft();              
            }
        }
    }

    private void MoveDragCard() {
        if(dragCard != null) {
            // The copy chases followPoint at 90 world units per second instead of jumping to it.
            dragCard.position = Vector3.MoveTowards(dragCard.position, followPoint, Time.deltaTime * 90);
        }
    }

    // clears card items, sets list to first page
    public virtual void Clean() {
        if (cardItems.Count > 0) ClearCardItemList();
        if (cardCounts.Count > 0) ClearCardCounts();

        // reset to starting position
        mover.position = new Vector3(firstPagePosition.x, mover.position.y, mover.position.z);
        ResetPagePosition();
    }

    // returns how many cards are in the rearrange list
    // substracts the tiger from the count
    public int NumberOfCards() {
        // Sums every stack. Example: counts {a:1, b:3} give 4, reported as 3. An empty table gives
        // 0, not -1.
        int result = 0;

        foreach(KeyValuePair<int, int> entry in cardCounts) {
            result += entry.Value;
        }

        if(result > 0) {
            result--;   // tiger is not counted 
        }

        return result;
    }

    // sets object on the right position for given index
    public void SetPositionForCardItem(GameObject go, int index) {
        Vector3 position = GetPositionForCardItem(index);
        go.transform.position = position;
    }


    // generates a game object of a card with given class
    public GameObject CreateCardButtonGameObject(int cardClass) {
        Card card = cardStorage.GetCard(cardClass);
        return CreateCardButtonGameObject(card);
    }

    public GameObject CreateCardButtonGameObject(Card card) {
        return CardToPrefab.GetSimpleUIButtonInstance(card);
    }

    // instantiate cardRing and parents it to this object
    public void AddRingsToCard(GameObject go) {
        Vector3 position = go.transform.position;

        // The ring is placed 0.01 further along z than the card.
        Vector3 offset = new Vector3(0, 0, 0.01f);

        GameObject cardRing = (GameObject) Instantiate(cardRingPrefab, position + offset, Quaternion.identity);
        cardRing.transform.parent = go.transform;
    }


    // sets the card object to a position, according to it's index in the cardCounts dictionary
    public void SetCurrentCardOffset(GameObject go) {
        int count = GetCardCount(go);
        SetCardOffset(go, count);
    }

    // sets the card object to a position, according to it's count
    public void SetCardOffset(GameObject go, int count) {
        // The card is lowered by yOffset for each ring shown. Example with yOffset 0.5: a count of
        // 0 or 1 sits 1.0 lower, a count of 2 sits 0.5 lower, and three or more stays on the slot
        // position.
        Vector3 position = GetPositionForCardItem(GetCardIndex(go));

        // tiger and one
        if(count < 2) {
            position -= new Vector3(0, yOffset * 2, 0);   // two rings
        } else if(count == 2) {
            position -= new Vector3(0, yOffset, 0);       // one ring
        }
        // three or more
        else if(count > 2) {
            position -= new Vector3(0, 0, 0);      // no ring
        }

        // The ring is updated before the move. The base SetCardRingActive does nothing.
        SetCardRingActive(go, count);
        go.transform.position = position;
    }

    // sets the ring on a card according to given count
    public virtual void SetCardRingActive(GameObject go) {
        int cardCount = 0;
        if(cardCounts.TryGetValue(GetCardClass(go), out cardCount)) {
            SetCardRingActive(go, cardCount);
        }
    }

    /// <summary>
    /// Empty here; lists that show count rings override it.
    /// </summary>
    public virtual void SetCardRingActive(GameObject go, int fixedCount) {}


    // sets given game object to a right position and attaches it to a list
    // also sets up the button events
    public void AddCardItemToList(GameObject go) {
        int index = cardItems.Count;
        AddCardItemToList(go, index);
    }

    public void AddCardItemToList(GameObject go, int index) {
        // what the function does if we're trying to put a gameObject to the end of the list
        if(cardItems.Count == index) {
            cardItems.Add(go);
        } else {
            cardItems.Insert(index, go);
        }
        
        go.transform.parent = mover;
        SetPositionForCardItem(go, index);

        // set card button data
        UIButton ui = go.GetComponent<UIButton>();

        // data holds the list index, not the card class.
        ui.data = index;    // at which position in the list 
        ui.AddValueChangedDelegate(ButtonPressedDelegate);       // event handler calls ButtonPressed()
        ui.SetInputDelegate(ButtonInputDelegate);
    }

    // clears the card count table
    public void ClearCardCounts() {
        cardCounts.Clear();
    }

    // clears card items list and destroys gameObects
    public void ClearCardItemList() {
        if (cardItems.Count > 0) {
            foreach (GameObject card in cardItems) {
                Destroy(card);
            }
            cardItems.Clear();
        }
    }

    // removes gameObject from list by index and destroys it
    public void RemoveCardItemFromList(int index) {
        // The index must be in range. Indexes are reset before positions, so every shifted item's
        // data matches its new slot.
        GameObject go = cardItems[index];
        cardItems.RemoveAt(index);

        // reset all index datas and positions after this one
        ResetCardIndexes();
        ResetCardPositions();

        Destroy(go);
    }

    public void ReloadListItem() {
        for(int i = 0; i < cardItems.Count; i++) {
            GameObject card = cardItems[i];
            SetPositionForCardItem(card, i);
        }
    }


    // returns index of card from cardItemList
    protected int GetButtonIndex(IUIObject obj) {
        UIButton ui = obj as UIButton;
        // Casts the boxed data back to int; the object must be a UIButton with int data.
        return (int) ui.data;
    }

    // if a point is on this scroll list return true, else false
    public bool IsPointOnListArea(Vector3 point) {
        // The ray points along +z from the given world point, and the collider must lie within 100
        // units.
        Ray ray = new Ray(point, Vector3.forward);
        RaycastHit hitInfo;

        if(listArea.Raycast(ray, out hitInfo, 100)) {
            return true;
        }
        return false;
    }

    // returns the location, where the card should be moved
    public Vector3 DragPointWithOffset(ref POINTER_INFO ptr) {
        Vector3 point = Camera.mainCamera.ScreenToWorldPoint(ptr.devicePos);
        float y = point.y + dragOffset.y;
        float x = point.x + dragOffset.x;
        // z comes from dragOffset, which the press set to the card's z plus dragCardZOffset, so
        // the dragged copy sits off the list plane.
        return new Vector3(x, y, dragOffset.z);
    }

    // delegate for buttons
    public void ButtonInputDelegate(ref POINTER_INFO ptr) {
        // Input is handled only when no pointer owns the lists or when this pointer does.
        if(activePtr < 0 || ptr.id == activePtr) {
            // Drag
            if(ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG) {

                // move card being dragged
                if(dragCard != null) {
                    ButtonDrag(ref ptr);
                }
                // button has been pressed and pointer has moved
                else if(dragCard == null && activeButtonIndex >= 0 && BeginDrag(ref ptr)) {
                    // instantiate new card item
                    GameObject card = cardItems[activeButtonIndex];
                    // The dragged object is a new copy of the pressed card; the list item itself
                    // stays in place.
                    dragCard = CreateCardButtonGameObject(GetCardFromCardItem(card)).transform;

                    // add ui script and index data
                    UIButton dragCardButton = dragCard.GetComponent<UIButton>();
                    // Carries the source index so the subclass can find the origin on release.
                    dragCardButton.data = activeButtonIndex;

                    dragCard.position = card.transform.position;

                    ButtonDragFirstTime(ref ptr);
                }

            }

            // Press
            else if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
                activePtr = ptr.id;

                int index = GetButtonIndex(ptr.targetObj);
                GameObject card = cardItems[index];

                if(IsCardAvailable(card)) {
                    activeButtonIndex = index;

                    // set dragOffset
                    Vector3 cardPos = cardItems[index].transform.position;
                    // The offset from pointer to card keeps the card under the same spot of the
                    // finger while dragging.
                    Vector3 targetpoint = card.transform.position - Camera.mainCamera.ScreenToWorldPoint(ptr.devicePos);
                    dragOffset = new Vector3(targetpoint.x, targetpoint.y, cardPos.z + dragCardZOffset);
                }
            }

            // Release
            else if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF) {

                if(dragCard != null) {
                    // The subclass handles the drop before CleanButtonInput destroys the copy.
                    ButtonRelease(ref ptr);
                }

                // This also runs for a release without a drag, ending the press.
                CleanButtonInput();
            }
            
            // Tap
            else if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {

                if(dragCard != null) {
                    ButtonTap(ref ptr);
                }

                CleanButtonInput();
            }

            // Others
            else if(ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE || ptr.evt == POINTER_INFO.INPUT_EVENT.MOVE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE) {
            }
        }
    }

    private void CleanButtonInput() {
        if(activeButtonIndex < 0) {
            return;
        }
        
        activeButtonIndex = -1;
        dragOffset = Vector3.zero;

        if (dragCard != null) {
            // Only the drag copy is destroyed; the list item remains.
            Destroy(dragCard.gameObject);
            dragCard = null;
        }

        activePtr = -1;
    }

    public void ButtonPressedDelegate(IUIObject obj) {
        
        // if dragging a card, we should not call ButtonPressed
        if(dragCard != null) {
            return;
        }

        // This is the list index stored in ui.data.
        int index = GetButtonIndex(obj);
        ButtonPressed(index);
    }


    protected void ActivateButton(int index) {

        // Stopping the pending coroutine cancels the zoom from the first tap, so a second tap
        // within the wait replaces it.
        StopCoroutine("DelayButtonActivation");
        StartCoroutine("DelayButtonActivation", index);
    }

    /// <summary>
    /// A first tap waits 0.5 s and then zooms the card. A second tap on the same index before then
    /// restarts this with no wait and moves the card instead.
    /// </summary>
    private IEnumerator DelayButtonActivation(int index) {
        float waitSeconds = doubleTapDelay;
        bool doubleTap = false;

        // if card pressed two times, then move card
        if(cardPressed == index && cardPressed >= 0) {
            doubleTap = true;
            waitSeconds = 0.0f; // waitseconds = 0, no other checkings are needed
        }

        cardPressed = index;
        yield return new WaitForSeconds(waitSeconds);
        
        if(doubleTap) {
            MoveCardToOtherList(index);
        } else {
            deckEditor.ZoomInCard(GetCardFromIndex(index));
        }

        // Reset after either outcome, so a third tap starts a new cycle.
        cardPressed = -1;
    }

    
    // function for moving card on double tap
    protected virtual void MoveCardToOtherList(int index) {
        
        // A card with no copies left in this list does not move.
        if(!IsCardAvailable(cardItems[index])) {
            return;
        }

        GameObject go = cardItems[index];
        int cardClass = GetCardClass(go);

        MoveCard(cardClass, index);
    }
    

    // returns the card class of given game object with CardInitialize defined
    public int GetCardClass(GameObject cardItem) {
        return GetCardFromCardItem(cardItem).CardClass;
    }

    public Card GetCardFromCardItem(GameObject cardItem) {
        return cardItem.transform.GetComponent<IfCard>().Card;
    }

    // returns the number of a card, else returns 0
    public int GetCardCount(GameObject cardItem) {
        int cardClass = GetCardClass(cardItem);
        return GetCardCount(cardClass);
    }

    // returns the number of a card in a deck, else returns 0
    public int GetCardCount(int cardClass) {
        int value = 0;
        cardCounts.TryGetValue(cardClass, out value);
        return value;
    }

    // sets the card count of given cards
    public void SetCardCount(int cardClass, int count) {
        // Only updates existing classes. New classes must already be in cardCounts.
        if(cardCounts.ContainsKey(cardClass)) {
            cardCounts[cardClass] = count;
        } else {
            throw new System.Exception("Card class not found");
        }
    }




    // sets the position and datas of given card and all it's successors in to the right positions 
    // these should be done together, as index datas are gathered from position (because of pages)
    public void ResetCardPositionsAndIndexes() {
        ResetCardPositionsAndIndexes(0);
    }

    public void ResetCardPositionsAndIndexes(int startIndex) {
        int count = cardItems.Count;
        for (int i = 0; i < count; i++) {
            GameObject cardItem = cardItems[i];
            SetPositionForCardItem(cardItem, i);
            SetCardIndex(cardItem, i);
        }
    }


    // sets the index datas of card item and all it's successors to the right position
    public void ResetCardIndexes() {
        ResetCardIndexes(0);
    }

    public void ResetCardIndexes(int startIndex) {
        int count = cardItems.Count;
        for(int i = startIndex; i < count; i++) {
            SetCardIndex(cardItems[i], i);
        }
    }


    // sets the right index data for one card item
    private void SetCardIndex(GameObject cardItem, int index) {
        UIButton ui = cardItem.GetComponent<UIButton>();        
        ui.data = index;
    }

    // sets position all card items and all it's successors to the right position
    public void ResetCardPositions() {
        ResetCardPositions(0);
    }

    public void ResetCardPositions(int startIndex) {
        int count = cardItems.Count;
        for (int i = startIndex; i < count; i++) {
            SetPositionForCardItem(cardItems[i], i);
        }
    }


    // is there one or more cards available for moving
    public virtual bool IsCardAvailable(int cardClass) {
        int count = GetCardCount(cardClass);
        if(count > 0) {
            return true;
        }
        return false;
    }

    // is there one or more cards available for moving
    public virtual bool IsCardAvailable(GameObject cardItem) {
        return IsCardAvailable(GetCardClass(cardItem));
    }

    // finds the card object according to card class
    public GameObject GetCardItem(int cardClass) {
        int count = cardItems.Count;

        for (int i = 0; i < count; i++) {
            GameObject cardItem = cardItems[i];
            int classNumber = cardItem.GetComponent<IfCard>().Card.CardClass;

            if (classNumber == cardClass) {
                return cardItem;
            }
        }

        // Linear search. Returns null when no item shows the class; GetCardFromCardClass checks
        // for this.
        return null;
    }


    public int GetCardIndex(int cardClass) {
        return GetCardIndex(GetCardItem(cardClass));
    }

    public int GetCardIndex(GameObject go) {
        return (int) go.GetComponent<UIButton>().data;
    }


    public Card GetCardFromIndex(int index) {
        GameObject cardItem = cardItems[index];
        return GetCardFromCardItem(cardItem);
    }


    public Card GetCardFromCardClass(int cardClass) {
        GameObject cardItem = GetCardItem(cardClass);
        Card card = null;
        if(cardItem != null) {
		    card = GetCardFromCardItem(cardItem);
        }
        return card;
    }

    public int IndexInPage(int index) {
        return 0;
    }


    // is page empty?
    public bool IsPageEmpty(int page) {
        // A page counts as empty when it lies past the last page.
        if (ClampPage(page) < page) {
            return true;
        }

        return false;
    }


    // returns the number of current page
    public int GetPage(int changePages) {
        int pageNumber = currentPage + changePages;
        pageNumber = ClampPage(pageNumber);
        return pageNumber;
    }

    public int GetLastPage() {
        int itemCount = cardItems.Count;
        // Example with 6 per page: 12 items give 12/6 = 2, reduced to 1 because the last page is
        // full. 13 items give page 2, and an empty list gives 0.
        int lastPage = cardItems.Count / cardItemsOnPage;

        // if count is dividable with view amount -> max value should be last page -1
        if(itemCount % cardItemsOnPage == 0 && lastPage > 0) {
            lastPage--;
        }

        return lastPage;
    }

    public int ClampPage(int page) {
        int lastPage = GetLastPage();

        // pageCount
        if(page < 0) {
            page = 0;
        } else if(page > lastPage) {
            page = lastPage;
        }

        return page;
    }


    // returns the index of a page card item resides on
    public int IndexIsOnPage(int index) {
        // Examples with 6 per page: index 4 gives 5/6 = 0. Index 5 gives 6/6 = 1, reduced to 0
        // because 6 % 6 == 0. Index 6 gives 7/6 = 1.
        int page = (index + 1) / cardItemsOnPage;

        // oli arvioitu väärin jos +1 ei ole kohdallaan
        bool correctGuess = true;
        if((index + 1) % cardItemsOnPage == 0) {
            correctGuess = false;
        }

        // edellinen näyttö, piti olla =
        if(!correctGuess) {
            page--;
        }

        page = ClampPage(page);

        return page;
    }
    

    // movement functions
    public virtual void MoveLeft() {
        MoveListToPage(GetPage(-1));
    }

    public virtual void MoveRight() {
        MoveListToPage(GetPage(1));
    }
    
    // moves list just enough that a card is visible
    protected void MoveListToCard(int cardClass) {
        GameObject card = GetCardItem(cardClass);
        int index = GetCardIndex(card);
        MoveListToCardAtIndex(index);
    }

    protected void MoveListToCardAtIndex(int index) {
        int pageIndex = IndexIsOnPage(index);
        MoveListToPage(pageIndex);
    }


    // main moving function
    // moves the list to a right page
    public void MoveListToPage(int page) {

        // if moving to same page
        if(page == currentPage) {
            SetScrollButtonAvailability();
            return;
        }

        // set cards on target page active, so we can calculate the position for card on target page
        SetCardItemsActiveOnPages(currentPage, page);

        currentPage = page;
        int newCardIndex = page * cardItemsOnPage;

        // target card out of bounds index wise -> move to left
        if(newCardIndex >= cardItems.Count) {
            newCardIndex = (page - 1) * cardItemsOnPage;
        }

        // default position is the first position
        Vector3 target = firstPagePosition;

        // results in NaN if list is empty
        if(cardItems.Count > 0) {
            Vector3 min = GetPositionForCardItem(0);
            Vector3 max = GetPositionForCardItem(newCardIndex);

            // move exactly one screen to left 
            float distZ = min.z - max.z;
            float distX = min.x - max.x;

            target = new Vector3(firstPagePosition.x + distX, mover.position.y, firstPagePosition.z + distZ);
        }
        
        MoveListToPosition(target);

        SetScrollButtonAvailability();
    }
    
    public void ResetPagePosition() {
        currentPage = 0;
        InstantMoveListToPosition(firstPagePosition);
    }

    public void InstantMoveListToPosition(Vector3 pos) {
        mover.position = pos;
    }

    public void MoveListToPosition(Vector3 pos) {
        iTween.MoveTo(mover.gameObject, pos, 0.5f);
    }


    // sets the availability of scroll buttons on current page
    public void SetScrollButtonAvailability() {
        int lastPage = GetLastPage();

        // With a single page, both buttons end up disabled.
        if(currentPage == lastPage) {
            // right end
            buttonScrollRight.controlIsEnabled = false;
        } else {
            // otherwise 
            buttonScrollRight.controlIsEnabled = true;
        }

        if(currentPage == 0) {
            buttonScrollLeft.controlIsEnabled = false;
        } else {
            buttonScrollLeft.controlIsEnabled = true;
        }
    }


    // sets card items active so we have them on the screen when animating for less popping effects
    public void SetCardItemsActiveOnPage(int page) {
        // Example with 6 per page, page 1: indexes 5 through 13 are active, inclusive.
        int startIndex = page * cardItemsOnPage - 1 ;
        int endIndex = page * cardItemsOnPage + cardItemsOnPage + 1;
        SetCardItemsActive(startIndex, endIndex, true);
    }

    public void SetCardItemsActiveOnPages(int page1, int page2) {
        int startIndex = 0;
        int endIndex = 0;

        if(page1 < page2) {
            startIndex = page1 * cardItemsOnPage - 1 ;
            endIndex = page2 * cardItemsOnPage + cardItemsOnPage + 1;
        } else {
            startIndex = page2 * cardItemsOnPage - 1 ;
            endIndex = page1 * cardItemsOnPage + cardItemsOnPage + 1;
        }

        SetCardItemsActive(startIndex, endIndex, true);
    }

    /// <summary>
    /// The inclusive range is set to active and every other item to the opposite, so the whole list
    /// is rewritten on each call. A negative start simply begins at 0.
    /// </summary>
    public void SetCardItemsActive(int startIndex, int endIndex, bool active) {
        int count = cardItems.Count;

        if(count == 0) {
            return;
        }

        for(int i = 0; i < count; i++) {
            GameObject go = cardItems[i];

            if(i >= startIndex && i <= endIndex) {
                go.SetActiveRecursively(active);
            }
            else {
                go.SetActiveRecursively(!active);
            }
        }
    }
}
