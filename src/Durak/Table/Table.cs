/*
 * Drives one client-side Durak card table: it builds seats, hands, table cards and the deck from a
 * server table definition, and keeps them in step by replaying numbered server events. Every
 * request goes through Api.Execute to a "table.*" endpoint, carries _lastProcessedEvent as
 * "lastEvent", and passes its response to ProcessGameLog, which applies new events in id order
 * through ProcessEvent. Events that animate are queued as TableRoutine objects, and Update runs
 * them one at a time. Each frame Update also eases table cards, lays out hands and turns finger
 * drags into place or bite requests. ParseDefinition must run before SetTableGO, because it
 * allocates the players and seat-anchor arrays that SetTableGO and Update index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LanteTra;
using LanteTra.Net.Request;
using Durak.Environments;
using Durak.UI.MessageBox;

namespace Durak.Table
{
    /// <summary>
    /// Most network, role and parsing members are virtual, and Create returns a Classic instance,
    /// so game rules can vary per subclass while this class keeps the event, routine and layout
    /// machinery.
    /// </summary>
    public class Table
    {

        /// <summary>
        /// Re-read from the "type" field on every ParseDefinition call, including calls after
        /// commonDataLoaded is set.
        /// </summary>
        public GameType type;
        /// <summary>
        /// Once true, ParseDefinition refreshes only type, id and bet and returns before seats,
        /// state and lastEvent are parsed again.
        /// </summary>
        protected bool commonDataLoaded;      //Общие данные загружены

        /// <summary>
        /// Indexed by server slot; sized from the definition's "slots" list, and each entry is
        /// created even for an empty slot.
        /// </summary>
        protected TablePlayer[] players;        // Игроки за столом от 1 до 3
        /// <summary>
        /// -1 while the local user holds no seat; the touch handling, role assignment and
        /// end-of-game prize lookup check for -1 before indexing players.
        /// </summary>
        protected int _currentPlayerIndex;          // Позиция игрока который зашел сюда
        protected int _attackerIndex;               // Позиция атакующего
        protected int _deffenderIndex;              // Позиция проверца
        /// <summary>
        /// Works with _secondAttackerTurn: the currentAttacker property picks this index instead of
        /// _attackerIndex while that flag is true.
        /// </summary>
        protected int _attackerSecondIndex;         // Позиция атакующего 2 #
        protected bool _secondAttackerTurn;         // Ход второго атакующего
        protected int deckSize;                 // Размер колоды
        /// <summary>
        /// Value card for the trump. CreateDeckCards copies its suit and rank onto deck card 0 and
        /// builds trumpCard from its suit, so it must be set first.
        /// </summary>
        protected Card trumb;                   // Карта козырь
        /// <summary>
        /// Drawn from the end by GetCardTopDeckCard, so index 0, which CreateDeckCards turns to
        /// show the trump, is the last card handed out.
        /// </summary>
        protected List<Card> deckCards;        // Карты колоды
        protected List<Card> trashCards;       // Карты отбоя - побитые карты
        /// <summary>
        /// Separate Trump marker object, rebuilt by CreateDeckCards and released in Remove.
        /// </summary>
        protected Trump trumpCard;

        /// <summary>
        /// Sent as "lastEvent" with every request. ProcessGameLog skips event ids at or below it
        /// and advances it one event at a time.
        /// </summary>
        protected int _lastProcessedEvent;           //Иденификатор последего успешно обработаного события
        /// <summary>
        /// One entry per attack slot, holding the attacking card and an optional covering card.
        /// Entries are only appended, so Count is also the next free slot index.
        /// </summary>
        protected List<Card_OnTable> cardsOnTable;   // Карты На столе
        /// <summary>
        /// The head is the routine currently running; the others are started by Update only after
        /// the one ahead of them completes.
        /// </summary>
        Queue<TableRoutine> tableRoutines;           //следующие события
        /// <summary>
        /// Started at once and updated every frame alongside the queue head; an entry is dropped
        /// once its prediction flag becomes false.
        /// </summary>
        List<TableRoutine> predictionRoutines;       //ждут какогото события


        public Environments.Table_Classic environment;

        GameObject tableGO;                     // Игровой сет-пис
        Transform trfDeck;                      // Положение колоды
        Transform trfTrash;                     // Положение отбоя
        Transform trfTable;                     // Положение стола
        Transform trfCurrentPlayerCards;        // Положение Карт текущего пользователя
        Transform TFR_wickbomb_plane;            // Положение таймера
        Transform[] trfPlayersCards;            // Начало карт других игроков
        Transform[] trfCardsOnTable;            // Положение Карт На столе
        /// <summary>
        /// Built through the hand holder with the holder's up as normal; touch rays are cast onto
        /// it to find the finger's point in the hand area.
        /// </summary>
        Plane currentPlayerCardsPlane;          // Плейн карт текущего игрока
        /// <summary>
        /// Same idea for the bomb timer: screen points are projected onto this plane to place the
        /// wick, flame and explosion.
        /// </summary>
        Plane WickBombPlane;                    // Плейн использованый для таймера-бомбы
        GameObject wickFire;                    //Фитиль, который тянет игрок
        GameObject Wick;                        //Фитиль, который игрок поджигает
        PlayerActionState currentPlayerRole;
        TableState _currentState;               // Текущее стотояние стола
        Card currentHoverCard;                  // Выбранная карта
        /// <summary>
        /// Index into the local player's cards of the card under the finger, -1 when none; passed
        /// to the server as the hand index.
        /// </summary>
        int hoverCardIndex;
        /// <summary>
        /// Set when a touch lands on a card close to the hand (z at or below 0.015 in holder
        /// space); reset at touch end and at the start of each new hit test.
        /// </summary>
        public int selectedCardIndex = -1;

        public int actionTimeout = 0;
        public int actionTimeLimit = 0;
        public int tableId = 0;
        public int tableBet = 0;
        /// <summary>
        /// Set when PopEnvironment is called. It stops Update entirely and keeps Leave and
        /// CloseGame from popping the environment twice.
        /// </summary>
        bool prepareToDelete = false;
        /// <summary>
        /// Set by the gameEnded event; after that BlowUpTimerBomb does nothing.
        /// </summary>
        bool gameOver = false;
        public ActionButton AButton;

        AudioClip Sound_beri;
        AudioClip Sound_bito;
        AudioClip Sound_vziat;
        AudioClip Sound_otkaz;

        /// <summary>
        /// String-keyed scratch state. This class uses the attribute "playerDragPosition" and the
        /// flags "touchPlayerCards" and "playerDragCardProgress".
        /// </summary>
        Dictionary<string, object> attr;
        Dictionary<string, bool> flags;

        GameObject currentPlayerCardHolder;     //Объект для вычисления трансформа карт для текущего игрока
        GameObject wickbomb_plane;              //Объект для вычисления трансформа плейн игрока
        Vector2 wichV2pos;
        /// <summary>
        /// Touch tracked by Update; while null, the drag and hit-test block in Update is skipped.
        /// </summary>
        LanteTra.UI.FingerTouchState fingerTouch;

        public bool gameInProgress;
        /// <summary>
        /// True once the defender announces a pickup. It changes the action button status and the
        /// balloon text, and the changeRoles event clears it.
        /// </summary>
        public bool pickupReady;

        /// <summary>
        /// Number of cards stacked on the discard pile; GetTrashPosition raises each new card by
        /// 0.002 per count, and RemoveGame resets it.
        /// </summary>
        int trashCount;

        public Table(Durak.Environments.Table_Classic tableEnv)
        {
            // List and queue sizes here are only initial capacities (36 matches a full deck);
            // every collection still grows as needed.
            this.environment = tableEnv;
            this.cardsOnTable = new List<Card_OnTable>(10);
            this.tableRoutines = new Queue<TableRoutine>(50);
            this.predictionRoutines = new List<TableRoutine>(10);
            this.deckCards = new List<Card>(36);
            this.trashCards = new List<Card>(36);
            this.flags = new Dictionary<string, bool>(10);
            this.attr = new Dictionary<string, object>(10);
            this.currentPlayerRole = PlayerActionState.nothing;
            trumpCard = null;
            gameOver = false;
            // Resources.Load cast with as gives null for a missing or non-audio asset; the clips
            // are passed to SoundManager unchanged.
            Sound_beri = Resources.Load("sound/game.beri") as AudioClip;
            Sound_bito = Resources.Load("sound/game.bito") as AudioClip;
            Sound_vziat = Resources.Load("sound/game.vziat") as AudioClip;
            Sound_otkaz = Resources.Load("sound/table.incorrect_card") as AudioClip;
        }

        #region HP
        /// <summary>
        /// A missing key reads as false, so a flag that was never set and one set to false behave
        /// the same here.
        /// </summary>
        protected bool CheckFlag(string flag)
        {
            if (flags.ContainsKey(flag))
                return flags[flag];
            return false;
        }

        protected void SetFlag(string flag, bool value = true)
        { flags[flag] = value; }

        /// <summary>
        /// Returns true only the first time a key is seen. A key written by SetFlag, even with
        /// false, counts as seen, so CheckOnce then returns false.
        /// </summary>
        protected bool CheckOnce(string flag)
        {
            if (flags.ContainsKey(flag))
                return false;

            flags[flag] = true;
            return true;
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with a null value.
        /// </summary>
        protected object GetAttribute(string key)
        {
            if (attr.ContainsKey(key))
                return attr[key];
            return null;
        }

        protected void SetAttribute(string key, object value)
        {
            attr[key] = value;
        }

        /// <summary>
        /// Value types are boxed into the object dictionary; reading them back with
        /// GetAttribute&lt;T&gt; unboxes, so T must be the exact stored type, for example a Vector3
        /// read as Vector3.
        /// </summary>
        protected void SetAttribute<T>(string key, T value)
        {
            attr[key] = value;
        }

        /// <summary>
        /// Returns defValue only when the key is absent; a present value of the wrong type still
        /// throws InvalidCastException from the cast.
        /// </summary>
        protected T GetAttribute<T>(string key, T defValue)
        {
            if (attr.ContainsKey(key))
                return (T)attr[key];
            return defValue;
        }

        /// <summary>
        /// Unlike the other overloads, a missing key throws, so callers must make sure the
        /// attribute was set first, as Update does when a drag begins.
        /// </summary>
        protected T GetAttribute<T>(string key)
        {
            if (attr.ContainsKey(key))
                return (T)attr[key];
            throw new Exception("Attribute not found " + key);
        }

        public int currentPlayerIndex { get { return _currentPlayerIndex; } }
        public int attackerIndex { get { return _attackerIndex; } }
        /// <summary>
        /// Example: attacker 0, second attacker 2 and _secondAttackerTurn true give 2; with the
        /// flag false the same table gives 0.
        /// </summary>
        public int currentAttacker { get { return _secondAttackerTurn ? _attackerSecondIndex : _attackerIndex; } }
        public int deffenderIndex { get { return _deffenderIndex; } }


        public int lastProcessedEvent { get { return _lastProcessedEvent; } }
        #endregion

        #region Control
        /// <summary>
        /// Настройка Стола
        /// </summary>
        /// <param name="tableGO"></param>
        public void SetTableGO(GameObject tableGO)
        {
            // Resolves named dummy anchors under the scene object. It needs ParseDefinition to
            // have allocated trfPlayersCards and set _currentPlayerIndex, since the seat loop
            // below reads both.
            Debug.Log("Set TableGO55");
            this.tableGO = tableGO;

            trfDeck = tableGO.transform.Find("dummy_deckHolder");
            trfTrash = tableGO.transform.Find("dummy_trash");
            var cardsOnTableHolder = tableGO.transform.Find("dummy_cardOnTable");
            trfTable = cardsOnTableHolder.transform;

            // Six anchors, children named "0" to "5", one per attack slot; QuiqckRepositionCard
            // indexes them by slot number.
            trfCardsOnTable = new Transform[6];
            for (int i = 0; i < 6; i++)
                trfCardsOnTable[i] = cardsOnTableHolder.Find(i.ToString());


            var cameraplayer = tableGO.transform.Find("dummy_cameraPlayer");
            currentPlayerCardHolder = new GameObject("dummyCardHolder");
            this.trfCurrentPlayerCards = currentPlayerCardHolder.transform;
            this.trfCurrentPlayerCards = tableGO.transform.Find("dummyCardHolder");
            // The holder's forward is set to the player camera's up and its up to the camera's
            // forward, so the hand plane is oriented relative to the player camera.
            this.trfCurrentPlayerCards.rotation = Quaternion.LookRotation(cameraplayer.up, cameraplayer.forward);
            // Created after the rotation is set, so the plane normal is the rotated up vector.
            this.currentPlayerCardsPlane = new Plane(this.trfCurrentPlayerCards.up, this.trfCurrentPlayerCards.position);

            wickbomb_plane = new GameObject("dummyCardHolder");
            this.TFR_wickbomb_plane = wickbomb_plane.transform;
            this.TFR_wickbomb_plane = tableGO.transform.Find("wickbomb_plane");
            this.WickBombPlane = new Plane(this.TFR_wickbomb_plane.up, this.TFR_wickbomb_plane.position);

            var renderers = tableGO.GetComponentsInChildren<Renderer>();

            if (trfDeck == null)
            {
                throw new Exception("Говно!");
            }

            Debug.Log("Распределение соперников относительно игрока");

            //Соперники
            Transform playersHolder = tableGO.transform.Find("dummy_players");

            // Maps each server slot to an opponent anchor numbered by its offset from the local
            // seat, wrapped by the slot count. Example with 4 slots and local seat 2: slot 0 gives
            // -2, wrapped to 2; slot 1 gives 3; slot 3 gives 1.
            for (int i = 0; i < this.trfPlayersCards.Length; i++)
            {
                if (i == _currentPlayerIndex)
                {
                    Debug.Log("Это текущий " + _currentPlayerIndex);
                    continue;

                }

                int seatOffset = (i - _currentPlayerIndex);

                if (seatOffset < 0)
                    seatOffset = trfPlayersCards.Length + seatOffset;

                Debug.Log("Для игрока индексом " + i + "->" + seatOffset);


                // An offset of 0 occurs only for the local seat; that slot keeps a null anchor,
                // and later layout code skips the local seat.
                if (seatOffset == 0)
                    continue;

                trfPlayersCards[i] = playersHolder.Find(seatOffset.ToString());
            }

            var actbutton = tableGO.transform.Find("dummy_actionButton");

            // The button copies the anchor's world position and rotation but only its local scale.
            AButton = new ActionButton();
            AButton.position = actbutton.position;
            AButton.rotation = actbutton.rotation;
            AButton.scale = actbutton.localScale;

            (environment.cameraController as LanteTra.UI.CC_FixedCamera).position = cameraplayer.position;
            (environment.cameraController as LanteTra.UI.CC_FixedCamera).rotation = cameraplayer.rotation;
            environment.cameraController.Update();
        }
        #endregion

        #region Get

        public void SwitchGUI_Type()
        {
        }

        public int GetSlotCount()
        {
            return players.Length;
        }


        public TablePlayer GetPlayer(int index)
        {
            return players[index];
        }


        /// <summary>
        /// Takes from the end of deckCards and refreshes the GUI counter with the remaining count.
        /// An empty deck makes the index -1 and the list access throws.
        /// </summary>
        public Card GetCardTopDeckCard()
        {
            var lastIndex = deckCards.Count - 1;
            var card = deckCards[lastIndex];
            deckCards.RemoveAt(lastIndex);

            environment.tableGUI.updateDeckCounter(deckCards.Count);

            return card;
        }

        /// <summary>
        /// Two passes: the first counts non-null cards so the array is sized exactly, the second
        /// fills it, bottom card before its covering card in each slot. Example: three slots with
        /// only slot 1 covered give four cards: s0, s1, s1 cover, s2.
        /// </summary>
        public Card[] GetOnTableCards()
        {
            int count = 0;
            for (int i = 0; i < cardsOnTable.Count; i++)
            {
                var cardOnTable = cardsOnTable[i];
                if (cardOnTable.card != null)
                    count++;
                if (cardOnTable.coveredCard != null)
                    count++;
            }

            var result = new Card[count];
            count = 0;
            for (int i = 0; i < cardsOnTable.Count; i++)
            {
                var cardOnTable = cardsOnTable[i];
                if (cardOnTable.card != null)
                {
                    result[count] = cardOnTable.card;
                    count++;
                }

                if (cardOnTable.coveredCard != null)
                {
                    result[count] = cardOnTable.coveredCard;
                    count++;
                }
            }
            return result;
        }

        /// <summary>
        /// Slots are only appended, so the next free slot index equals the entry count.
        /// </summary>
        public int GetFreeTableSlot()
        {
            return cardsOnTable.Count;
        }


        /// <summary>
        /// Drops only the list entries; unlike RemoveGame it does not call Remove on the cards.
        /// </summary>
        public void ClearOnTableCards()
        {
            cardsOnTable.Clear();
        }

        #endregion Get

        #region Routines

        /// <summary>
        /// Only the queue head ever runs. An empty queue means nothing is running, so the new
        /// routine starts at once; otherwise Update starts it when the routines ahead of it
        /// complete.
        /// </summary>
        public void AddRoutine(TableRoutine routine)
        {
            if (tableRoutines.Count == 0)
            {
                Debug.Log("Пока нет действий. Добавляем и запускаем");
                tableRoutines.Enqueue(routine);
                routine.Start(this, false);
            }
            else
            {
                Debug.Log("Что-то делаем. Ставим в очередь");
                tableRoutines.Enqueue(routine);
            }
        }

        /// <summary>
        /// Starts the routine with prediction set to true so it runs in parallel with the queue.
        /// ProcessEvent passes the same object that it has already queued.
        /// </summary>
        public void AddPredictionRoutine(TableRoutine routine)
        {
            Debug.Log("Add prediction");
            routine.Start(this, true);
            predictionRoutines.Add(routine);
        }

        #endregion Routines

        /// <summary>
        /// Per-frame order: queue head, prediction routines, easing of table cards, hand layout,
        /// then touch handling.
        /// </summary>
        public void Update()
        {
            if (prepareToDelete)
            {
                return;
            }

            // After the head completes, its successor is started in the same frame but first
            // updated on the next frame.
            if (tableRoutines.Count != 0)
            {
                var routine = tableRoutines.Peek();

                routine.Update();

                if (routine.complited)
                {
                    Debug.Log("Закончили рутину");
                    tableRoutines.Dequeue();
                    if (tableRoutines.Count != 0)
                    {
                        Debug.Log("начинаем новую");
                        routine = tableRoutines.Peek();
                        routine.Start(this, false);
                    }
                }
            }

            // Removing by index and then decrementing i keeps the element that shifts into slot i
            // from being skipped.
            for (int i = 0; i < predictionRoutines.Count; i++)
            {
                var routine = predictionRoutines[i];
                if (!routine.prediction)
                {
                    Debug.LogWarning("Убираем её из предикшина!!!");
                    predictionRoutines.RemoveAt(i);
                    i--;
                    continue;
                }
                routine.Update();
            }

            if (cardsOnTable.Count > 0)
                this.CardsOnTableUpdatePositions(Time.deltaTime);

            TablePlayer currentPlayer = null;

            #region UpdatePlayerCards 
            // Cards with fixedPosition set are left where they are, so a dragged or animating card
            // is not pulled back into the hand. The local player's cards follow the hand holder;
            // other players' cards follow their seat anchors.
            for (int i = 0; i < players.Length; i++)
            {
                TablePlayer player = players[i];
                if (player != null)
                    player.Update(Time.deltaTime);

                if (player.current)
                {
                    currentPlayer = player;

                    for (int p = 0; p < player.playerCardsList.Count; p++)
                    {
                        var place = player.playerCardsList[p];

                        if (place.card != null && !place.card.fixedPosition)
                        {
                            var curCardTr = GetCurrentPlayerCardTransform(p);

                            // Logs the hand index when the computed layout position is NaN; the
                            // NaN position is still applied.
                            if (float.IsNaN(curCardTr.position.x))
                                Debug.Log("index: " + p);

                            place.card.position = curCardTr.position;
                            place.card.rotation = curCardTr.rotation;
                        }
                    }

                    continue;
                }

                for (int p = 0; p < player.playerCardsList.Count; p++)
                {
                    var place = player.playerCardsList[p];

                    if (place.card != null && !place.card.fixedPosition)
                    {
                        var curCardTr = GetPlayerCardTransform(i, p);
                        place.card.position = curCardTr.position;
                        place.card.rotation = curCardTr.rotation;
                    }
                }
            }
            #endregion

            // Runs only while the local user is seated and a touch is tracked; touchPlayerCards
            // sets fingerTouch.
            if (_currentPlayerIndex != -1 && fingerTouch != null)
            {

                var distance = 0f;

                // The touch y is converted with Screen.height - y before ScreenPointToRay, which
                // takes screen coordinates measured from the bottom-left.
                var unityRay = (environment.GUI.camera3d.unityCamera.ScreenPointToRay(new Vector3(fingerTouch.position.x, Screen.height - fingerTouch.position.y, 0)));

                var currPlayerCardHitOnPlaneResult = currentPlayerCardsPlane.Raycast(unityRay, out distance);
                // highPoint is built from the distance written by Raycast; the boolean result is
                // not consulted.
                var highPoint = unityRay.GetPoint(distance);

                // plane_p is the finger point in the hand holder's local space. Its z grows as the
                // finger moves along the holder's forward, and the 0.015 and 0.22 thresholds below
                // compare against it.
                Vector3 plane_p = trfCurrentPlayerCards.InverseTransformPoint(highPoint);

                // Dragging: the card moves by the change between this frame's hit point and the
                // last one, so it keeps its offset from the finger instead of snapping to it.
                if (CheckFlag("playerDragCardProgress"))
                {
                    Vector3 oldPoint = GetAttribute<Vector3>("playerDragPosition");
                    SetAttribute("playerDragPosition", highPoint);


                    Vector3 delta = highPoint - oldPoint;

                    currentHoverCard.position += delta;

                    // touchPlayerCards goes false when the touch ends (the onEnded handler), so
                    // this branch runs once, on the first frame after release, and resolves the
                    // drop.
                    if (!CheckFlag("touchPlayerCards"))
                    {

                        SetFlag("playerDragCardProgress", false);
                        fingerTouch = null;
                        Debug.Log("Отпускаем | POS: " + plane_p);
                        // Released with z below 0.22: unfixing the card lets the hand layout in
                        // Update pull it back on the next frame.
                        if (plane_p.z < 0.22f)
                        {
                            currentHoverCard.fixedPosition = false;
                            Debug.Log("далеко не вынесли. отпускаем");
                        }
                        else if (currentPlayerRole == PlayerActionState.attacker)
                        {
                            Debug.Log("пробуем атаковать");

                            // The card is captured in a local so the callback still refers to it
                            // after currentHoverCard is reused by a later touch.
                            Card actCard = currentHoverCard;
                            // The callback gets true when the server returns a res of "0"; on
                            // false the card is unfixed, so it returns to the hand, and the
                            // refusal sound plays.
                            Action_PlaceCardOnTable(hoverCardIndex, currentHoverCard, (res) =>
                            {
                                if (!res)
                                {
                                    Debug.Log("Отказ");
                                    actCard.fixedPosition = false;
                                    LanteTra.UI.SoundManager.PlayIntarface(Sound_otkaz);
                                }
                                else
                                    Debug.Log("Всё норм");
                            });

                        }

                        else if (currentPlayerRole == PlayerActionState.deffender)
                        {
                            Debug.Log("пробуем побить");

                            // Picks the uncovered slot whose centre lies nearest the touch ray.
                            // The cross product's magnitude equals the point-to-line distance
                            // because ScreenPointToRay returns a unit direction. With no uncovered
                            // slot, cardIndex stays -1 and the card goes back to the hand.
                            int cardIndex = -1;
                            float nearestDistance = 999999;

                            for (int i = 0; i < cardsOnTable.Count; i++)
                                if (cardsOnTable[i].coveredCard == null)
                                {
                                    var cardTransform = GetCardOnTableTransform(i, false);

                                    float rayDistance = Vector3.Cross(unityRay.direction, cardTransform.position - unityRay.origin).magnitude;
                                    if (nearestDistance > rayDistance)
                                    {
                                        cardIndex = i;
                                        nearestDistance = rayDistance;
                                    }
                                }

                            Card actCard = currentHoverCard;

                            if (cardIndex != -1)
                            {
                                Action_BiteCard(cardIndex, actCard, hoverCardIndex, (res) =>
                                {
                                    if (!res)
                                    {
                                        Debug.Log("Отказ");
                                        actCard.fixedPosition = false;
                                        LanteTra.UI.SoundManager.PlayIntarface(Sound_otkaz);
                                    }
                                    else
                                        Debug.Log("Всё норм");
                                });
                            }
                            else
                                currentHoverCard.fixedPosition = false;
                        }
                        else
                        {

                            // Any other role, such as second attacker or nothing, cannot drop a
                            // card, so it returns to the hand.
                            Debug.Log("Иное " + currentPlayerRole);
                            currentHoverCard.fixedPosition = false;
                        }
                    }
                }
                else if (CheckFlag("touchPlayerCards"))
                {
                    currentHoverCard = null;
                    hoverCardIndex = -1;
                    selectedCardIndex = -1;
                    if (plane_p.z < 0.22f)
                    {
                        List<Card> pcards = currentPlayer.cards;

                        // Walks from the last card to the first, and each hit overwrites the
                        // earlier result, so when colliders overlap the lowest-index hit card
                        // wins.
                        for (int i = pcards.Count - 1; i >= 0; i--)
                        {
                            Card card = pcards[i];
                            RaycastHit hit_info;
                            if ((card.collider.Raycast(unityRay, out hit_info, 99f)))
                            {
                                // Example: a hit with z 0.1 marks the card for dragging, while z
                                // 0.01 only selects it; z 0.22 or more skips the hit test.
                                if (plane_p.z > 0.015f)
                                {
                                    currentHoverCard = card;
                                    hoverCardIndex = i;
                                }
                                else
                                    selectedCardIndex = i;
                            }

                        }

                    }

                    if (currentHoverCard != null)
                    {
                        // A drag starts only for attacker or defender; in other roles the card is
                        // marked as hovered but stays fixed in the hand.
                        if (currentPlayerRole == PlayerActionState.attacker || currentPlayerRole == PlayerActionState.deffender)
                        {
                            currentHoverCard.fixedPosition = true;

                            SetFlag("playerDragCardProgress", true);
                            // Seeding the drag position with the current hit point makes the first
                            // frame's delta zero, so the card does not jump.
                            SetAttribute("playerDragPosition", highPoint);
                            environment.tableGUI.FadeGameMessage();
                        }
                    }


                }


            }

        }



        /// <summary>
        /// Called when a touch starts on the hand. The end handler clears the flag, and on the next
        /// frame Update either resolves a drag or stops hit-testing. A new handler is attached for
        /// every touch.
        /// </summary>
        public void touchPlayerCards(LanteTra.UI.Event e)
        {
            SetFlag("touchPlayerCards", true);
            fingerTouch = e.touchState;
            fingerTouch.onEnded += (t) =>
            {
                selectedCardIndex = -1;
                SetFlag("touchPlayerCards", false);

                Debug.Log("ОТПУСКАНИЕ КАРТЫ");
            };
        }

        public void SetWichPosition(Vector2 pos)
        {
            wichV2pos = pos;
        }

        #region HP
        public void CreateWich()
        {
            // The timer's screen position is used as given, with no y flip, unlike the touch ray
            // in Update.
            var timerPosition = environment.tableGUI.tableTimer.screenPosition;
            var distance = 0f;

            var unityRay = (environment.GUI.camera3d.unityCamera.ScreenPointToRay(new Vector3(timerPosition.x, timerPosition.y, 0)));

            this.WickBombPlane.Raycast(unityRay, out distance);
            var highPoint = unityRay.GetPoint(distance);
            // The wick prefab is instantiated and its material replaced from Resources; the object
            // is kept in Wick.
            Wick = GameObject.Instantiate(Resources.Load("Prefabs/fitil", typeof(GameObject))) as GameObject;
            Wick.GetComponent<MeshRenderer>().material = (Resources.Load("materials/fitil", typeof(Material))) as Material;
            Wick.transform.position = highPoint;
        }
        /// <summary>
        /// Spawns the flame on the bomb plane under a screen point and plays the wick sound;
        /// UpdateWickFirePosition then moves the same object, so it must be called first.
        /// </summary>
        public void CreateWickFire(Vector2 pos)
        {
            var distance = 0f;

            var unityRay = (environment.GUI.camera3d.unityCamera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0)));

            this.WickBombPlane.Raycast(unityRay, out distance);
            var highPoint = unityRay.GetPoint(distance);
            wickFire = GameObject.Instantiate(Resources.Load("Prefabs/WickFire", typeof(GameObject))) as GameObject;
            wickFire.transform.position = highPoint;
            LanteTra.UI.SoundManager.PlayIntarface(Resources.Load("sound/table.wick") as AudioClip);

        }
        /// <summary>
        /// Reprojects the given screen point each call; wickFire must exist, because it is
        /// dereferenced without a check.
        /// </summary>
        public void UpdateWickFirePosition(Vector2 pos)
        {
            var distance = 0f;

            var unityRay = (environment.GUI.camera3d.unityCamera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0)));

            this.WickBombPlane.Raycast(unityRay, out distance);
            var highPoint = unityRay.GetPoint(distance);
            wickFire.transform.position = highPoint;

        }
        /// <summary>
        /// The null check and reset make repeated calls no-ops.
        /// </summary>
        public void RemoveWickFire()
        {
            if (wickFire != null)
            {
                GameObject.Destroy(wickFire);
                wickFire = null;
            }

        }
        /// <summary>
        /// Ignored after the gameEnded event. Otherwise the explosion spawns slightly offset from
        /// the projected point and a LanteTra.Timer destroys it after 1.5 seconds.
        /// </summary>
        public void BlowUpTimerBomb(Vector2 pos)
        {
            if (gameOver)
                return;
            var distance = 0f;

            var unityRay = (environment.GUI.camera3d.unityCamera.ScreenPointToRay(new Vector3(pos.x, pos.y, 0)));

            this.WickBombPlane.Raycast(unityRay, out distance);
            var highPoint = unityRay.GetPoint(distance);

            var explosion = GameObject.Instantiate(Resources.Load("Prefabs/Explode", typeof(GameObject))) as GameObject;
            explosion.transform.position = highPoint + (new Vector3(-0.1f, 0.1f, 0f));
            var timeBeforeRemoveExplosion = new LanteTra.Timer(1.5f, () =>
            {
                GameObject.Destroy(explosion);
            }, "Remove_BlowUpTimerBomb");
            LanteTra.UI.SoundManager.PlayIntarface(Resources.Load("sound/table.bomb") as AudioClip);
        }
        #endregion HP

        #region Network
        /// <summary>
        /// Парсим определения со стола
        /// </summary>
        /// <param name="res"></param>
        public virtual void ParseDefinition(ApiResponse res)
        {

            // Type, id and bet are refreshed on every call; seats, table state and the event
            // cursor are parsed only on the first.
            Debug.Log("парсим " + res.rawText);


            var tableDef = (res["table"] as Dictionary<string, object>);

            var playersParams = tableDef["slots"] as List<object>;

            type = (GameType)int.Parse(tableDef["type"].ToString());

            tableId = int.Parse(tableDef["id"].ToString());
            tableBet = int.Parse(tableDef["bet"].ToString());

            Debug.LogWarning("Parse def 1");

            if (commonDataLoaded)
            {
                return;
            }

            Debug.Log("Slots count " + playersParams.Count + " ");

            // Both arrays are sized by slot count and indexed by server slot; SetTableGO fills the
            // anchors later.
            this.trfPlayersCards = new Transform[playersParams.Count];
            //Создаются визуальные карты игроков.
            this.players = new TablePlayer[playersParams.Count];

            //Создаем соперников
            environment.tableGUI.SetPlayerCount(playersParams.Count);

            Debug.LogWarning("Parse def 2");

            // Reset before scanning so that it stays -1 unless a slot belongs to the local user.
            _currentPlayerIndex = -1;

            // ProcessPlayerInfo sets player.current by comparing the slot's id with Game.userID,
            // and that decides the GUI flag and the local seat index. A null slot entry becomes an
            // empty seat.
            for (int i = 0; i < playersParams.Count; i++)
            {
                TablePlayer player = CreatePlayer(i);
                players[i] = player;

                Dictionary<string, object> playerInfo = playersParams[i] as Dictionary<string, object>;

                Debug.Log("Player Info " + i + " " + (playerInfo != null));
                if (playerInfo != null)
                {
                    //Задаем основные параметры
                    ProcessPlayerInfo(player, playerInfo);

                    Debug.Log("player.current: " + player.current);

                    if (player.current)
                    {
                        setGUIInfo(i, player.userId, playerInfo, true);
                        Debug.Log("this._currentPlayerIndex = " + i);
                        _currentPlayerIndex = i;
                    }
                    else
                    {
                        setGUIInfo(i, player.userId, playerInfo, false);
                    }
                }
                else
                    SetEmptySlot(i);
            }

            Debug.LogWarning("Parse definition 3");

            Debug.Log("$$$ current player " + _currentPlayerIndex);

            this._currentState = (TableState)int.Parse(tableDef["state"].ToString());
            actionTimeLimit = int.Parse(tableDef["actionLimit"].ToString());
            actionTimeout = int.Parse(tableDef["actionTimeOut"].ToString());

            // Only two states act here; any other state just records limits and the event cursor.
            switch (_currentState)
            {
                // Waiting for confirmation: the splash advances and the client reports ready right
                // away.
                case TableState.waitConfirm:
                    {
                        Debug.Log("CONFIRM: Ожидание подтверждения");
                        environment.splash.AddProgress(10);
                        SendClientAction(ClientAction.setReadyFlag);
                        break;
                    }
                case TableState.gameInProgress:
                    {
                        // The scene is set up first because SetActors and SetSecondAttackerTurn
                        // write to AButton, which SetTableGO creates, and the layout needs the
                        // anchors.
                        SetTableGO(environment.tableGO);
                        environment.splash.Remove();
                        this.StartGame();



                        SetActors(
                            int.Parse(tableDef["attacker"].ToString()),
                            int.Parse(tableDef["deffender"].ToString()),
                            int.Parse(tableDef["attacker2"].ToString())
                            );

                        // A "secondTurn" value of 1 means the second attacker is active; any other
                        // number means the primary attacker.
                        var second_attacker = int.Parse(tableDef["secondTurn"].ToString()) == 1;
                        Debug.Log(" ++ Распарсили ход второго нападающего " + second_attacker);
                        this.SetSecondAttackerTurn(second_attacker);

                        var cardsOnTable = tableDef["onTable"] as List<object>;
                        Debug.Log(" пытаемся парсить " + cardsOnTable.Count);


                        // Each "onTable" entry is one integer from which Card_OnTable builds the
                        // slot's card or cards.
                        for (int i = 0; i < cardsOnTable.Count; i++)
                        {
                            int cardHash = int.Parse(cardsOnTable[i].ToString());

                            var coT = new Card_OnTable(cardHash);
                            Debug.Log(coT.covered + " " + coT.coveredCard);
                            this.cardsOnTable.Add(coT);
                        }
                        //Определяем размер колоды, козырную карту
                        var deckInfo = tableDef["deck"] as Dictionary<string, object>;

                        // The trump is set before CreateDeckCards, which copies its suit and rank
                        // onto deck card 0 and builds the Trump marker from it.
                        SetTrumpCard(new Card(int.Parse(deckInfo["trumb"].ToString())));
                        SetDeckSize(int.Parse(deckInfo["size"].ToString()));
                        CreateDeckCards(int.Parse(deckInfo["size"].ToString()));

                        // Snaps every card to its place at once instead of waiting for per-frame
                        // easing.
                        this.QuiqckRepositionCard();

                        break;
                    }
            }


            // Stored after the state switch, so requests sent while the scene was being rebuilt
            // above still carried the earlier cursor.
            _lastProcessedEvent = int.Parse(tableDef["lastEvent"].ToString());

            commonDataLoaded = true;
        }

        /// <summary>
        /// Re-seats each player from the slot and userId already stored in it; SetSlotPlayer marks
        /// the local user's seat. The response argument is not read.
        /// </summary>
        public void JoinPlayers(ApiResponse res)
        {
            Debug.Log("JoinPlayers");
            for (int i = 0; i < players.Length; i++)
            {
                Debug.Log("players[" + i + "]:" + players[i].slot + " | " + players[i].userId);
                SetSlotPlayer(players[i].slot, players[i].userId);
            }
        }

        /// <summary>
        /// Получаем действия других пользователей
        /// </summary>
        public virtual void UpdateStates()
        {
            // Polls for events after _lastProcessedEvent. A res of "50" closes the game without
            // processing events; any other response goes through ProcessGameLog.
            Api.Execute("table.Synch", (res) =>
            {
                if (res["res"].ToString() == "50")
                {
                    Debug.Log("Table not found. Close game!");
                    CloseGame();
                    return;
                }
                ProcessGameLog(res);
            }, new QueryParam("lastEvent", _lastProcessedEvent));
        }

        /// <summary>
        /// Отпрвить сообщение
        /// </summary>
        /// <param name="text">Сообщение</param>
        public virtual void SendChatMessage(string text)
        {
            Api.Execute("table.SendMessage", (res) =>
            {
                ProcessGameLog(res);
            }, new QueryParam("text", text), new QueryParam("lastEvent", _lastProcessedEvent));
        }

        /// <summary>
        /// Подключится к игре
        /// </summary>
        /// <param name="slot">Слот за который встаем</param>
        public virtual void JoinToGame(int slot)
        {
            // A not-enough-money result opens the NotEnoughtMoney box, but the response's events
            // are still processed either way.
            Api.Execute("table.Join", (res) =>
            {
                ApiErrorCodes code = (ApiErrorCodes)(res.responceState);
                if (code == ApiErrorCodes.account_NotEnoughtMoney)
                {
                    new NotEnoughtMoney(this);
                }

                ProcessGameLog(res);
            },
              new QueryParam("slot", slot),
              new QueryParam("lastEvent", _lastProcessedEvent)
              );
        }

        /// <summary>
        /// Clears the game objects if a game is running, then pops the environment once. No server
        /// request is made; LeaveTable sends "table.Leave" first.
        /// </summary>
        public void Leave()
        {
            if (gameInProgress)
                RemoveGame();

            if (!prepareToDelete)
            {
                Debug.Log("LanteTra.Environment.PopEnvironment();");
                LanteTra.Environment.PopEnvironment();
                prepareToDelete = true;
            }
        }

        /// <summary>
        /// Same steps as Leave; the shared prepareToDelete guard makes whichever runs second only
        /// clear the game.
        /// </summary>
        public void CloseGame()
        {
            if (gameInProgress)
                RemoveGame();

            if (!prepareToDelete)
            {
                Debug.Log("Покидаю стол");
                LanteTra.Environment.PopEnvironment();
                prepareToDelete = true;
                Debug.Log("Попнули энвиронмент");
            }
        }


        /// <summary>
        /// Покинуть Стол. (Так же только свое место, как и выше)
        /// </summary>
        public virtual void LeaveTable(Action onCloseAction = null)
        {
            // The table closes only after the server answers, and the optional callback runs after
            // CloseGame.
            Api.Execute("table.Leave", (res) =>
            {
                Debug.LogWarning("Ответ пришел " + res.rawText);
                CloseGame();
                if (onCloseAction != null)
                    onCloseAction();
            });
        }

        /// <summary>
        /// Освободить свое место. Оставаться за столом
        /// </summary>
        public virtual void FreeTableSlot(Action cb = null)
        {
            // Events are applied before the optional callback runs, so the callback sees the
            // updated table.
            Api.Execute("table.FreePlace", (res) =>
            {
                ProcessGameLog(res);
                if(cb != null)
                    cb();
                Debug.LogWarning("Ответ пришел " + res.rawText);
            }, new QueryParam("lastEvent", _lastProcessedEvent));
        }
        #endregion Network


        #region Actions
        /// <summary>
        /// cardIndex is the card's position in the local hand; the card itself is sent as its hash.
        /// </summary>
        public virtual void Action_PlaceCardOnTable(int cardIndex, Card card, Action<bool> cb)
        {

            SendClientAction(ClientAction.placeCardonTable, new QueryParam("card", card.GetCardHash()), new QueryParam("index", cardIndex), cb);
        }

        /// <summary>
        /// slot is the attack slot being covered and cardIndex the card's position in the local
        /// hand.
        /// </summary>
        public virtual void Action_BiteCard(int slot, Card card, int cardIndex, Action<bool> cb)
        {
            Debug.Log("sasasasd " + cardIndex);
            SendClientAction(ClientAction.biteCard, new QueryParam("card", card.GetCardHash()), new QueryParam("index", cardIndex),new QueryParam("slot", slot), cb);
        }

        public virtual void Action_PickUpCards()
        {
            SendClientAction(ClientAction.pickUpCards);
        }

        public virtual void Action_Passing()
        {
            Debug.Log("Бито!");
            SendClientAction(ClientAction.passing);
        }

        #endregion Actions

        #region ClientAction
        /// <summary>
        /// Each overload sends the action as an int, "lastEvent" as read when the call is made, and
        /// any extra parameters. Each passes the response to ProcessGameLog. Only the two- and
        /// three-parameter overloads take a callback, which gets true when res is "0".
        /// </summary>
        public virtual void SendClientAction(ClientAction action)
        {
            Api.Execute("table.Action", (res) =>
            {
                ProcessGameLog(res);
            },
            new QueryParam("action", (int)action),
            new QueryParam("lastEvent", _lastProcessedEvent));
        }

        public virtual void SendClientAction(ClientAction action, QueryParam param1)
        {
            Api.Execute("table.Action", (res) =>
            {
                ProcessGameLog(res);
            },
            new QueryParam("action", (int)action),
            new QueryParam("lastEvent", _lastProcessedEvent),
            param1);
        }

        public virtual void SendClientAction(ClientAction action, QueryParam param1, QueryParam param2, Action<bool> cb = null)
        {
            Api.Execute("table.Action", (res) =>
            {
                ProcessGameLog(res);
                if (cb != null)
                    cb(res["res"].ToString() == "0");
            },
            new QueryParam("action", (int)action),
            new QueryParam("lastEvent", _lastProcessedEvent),
            param1,
            param2);
        }

        public virtual void SendClientAction(ClientAction action, QueryParam param1, QueryParam param2, QueryParam param3, Action<bool> cb = null)
        {
            Api.Execute("table.Action", (res) =>
            {
                ProcessGameLog(res);
                if (cb != null)
                    cb(res["res"].ToString() == "0");
            },
            new QueryParam("action", (int)action),
            new QueryParam("lastEvent", _lastProcessedEvent),
            param1,
            param2,
            param3);
        }

        #endregion ClientAction

        #region GameState
        // Инициализировать работу стола
        private void StartGame()
        {
            gameInProgress = true;
            environment.tableGUI.StartGame();

            // Refreshes status labels only for seats that hold a player object.
            for (int i = 0; i < players.Length; i++)
            {
                TablePlayer p = players[i];
                if (p != null)
                {
                    p.UpdateStatusLabel();
                }
            }
        }

        // Закончить игру
        private void EndGame(int prize, int rating, GameEndingStatus status)
        {
            Debug.Log(" Игра кончилась, выводим результат");
            // Only displays the result; card objects stay until RemoveGame.
            environment.tableGUI.ShowEndGameResult(prize, rating, status);
        }

        // Удалить игру
        private void RemoveGame()
        {
            // Destroys the visuals of the deck, discard, table cards, hands and action button, and
            // resets trashCount. The trump objects and seats are left for Remove. Clearing
            // gameInProgress keeps Leave and CloseGame from running this again.
            foreach (Card card in deckCards)
                card.Remove();
            deckCards.Clear();
            AButton.Remove();

            foreach (Card card in trashCards)
                card.Remove();
            gameInProgress = false;
            trashCards.Clear();
            trashCount = 0;

            foreach (Card_OnTable tableCard in cardsOnTable)
            {
                if (tableCard.card != null)
                    tableCard.card.Remove();
                if (tableCard.coveredCard != null)
                    tableCard.coveredCard.Remove();
            }
            cardsOnTable.Clear();

            foreach (TablePlayer player in players)
                player.DestroyCards();

            environment.tableGUI.RemoveGame();
        }

        /// <summary>
        /// The order matters: CreateDeckCards reads trumb, so SetTrumpCard must run before it.
        /// </summary>
        private void SetDeckState(Card trumb, int deckSize)
        {
            Debug.Log("Размер колоды " + trumb + "  " + deckSize);
            this.SetDeckSize(deckSize);
            this.SetTrumpCard(trumb);
            this.CreateDeckCards(deckSize);
        }

        protected virtual void SetTrumpCard(Card trumb)
        {
            Debug.Log("Ставим козырь " + trumb);
            // The previous trump visual is removed before it is replaced, so a repeated definition
            // or gameStarted event does not leave it on the table.
            if (this.trumb != null)
                this.trumb.Remove();
            this.trumb = trumb;
        }

        protected virtual void SetDeckSize(int deckSize)
        {
              this.deckSize = deckSize;
        }
        // Поставить карты

        protected virtual void QuiqckRepositionCard()
        {
             // Snaps table cards to the fixed slot anchors rather than to GetCardOnTableTransform.
             // The covering card sits 0.01 above and 0.04 back along the anchor and is turned 35
             // degrees. Update's easing later moves both toward the computed layout.
             Debug.Log("@@ Раскидываем карты по столу");
            for (int i = 0; i < cardsOnTable.Count; i++)
            {
                var tableCard = cardsOnTable[i];
                var transform = (trfCardsOnTable[i]);
                Debug.Log("+++ вытаскиваем трансформ карты на столе " + transform.position + " " + (tableCard.card != null) + " " + (tableCard.coveredCard != null));
                {
                    if (tableCard.card != null)
                    {
                        tableCard.card.position = transform.position;
                        tableCard.card.rotation = transform.rotation * Quaternion.Euler(180, 0, 0);
                    }
                    if (tableCard.coveredCard != null)
                    {
                        tableCard.coveredCard.position = transform.position + transform.up * 0.01f - transform.forward * 0.04f;
                        tableCard.coveredCard.rotation = transform.rotation * Quaternion.Euler(180, 35, 0);
                    }
                }
            }

            for (int i = 0; i < players.Length; i++)
            {
                // The local seat is skipped because it has no seat anchor; its cards are laid out
                // on the hand holder in the block below.
                if (i == _currentPlayerIndex)
                    continue;
                var playerCardHolder = trfPlayersCards[i];
                var playerCards = players[i].cards;
                Debug.Log(" @@ Карты для поьзователя " + i + "->" + playerCards.Count);
                for (int c = 0; c < playerCards.Count; c++)
                {
                    var card = playerCards[c];
                    var cardTrfm = GetPlayerCardTransform(i, c);
                    card.position = cardTrfm.position;
                    card.rotation = cardTrfm.rotation;

                }
            }

            Debug.Log(" @@ Для текущего ползователя карты");
            if (_currentPlayerIndex != -1)
            {
                var playerCards = players[_currentPlayerIndex].cards;
                for (int c = 0; c < playerCards.Count; c++)
                {
                    var card = playerCards[c];
                    var cardTrfm = GetCurrentPlayerCardTransform(c);
                    card.position = cardTrfm.position;
                    card.rotation = cardTrfm.rotation;

                }
            }

        }

        /// <summary>
        /// Offsets along the hand holder: x = posX * 0.3 to the right, y = posY * 0.02 forward, and
        /// a lift of posX * 0.005 up. Example: posX 0.5 and posY 1 give 0.15 right, 0.02 forward
        /// and 0.0025 up. Every card takes the holder's rotation.
        /// </summary>
        public CardTransform GetCurrentPlayerCardTransform(int index)
        {

            var player = players[_currentPlayerIndex];
            var card = player.playerCardsList[index];
            var cardCount = player.playerCardsList.Count;
            var x = card.posX * 0.3f;
            var y = card.posY * 0.02f;
            var z = card.posX * 0.005f;
            return new CardTransform(
                trfCurrentPlayerCards.position + trfCurrentPlayerCards.right * x + trfCurrentPlayerCards.forward * y + trfCurrentPlayerCards.up * z,
                trfCurrentPlayerCards.rotation
                );
        }

        public Transform GetPlayerTransform(int playerIndex)
        {
            return trfPlayersCards[playerIndex];
        }

        /// <summary>
        /// Fans a seat's cards from the anchor toward its left at 0.01 per posX unit. Above six
        /// cards the step becomes 0.07 divided by the count, so 10 cards get 0.007; at 7 the two
        /// formulas meet at 0.01. The lift of posX * 0.001 keeps each card slightly above the one
        /// before.
        /// </summary>
        public CardTransform GetPlayerCardTransform(int playerIndex, int cardIndex)
        {
            var playerCardHolder = trfPlayersCards[playerIndex];
            var player = players[playerIndex];
            var playerCard = player.playerCardsList[cardIndex];
            var cardCount = player.playerCardsList.Count;
            var x = -playerCard.posX * 0.01f;
            if (cardCount > 6)
                x = -playerCard.posX * (0.07f / (cardCount));
            var z = playerCard.posX * 0.001f;

            return new CardTransform(playerCardHolder.position + playerCardHolder.right * x + playerCardHolder.up * z, playerCardHolder.rotation);
        }

        /// <summary>
        /// Each call raises the pile by default; pass false to read a position without counting a
        /// card. Example: the fifth card sits 0.01 above the anchor, shifted randomly within a 0.03
        /// radius and turned about the anchor's up by the integer Range, which gives -90 to 89
        /// degrees.
        /// </summary>
        public CardTransform GetTrashPosition(bool increment = true)
        {
            if (increment)
                this.trashCount++;
            Vector3 position = trfTrash.position;
            Quaternion rotation = trfTrash.rotation;
            position = position + trfTrash.up * (0.002f * this.trashCount);
            Vector2 circle = UnityEngine.Random.insideUnitCircle * 0.03f;
            position = position + circle.x * trfTrash.right;
            position = position + circle.y * trfTrash.forward;
            rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(-90, 90), trfTrash.up) * rotation;
            return new CardTransform(position, rotation);
        }

        /// <summary>
        /// Lays out up to six slots in two rows of three. cardsCount is raised to at least slot +
        /// 1, so a slot being placed counts before it exists in the list. The offset is added in
        /// world axes, not the table's.
        /// </summary>
        public CardTransform GetCardOnTableTransform(int slot, bool top)
        {
            var result = new CardTransform();
            int cardsCount = cardsOnTable.Count;
            if (slot + 1 > cardsCount)
                cardsCount = slot + 1;

            float y = 0;
            // With more than three cards the rows split: slots 0 to 2 get y +0.135 and slots 3 to
            // 5 get -0.135; with three or fewer, every card stays at y 0.
            if (cardsCount > 3)
                y = 0.135f;

            if (slot > 2)
                y *= -1;

            float x = 0;

            // actuallyPlaceIndex is the 1-based position within the row. actuallyPlaceCount is how
            // many cards the slot's row holds; the first row counts as full once there are more
            // than three cards.
            int actuallyPlaceIndex = (slot % 3) + 1;
            int actuallyPlaceCount = 3;
            if (slot >= 3 || cardsCount <= 3)
                actuallyPlaceCount = ((cardsCount - 1) % 3) + 1;


            // Three in a row sit at -0.24, 0 and 0.24; two sit at -0.12 and 0.12; a single card
            // stays at 0.
            if (actuallyPlaceCount == 3)
            {
                if (actuallyPlaceIndex == 3)
                    x = 0.24f;
                if (actuallyPlaceIndex == 1)
                    x = -0.24f;
            }

            if (actuallyPlaceCount == 2)
            {
                if (actuallyPlaceIndex == 2)
                    x = 0.12f;
                if (actuallyPlaceIndex == 1)
                    x = -0.12f;

            }

            // Example: with 4 cards, slot 3 alone in its row would sit at 0 but is moved to -0.12.
            // With 5 cards it is already at -0.12, and with 6 it stays at -0.24.
            if (slot == 3 && cardsCount != 6)
            {
                x = -0.12f;
            }
            Vector3 space = new Vector3(x, y, 0);
            // The covering card is raised 0.005, shifted 0.04 right and 0.005 back, and turned 185
            // degrees instead of 175, so the bottom card still shows beside it.
            if (top)
            {
                result.position = trfTable.position + space + trfTable.up * 0.005f + trfTable.right * 0.04f - trfTable.forward * 0.005f;
                result.rotation = trfTable.rotation * Quaternion.Euler(180, 185, 0);
            }
            else
            {
                result.position = trfTable.position + space;
                result.rotation = trfTable.rotation * Quaternion.Euler(180, 175, 0);
            }

            return result;
        }

        /// <summary>
        /// Each frame a card moves a fraction dTime * 2.5 of the way to its target, so it slows as
        /// it arrives; at 60 fps that is about 4 percent per frame. Every slot is expected to hold
        /// a bottom card.
        /// </summary>
        private void CardsOnTableUpdatePositions(float dTime)
        {
            int count = cardsOnTable.Count;
            float speed = 2.5f;
            for (int i = 0; i < count; i++)
            {

                var bottomCard = cardsOnTable[i].card;
                Vector3 bPos = GetCardOnTableTransform(i, false).position;
                bottomCard.position += (bPos - bottomCard.position) * dTime * speed;

                if (float.IsNaN(bottomCard.position.x))
                    Debug.Log("bottom card | i: " + i + " | target_pos: " + bPos + " | dTime: " + dTime);

                // The covered flag, not a null check on coveredCard, decides whether the top card
                // is moved.
                if (cardsOnTable[i].covered)
                {
                    var topCard = cardsOnTable[i].coveredCard;
                    Vector3 tPos = GetCardOnTableTransform(i, true).position;
                    topCard.position += (tPos - topCard.position) * dTime * speed;

                    if (float.IsNaN(topCard.position.x))
                        Debug.Log("top card | i: " + i + " | target_pos: " + tPos + " | dTime: " + dTime);
                }
            }
        }

        /// <summary>
        /// Builds deckSize cards with the clubs 6 value, each 0.0002 lower, 0.0005 further right
        /// and 0.00005 further forward in world axes than the last, with a random yaw of up to 1.5
        /// degrees. Example: card 10 sits 0.002 below the deck anchor.
        /// </summary>
        protected virtual void CreateDeckCards(int deckSize)
        {
            deckCards.Clear();

            for (int i = 0; i < deckSize; i++)
            {
                Card card = new Card();
                deckCards.Add(card);
                card.position = trfDeck.position - Vector3.up * (0.0002f * i) + Vector3.right * (0.0005f * i) + Vector3.forward * (0.00005f * i);
                card.rotation = trfDeck.rotation * Quaternion.Euler(0, ((UnityEngine.Random.value - 0.5f) * 3), 0);
                card.SetValue(CardSuit.clubs, 6);
            }
            // Card 0, drawn last, takes the trump's suit and rank and is turned and moved 0.07
            // along the anchor's right. With one card or none, no card is turned, but the Trump
            // marker is still created.
            if (deckSize > 1)
            {
                var card = deckCards[0];
                card.SetValue(trumb.suit, trumb.rank);
                card.rotation = trfDeck.rotation * Quaternion.Euler(0, 90, 180);
                card.position = trfDeck.position + trfDeck.right * 0.07f - trfDeck.up * 0.01f;
            }
            trumpCard = new Trump(trumb.suit);
            trumpCard.rotation = trfDeck.rotation * Quaternion.Euler(0, 90, 180);
            trumpCard.position = trfDeck.position + new Vector3(0,0,0.08f);
            environment.tableGUI.updateDeckCounter(deckSize);
        }

        public virtual void PlaceCardOnTable(Card card)
        {
            // The new entry goes at the end of the list, so its slot number is the old Count.
            Card_OnTable cardOnTable = new Card_OnTable(card);

            cardsOnTable.Add(cardOnTable);
        }

        public virtual void CoverCardOnTable(Card card, int slot)
        {
            // slot must already exist in cardsOnTable; both the covered flag and the card are set,
            // since CardsOnTableUpdatePositions checks the flag.
            Card_OnTable cardOnTable = cardsOnTable[slot];
            cardOnTable.covered = true;
            cardOnTable.coveredCard = card;
        }

        public virtual void PlaceCardToTrash(Card card)
        {
            // Only records the card so that RemoveGame destroys it later; its position is not set
            // here.
            trashCards.Add(card);
        }

        /// <summary>
        /// The local attacker gets the PickupReady button and the local defender PickupWaiting; for
        /// any other role the button status is left unchanged.
        /// </summary>
        public virtual void SetTakeReady()
        {
            this.pickupReady = true;
            if (currentPlayerRole == PlayerActionState.attacker)
            {
                AButton.status = AButtonStatus.PickupReady;
            }
            if (currentPlayerRole == PlayerActionState.deffender)
            {
               AButton.status = AButtonStatus.PickupWaiting;
            }

        }

        public virtual void SetRole_Attacker()
        {
            currentPlayerRole = PlayerActionState.attacker;

            environment.tableGUI.SetPlayerAttacker();
            // If the defender has already announced a pickup, a new attacker keeps the PickupReady
            // button instead of Attack.
            if (this.pickupReady)
                AButton.status = AButtonStatus.PickupReady;
            else
                AButton.status = AButtonStatus.Attack;
        }

        public virtual void SetRole_Deffender()
        {
            currentPlayerRole = PlayerActionState.deffender;

            environment.tableGUI.SetPlayerDeffender();
            AButton.status = AButtonStatus.Defense;
        }

        public virtual void SetRole_SecondAttacker()
        {
            currentPlayerRole = PlayerActionState.secondAttacker;
            environment.tableGUI.SetPlayerSecondAttacker();
            AButton.status = AButtonStatus.Wait;
        }

        public virtual void SetRole_Nothing()
        {
            currentPlayerRole = PlayerActionState.nothing;
            environment.tableGUI.SetPlayerNothing();
        }

        /// <summary>
        /// Roles are checked in the order attacker, defender, second attacker, so an index that
        /// appears in two roles takes the first. Only a seated local user gets a role or a game
        /// message; the defender marker is updated in all cases.
        /// </summary>
        protected virtual void SetActors(int attacker, int deffender, int secondAttacker)
        {
            Debug.Log("Меняем роли " + attacker + " " + deffender + "  " + secondAttacker + " " + _currentPlayerIndex);
            _attackerIndex = attacker;
            _deffenderIndex = deffender;
            _attackerSecondIndex = secondAttacker;


            environment.tableGUI.changeDefenderPlayer(_deffenderIndex);

            if (_currentPlayerIndex != -1)
            {
                if (_currentPlayerIndex == _attackerIndex)
                {
                    Debug.Log("Игрок атакует!");
                    environment.tableGUI.ShowGameMessage(1);
                    this.SetRole_Attacker();
                }
                else if (_currentPlayerIndex == _deffenderIndex)
                {
                    Debug.Log("Игрок защищает!");
                    environment.tableGUI.ShowGameMessage(0);
                    this.SetRole_Deffender();
                }
                else if (_currentPlayerIndex == _attackerSecondIndex)
                {
                    Debug.Log("Игрок подкидывает");
                    this.SetRole_SecondAttacker();
                }
                else
                {
                    Debug.Log("Игрок ничего ждет");
                    SetRole_Nothing();
                }
            }
        }

        protected virtual void SetSecondAttackerTurn(bool turn)
        {
            // Any drag in progress is cancelled and its card unfixed before roles change, so the
            // card returns to the hand rather than staying under a finger with an outdated role.
            if (CheckFlag("playerDragCardProgress"))
            {
                SetFlag("playerDragCardProgress", false);
                fingerTouch = null;
                currentHoverCard.fixedPosition = false;
            }

            this._secondAttackerTurn = turn;
            // Turn on: the primary attacker's balloon shows the pickup or pass text, and the local
            // user's roles swap, primary to second attacker and second to attacker. Turn off
            // restores them. Users in neither attacker seat keep their role.
            if (turn)
            {
                if (this.pickupReady)
                {
                    players[_attackerIndex].holder.ShowTextBaloon("Бери");
                }
                else
                {
                    players[_attackerIndex].holder.ShowTextBaloon("Бито");
                }
                if (_currentPlayerIndex == _attackerIndex)
                {
                    this.SetRole_SecondAttacker();
                }
                else if (_currentPlayerIndex == _attackerSecondIndex)
                {
                    this.SetRole_Attacker();
                }
            }
            else
            {

                Debug.Log("# NOT TURN @");
                if (_currentPlayerIndex == _attackerIndex)
                {
                    this.SetRole_Attacker();
                }
                else if (_currentPlayerIndex == _attackerSecondIndex)
                {
                    this.SetRole_SecondAttacker();
                }
            }
        }


        protected void ProcessGameLog(ApiResponse response)
        {

            var events = response["events"] as List<object>;
            // actionEventId marks the event caused by this client's own request; ProcessEvent
            // receives true for that event only.
            int actionEventId = -1;

            var actionEvent = response["actionEvent"];

            if (actionEvent != null)
            {
                actionEventId = int.Parse(actionEvent.ToString());
            }

            if (events != null)
            {
                // Events run in list order. An id at or below the cursor is skipped, so
                // overlapping responses do not repeat work. A gap is logged but still applied.
                // Example: cursor 10 and ids 9, 11, 13: 9 is skipped, 11 runs, 13 logs an error
                // and runs, and the cursor ends at 13.
                for (int i = 0; i < events.Count; i++)
                {
                    var pkg = events[i] as Dictionary<string, object>;
                    var eventType = ((TableEvent_Type)(int.Parse(pkg["type"].ToString())));
                    int eventId = int.Parse(pkg["id"].ToString());

                    if (eventId <= _lastProcessedEvent)
                        continue;

                    if (eventId != _lastProcessedEvent + 1)
                        Debug.LogError("lose Event. Current: " + eventId + "  last:" + _lastProcessedEvent);

                    _lastProcessedEvent = eventId;
                    ProcessEvent(eventType, pkg, actionEventId == eventId);
                }
            }
        }

        /// <summary>
        /// Парсим и выполняем отдельное действие на столе из леджера
        /// </summary>
        /// <param name="eventType">ID события</param>
        /// <param name="param">Аргументы события</param>
        public virtual void ProcessEvent(TableEvent_Type eventType, Dictionary<string, object> param, bool currentAction)
        {
            // currentAction is used below only by placeCard and biteCard, to show the local move
            // at once.
            if (currentAction)
                Debug.Log("Это текущее событие");

            switch (eventType)
            {
                case TableEvent_Type.confirmStarted:
                    {
                        Debug.Log("CONFIRM: Начианем подтверждение");
                        SendClientAction(ClientAction.setReadyFlag);
                        break;
                    }
                case TableEvent_Type.confirmChanged:
                    {
                        Debug.Log("Подтверждени готовности изхменились");
                        environment.splash.AddProgress(10);
                        break;
                    }
                // The splash reaches 100 and closes after 0.3 seconds. StartGame runs before
                // SetDeckState, which lays out deck cards from the trump hash in the event.
                case TableEvent_Type.gameStarted:
                    {
                        environment.splash.SetProgress(100);
                        new LanteTra.Timer(0.3f, () =>
                        {
                            environment.splash.Remove();
                        }, "close_splash");

                        Card trumb_card = new Card(int.Parse(param["trumb"].ToString()));

                        Debug.Log("-Игра началась Колода " + int.Parse(param["deckSize"].ToString()));
                        this.StartGame();
                        this.SetDeckState(trumb_card, int.Parse(param["deckSize"].ToString()));
                        break;
                    }
                case TableEvent_Type.gameEnded:
                    {
                        Debug.Log("- Игра Закончилась");
                        environment.tableGUI.FadeGameMessage();
                        gameOver = true;

                        var prizes = (param["prizeList"] as List<object>);
                        var ratings = (param["rating"] as List<object>);

                        // wstate is a bitmask with one bit per slot. Example: local slot 2 and
                        // wstate 5 (binary 101) have bit 2 set, so the result is win; wstate 0
                        // gives a draw for everyone.
                        var winnerBits = (int.Parse(param["wstate"].ToString()));

                        int[] curPrizeList = new int[prizes.Count];
                        int[] curRating = new int[ratings.Count];

                        for (int i = 0; i < prizes.Count; i++)
                        {
                            curPrizeList[i] = int.Parse(prizes[i].ToString());
                        }
                        for (int i = 0; i < ratings.Count; i++)
                            curRating[i] = int.Parse(ratings[i].ToString());

                        GameEndingStatus curStatus = GameEndingStatus.undefiend;
                        if (_currentPlayerIndex != -1)
                        {
                            if (((winnerBits >> _currentPlayerIndex) & 1) != 0)
                            {
                                curStatus = GameEndingStatus.win;
                            }
                            else
                            {
                                curStatus = GameEndingStatus.lose;
                            }
                        }

                        if (winnerBits == 0)
                        {
                            curStatus = GameEndingStatus.draw;
                        }

                        // Prize and rating lists are indexed by slot; a spectator gets zeros
                        // together with the draw or undefined status.
                        if (_currentPlayerIndex != -1)
                            EndGame(curPrizeList[_currentPlayerIndex], curRating[_currentPlayerIndex], curStatus);
                        else
                            EndGame(0, 0, curStatus);

                        // Returns instead of breaking, which ends the switch and the method just
                        // the same.
                        return;
                    }
                case TableEvent_Type.gameRemoved:
                    {
                        Debug.Log("- Игра уничтожена");
                        this.RemoveGame();
                        break;
                    }
                // Announces the defender's pickup and calls SetTakeReady, which sets the action
                // button for the local attacker or defender.
                case TableEvent_Type.pickupReady:
                    {
                        TablePlayer player = players[_deffenderIndex];
                        player.holder.ShowTextBaloon("Я беру");
                        environment.tableGUI.ShowPlayerMessage(_deffenderIndex, UI.PlayerMessages.put);
                        LanteTra.UI.SoundManager.PlayIntarface(Sound_vziat);
                        this.SetTakeReady();
                        break;
                    }
                case TableEvent_Type.pickupCard:
                    {
                        TablePlayer player = players[_deffenderIndex];
                        // The pickup animation is queued for the defender, and the balloon goes to
                        // whichever attacker is active at that moment.
                        this.AddRoutine(new TE_PickupCard(_deffenderIndex));

                        TablePlayer attacker = players[this.currentAttacker];
                        LanteTra.UI.SoundManager.PlayIntarface(Sound_beri);

                        attacker.holder.ShowTextBaloon("Бери");
                        break;
                    }
                case TableEvent_Type.passed:
                    {
                        // Clearing the table is queued behind any running animations; the message
                        // and balloon go to the active attacker.
                        TE_ClearTablePassing passAction = new TE_ClearTablePassing();
                        this.AddRoutine(passAction);

                        TablePlayer attacker = players[this.currentAttacker];

                        environment.tableGUI.ShowPlayerMessage(this.currentAttacker, UI.PlayerMessages.check);
                        LanteTra.UI.SoundManager.PlayIntarface(Sound_bito);
                        attacker.holder.ShowTextBaloon("Бито");
                        break;
                    }
                case TableEvent_Type.changeRoles:
                    {
                        // Cleared before SetActors so that a new attacker's button shows Attack
                        // rather than PickupReady.
                        pickupReady = false;
                        SetActors(
                            int.Parse(param["att"].ToString()),
                            int.Parse(param["deff"].ToString()),
                            int.Parse(param["att2"].ToString())
                            );
                        break;
                    }
                case TableEvent_Type.setAttackerIndex:
                    {
                        bool second = int.Parse(param["second"].ToString()) == 1;
                        Debug.Log("Меняем  активного атакующего " + second);
                        SetSecondAttackerTurn(second);

                        // Re-sent to the GUI after the turn switch even though the defender index
                        // does not change here.
                        environment.tableGUI.changeDefenderPlayer(_deffenderIndex);

                        break;
                    }
                case TableEvent_Type.playerOut:
                    {
                        var slot = int.Parse(param["slot"].ToString());

                        TablePlayer pplayer = players[slot];
                        pplayer.holder.ShowTextBaloon("Я вышел");

                        Debug.Log("Игрок " + slot + "->" + pplayer.userId + " вышел из игры");

                        break;
                    }
                case TableEvent_Type.actionTimeoutUpdate:
                    {
                        actionTimeout = int.Parse(param["timeout"].ToString());
                        Debug.Log("Обновляшки таймаута " + actionTimeout);
                        break;
                    }
                case TableEvent_Type.refillCards:
                    {

                        int owner = int.Parse(param["owner"].ToString());

                        Debug.Log("Пополняем Карты из колоды " + owner + " - " + _currentPlayerIndex + " " + players[owner].userId);

                        // Only the local player receives the real card hashes; for opponents the
                        // event carries just a count, and blank cards are dealt.
                        if (owner == _currentPlayerIndex)
                        {
                            var cards = (param["list"] as List<object>);
                            Debug.Log("-- Карты игрока " + cards.Count);

                            int[] curCards = new int[cards.Count];

                            for (int i = 0; i < cards.Count; i++)
                            {

                                curCards[i] = int.Parse(cards[i].ToString());
                            }

                            Debug.Log("Создание рутины: Раздача карт игроку | " + "ownerIndex: " + owner);
                            AddRoutine(new TE_RefilCards(owner, curCards));
                        }
                        else
                        {
                            int cardCount = int.Parse(param["count"].ToString());

                            Debug.Log("Создание рутины: Раздача карт сопернику | " + "ownerIndex: " + owner + " | cardCount: " + cardCount);
                            AddRoutine(new TE_RefilCards(owner, cardCount));
                        }

                        this.SetDeckSize(this.deckSize);
                        break;
                    }
                case TableEvent_Type.biteCard:
                    {

                        Debug.Log("отбили карту");
                        int slot = int.Parse(param["slot"].ToString());
                        int cardIndex = int.Parse(param["index"].ToString());
                        // The card is decoded from its hash; slot is the table slot and index the
                        // hand position.
                        TE_BiteCard action = new TE_BiteCard(int.Parse(param["card"].ToString()), cardIndex, slot);

                        this.AddRoutine(action);

                        // For the client's own action, if the queue has not reached this routine
                        // yet, it also runs as a prediction, so the move shows without waiting for
                        // earlier animations.
                        if (currentAction && !action.started)
                        {
                            Debug.LogWarning("Ставим на выполнение паралельно");
                            AddPredictionRoutine(action);
                        }
                        break;
                    }
                case TableEvent_Type.placeCard:
                    {//ставим карты на стол
                        Debug.Log("Подкидываем карту");
                        environment.tableGUI.FadeGameMessage();
                        int slot = int.Parse(param["index"].ToString());
                        int clientIndex = int.Parse(param["client"].ToString());
                        // The placing player is taken from the event's client slot, not from the
                        // current attacker.
                        TE_PlaceCard action = new TE_PlaceCard(GetPlayer(clientIndex), int.Parse(param["card"].ToString()), slot);
                        this.AddRoutine(action);
                        if (currentAction && !action.started)
                        {
                            Debug.LogWarning("Ставим на выполнение паралельно");
                            AddPredictionRoutine(action);
                        }
                        break;
                    }
                case TableEvent_Type.playerJoin:
                    {
                        break;
                    }
                case TableEvent_Type.playerFreePlace:
                    {

                        break;
                    }
                case TableEvent_Type.playerSayPhrase:
                    {
                        string user_id = param["uid"].ToString();
                        int phrase_id = int.Parse(param["phrase_id"].ToString());
                        Debug.Log("playerSayPhrase: " + user_id + " " + phrase_id);
                        // The GUI maps the user id to a screen position; position 1 is not passed
                        // to the phrase display.
                        int position = environment.tableGUI.getPlayerSlotPosition(user_id);
                        Debug.Log("position: " + position);

                        if (position != 1)
                        {
                            environment.tableGUI.Phrases.ShowPhrase(position, phrase_id);
                        }
                        
                        break;
                    }
                case TableEvent_Type.playerCallEmoji:
                    {
                        string user_id = param["uid"].ToString();
                        int emoji_id = int.Parse(param["emoji_id"].ToString());
                        Debug.Log("playerSayPhrase: " + user_id + " " + emoji_id);
                        int position = environment.tableGUI.getPlayerSlotPosition(user_id);
                        Debug.Log("position: " + position);
                        // Same mapping and exception for position 1 as for phrases.
                        if (position != 1)
                        {
                            environment.tableGUI.Emoji.ShowEmoji(position, emoji_id);
                        }
                        
                        break;
                    }

                default:
                    {

                        Debug.LogError("unhandled event " + eventType);
                        break;
                    }

            }
        }

        protected virtual TablePlayer CreatePlayer(int slot)
        {
            // Factory hook so subclasses can supply their own seat type during ParseDefinition.
            return new TablePlayer(slot, this);
        }

        private void SetSlotPlayer(int slot, string playerId)
        {
            Debug.LogWarning("++ Ставим игрока " + slot + " " + playerId);
            // If the id matches Game.userID, this seat becomes the local one; other seats' current
            // flags are not changed here.
            players[slot].PlayerJoin(playerId);

            Debug.Log("playerId: " + playerId + " | Game.userID: " + Game.userID);
            if (playerId == Game.userID)
            {
                _currentPlayerIndex = slot;
                players[slot].current = true;
            }
        }

        private void SetEmptySlot(int slot)
        {
            Debug.LogWarning("SetEmptySlot");
            TablePlayer player = players[slot];
            // Clears both the seat object and its GUI place.
            players[slot].ClearPlace();

            environment.tableGUI.ClearPlace(slot);
        }

        private void setGUIInfo(int i, string user_id, Dictionary<string, object> param, bool current_player)
        {
            environment.tableGUI.SetPlacePlayer(i, user_id, current_player);
        }

        protected virtual void ProcessPlayerInfo(TablePlayer player, Dictionary<string, object> param)
        {
            // The local player gets face-up cards built from the "cards" hashes but no name or
            // avatar. Opponents get name, avatar and "cards_Count" blank cards.
            player.userId = param["id"].ToString();
            int cards_count = int.Parse(param["cards_Count"].ToString());
            player.current = Game.userID == player.userId;

            if (player.current)
            {
                // parse cards
                List<object> handCards = param["cards"] as List<object>;

                for (int i = 0; i < handCards.Count; i++)
                {
                    object card_hash = handCards[i];

                    Card card = new Card(int.Parse(card_hash.ToString()));

                    player.AddCard(card);
                }
            }
            else
            {
                // not parse cards, set card backs
                player.name = param["name"].ToString();
                // The avatar is parsed as an unsigned 64-bit number; a negative or non-numeric
                // value throws.
                player.avatar = ulong.Parse(param["avatar"].ToString());

                for (int i = 0; i < cards_count; i++)
                {
                    Card card = new Card();

                    player.AddCard(card);
                }
            }
        }

        /// <summary>
        /// Frees seats, the trump card and the hand and bomb holders; deck, discard and table
        /// cards are handled by RemoveGame.
        /// </summary>
        public void Remove()
        {
            // Destroys the two holder GameObjects created in SetTableGO and clears every seat;
            // players must exist, so ParseDefinition must have run.
            GameObject.Destroy(currentPlayerCardHolder);
            GameObject.Destroy(wickbomb_plane);
            for (int i = 0; i < players.Length; i++)
            {
                TablePlayer player = players[i];
                player.ClearPlace();
            }
            if (trumb != null)
                trumb.Remove();
            if (trumpCard != null)
            {
                trumpCard.Remove();
                trumpCard = null;
            }
        }
        #endregion GameState



        public static Table Create(Durak.Environments.Table_Classic table)
        {
            // Every table built through this factory is the Classic subclass.
            return new Classic(table);
        }

    }
}
