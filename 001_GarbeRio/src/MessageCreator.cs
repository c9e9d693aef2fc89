/*
 * Builds the client's requests to the game server for accounts, decks, the store, user details,
 * matchmaking, match actions and logging, and hands them to ConnectionManager. Most public methods
 * fill a message object, usually stamped with ConnectionManager._SessionId as it stands at call
 * time. The private helpers then serialize that message into a WWWForm field named "data" and wrap
 * it in a ConnectionRequest that uses Https. That request's first reply handler is
 * MessageReplyHandler._ServerReply, with the caller's delegate added after it when one is given.
 * Most requests go into ConnectionManager's buffer; polling requests are passed to
 * ConnectionManager._StartPoll instead.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using GenericServer;
using GarbeRio.Extraordinaries.Server;
using GarbeRio.GameEngine;
using UnityEngine;

public static class MessageCreator
{
    /// <summary>
    /// Encodes the text as UTF-8, hashes it with MD5 and returns the 16 hash bytes as lowercase
    /// hex. Register and login send this in place of the plain password. A null argument makes
    /// GetBytes throw ArgumentNullException.
    /// </summary>
    public static string HashString(string strToEncrypt)
    {
        var textEncoder = new UTF8Encoding();

        var messageToHash = textEncoder.GetBytes(strToEncrypt);
        var hashProvider = new MD5CryptoServiceProvider();
        var hashBytes = hashProvider.ComputeHash(messageToHash);

        var encryptedString = string.Empty;
        for (var i = 0; i < hashBytes.Length; ++i)
        {
            // Each byte becomes its base-16 text padded to two characters. For example, byte 10
            // gives "a", which is padded to "0a", so every byte adds exactly two characters.
            encryptedString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }
        // An MD5 hash is always 16 bytes, which gives 32 characters, so this padding never adds
        // anything.
        return encryptedString.PadLeft(32, '0');
    }

    #region Base Create & Send Message

    /// <summary>
    /// Queues a request that carries a retry count. The callers that use this overload pass 3.
    /// </summary>
    private static void _CreateAndSendMessage(Delegate endDel, Protocol protocol, GenericServer.Message msg, int tryReconnect)
    {
        var request = _CreateMessage(endDel, protocol, msg, tryReconnect);
        ConnectionManager._AddRequestToBuffer(request);
    }

    /// <summary>
    /// Queues a request without setting TryReconnect, so the request keeps whatever default
    /// ConnectionRequest gives it.
    /// </summary>
    private static void _CreateAndSendMessage(Delegate endDel, Protocol protocol, GenericServer.Message msg)
    {
        var request = _CreateMessage(endDel, protocol, msg);
        ConnectionManager._AddRequestToBuffer(request);
    }

    /// <summary>
    /// Builds the request through the base overload first and only then sets TryReconnect, so the
    /// reply handlers are in place either way.
    /// </summary>
    private static ConnectionRequest _CreateMessage(Delegate endDel, Protocol protocol, GenericServer.Message msg, int tryReconnect)
    {
        var request = _CreateMessage(endDel, protocol, msg);
        request.TryReconnect = tryReconnect;
        return request;
    }

    private static ConnectionRequest _CreateMessage(Delegate endDel, Protocol protocol, GenericServer.Message msg)
    {
        // The whole message travels as one serialized string in the "data" form field, not as
        // separate fields.
        var form = new WWWForm();
        form.AddField("data", MessageSerializer.serialize(msg));
        // _ServerReply is always the request's own delegate. The caller's delegate is only added
        // on top, so every reply passes through MessageReplyHandler.
        DelegateRequest requestDel = MessageReplyHandler._ServerReply;
        var request = new ConnectionRequest(requestDel, protocol, form);
        // Fire-and-forget calls such as polling, keep-alive and logging pass null here, so no
        // extra delegate is attached to them.
        if (endDel != null)
        {
            request.AddDelegate(endDel);
        }

        return request;
    }

    #endregion

    #region Account Login/Registration/Status

    /// <summary>
    /// Registration and login carry no session id, because they are sent before one exists. Both
    /// use a retry count of 3.
    /// </summary>
    public static void _Register(DelegateResult del, string email, string password)
    {
        var msg = new RegisterMessage();
        msg.email = email;
        msg.password = MessageCreator.HashString(password);
        _CreateAndSendMessage(del, Protocol.Https, msg, 3);
    }

    public static void _LogIn(DelegateResult del, string email, string password)
    {
        var msg = new LoginMessage();
        msg.email = email;
        msg.password = MessageCreator.HashString(password);
        //THIS IS WHERE WE SEND CLIENT BUILD VERSION TO SERVER
        msg.clientVersion = GameConstants.VERSION_NUMBER;
        _CreateAndSendMessage(del, Protocol.Https, msg, 3);
    }

    /// <summary>
    /// The current session id goes inside the logout message itself. The caller learns the outcome
    /// through the DelegateResult.
    /// </summary>
    public static void _LogOut(DelegateResult del)
    {
        var msg = new LogoutMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _GetUserInfoAndCards(DelegateUserInfoAndCards del)
    {
        // The client version goes along with this request as well as with login and quick match.
        var msg = new GetUserInfoAndCardsMessage(ConnectionManager._SessionId);
        msg.clientVersion = GameConstants.VERSION_NUMBER;
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }
    #endregion

    #region Deck Management

    /// <summary>
    /// The modified flag goes to the server with the deck. Like save and delete, this deck request
    /// uses a retry count of 3.
    /// </summary>
    public static void _SynchroniseDeck(DelegateDeck del, DeckData deck, bool modified)
    {
        var msg = new SynchroniseDeckMessage(ConnectionManager._SessionId);
        msg.deck = deck;
        msg.modified = modified;
        _CreateAndSendMessage(del, Protocol.Https, msg, 3);
    }

    public static void _SaveDeck(DelegateDeck del, DeckData deck)
    {
        var msg = new SaveDeckMessage(ConnectionManager._SessionId);
        msg.deck = deck;
        _CreateAndSendMessage(del, Protocol.Https, msg, 3);
    }

    public static void _DeleteDeck(DelegateDeck del, DeckData deck)
    {
        var msg = new DeleteDeckMessage(ConnectionManager._SessionId);
        msg.deck = deck;
        _CreateAndSendMessage(del, Protocol.Https, msg, 3);
    }

    /// <summary>
    /// Carries only the session id, and the decks and card pool come back through the delegate.
    /// </summary>
    public static void _GetDecksAndCardPool(DelegateDecksAndCardPool del)
    {
        var msg = new GetDecksAndCardPoolMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    /// <summary>
    /// The only input is the hero id; the server's choice comes back through
    /// DelegateDefaultDeckChosen.
    /// </summary>
    public static void _ChooseDefaultDeck(DelegateDefaultDeckChosen del, int heroId)
    {
        var msg = new ChooseDefaultDeckMessage(ConnectionManager._SessionId);
        msg.heroId = heroId;
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }
    #endregion

    #region  Grimoire Management

    public static void _ConvertToElite(DelegateResult del, int cardId)
    {
        var msg = new ConvertToEliteMessage(ConnectionManager._SessionId);
        msg.cardId = cardId;
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }
    #endregion

    #region Leaderboards

    /// <summary>
    /// The constructor takes the near-me flag and the starting rank together with the session id,
    /// instead of setting them as fields.
    /// </summary>
    public static void _GetLeaderboards(DelegateGetLeaderboards del, bool peopleNearMe, int fromRank)
    {
        var msg = new GetLeaderboardsMessage(ConnectionManager._SessionId, peopleNearMe, fromRank);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }
    #endregion

    #region  In-App Purchases

    /// <summary>
    /// Maps the Unity runtime platform to the server's PLATFORM value. Only an iPhone player build
    /// yields IOS.
    /// </summary>
    private static PLATFORM GetPlatform()
    {
        var platform = Application.platform;
        if(platform == RuntimePlatform.Android)
        {
            return PLATFORM.ANDROID;
        }
        else if(platform == RuntimePlatform.IPhonePlayer)
        {
            return PLATFORM.IOS;
        }
        else //We're Android by default!
        {
            return PLATFORM.ANDROID;
        }
    }

    public static void _GetWebStoreURL(DelegateGetWebStoreUrl del)
    {
        var msg = new GetWebStoreUrlMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _GetInfluenceProducts(DelegateGetInfluenceProducts del)
    {
        var msg = new GetInfluenceProductsMessage(ConnectionManager._SessionId);
        // The platform is sent as its int value, so the PLATFORM enum's numbering must match what
        // the server expects.
        msg.platform = (int)GetPlatform();
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _GetBoosterProducts(DelegateGetBoosterProducts del)
    {
        var msg = new GetBoosterProductsMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _GetDeckProducts(DelegateGetDeckProducts del)
    {
        var msg = new GetDeckProductsMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _GetCardProducts(DelegateGetCardProducts del)
    {
        var msg = new GetCardProductsMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _GetPlaysetProducts(DelegateGetPlaysetProducts del)
    {
        var msg = new GetPlaysetProductsMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    /// <summary>
    /// Sends the store receipt and its signature as opaque strings, together with the platform as
    /// an int, so the server can check the purchase.
    /// </summary>
    public static void _PurchasedInfluenceProduct(DelegatePurchasedInfluence del, string receipt, string signature)
    {
        var msg = new PurchasedInfluenceMessage(ConnectionManager._SessionId);
        msg.receipt = receipt;
        msg.signature = signature;
        msg.platform = (int) GetPlatform();
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _GetInfluence(DelegateGetInfluence del)
    {
        var msg = new GetInfluenceMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    /// <summary>
    /// Buys by card class, while booster and deck purchases name a product id string instead.
    /// </summary>
    public static void _PurchaseCard(DelegatePurchase del, int cardClass)
    {
        var msg = new PurchaseCardMessage(ConnectionManager._SessionId);
        msg.cardClass = cardClass;
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _PurchaseBooster(DelegatePurchaseBooster del, string productID)
    {
        var msg = new PurchaseBoosterMessage(ConnectionManager._SessionId);
        msg.productID = productID;
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _PurchaseDeck(DelegatePurchase del, string productID)
    {
        var msg = new PurchaseDeckMessage(ConnectionManager._SessionId);
        msg.productID = productID;
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    /// <summary>
    /// The faction is sent as the Faction enum's int value.
    /// </summary>
    public static void _PurchasePlayset(DelegatePurchase del, GameConstants.Faction faction)
    {
        var msg = new PurchasePlaysetMessage(ConnectionManager._SessionId);
        msg.faction = (int)faction;
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }
    #endregion

    #region Card Spoiler
    /// <summary>
    /// Fetches the card XML through ConnectionManager.Instance.GetCardXML rather than through the
    /// request buffer, with xmlDelegate as the callback.
    /// </summary>
    public static void _CardXML(DelegateXml del )
    {
        ConnectionManager.Instance.GetCardXML(xmlDelegate);
    }


    private static void xmlDelegate(string error, string xml)
    {}


    /// <summary>
    /// The voucher code is sent as entered, and the result returns through DelegateRedeemVoucher.
    /// </summary>
    public static void _RedeemVoucher(DelegateRedeemVoucher del, string voucher)
    {
        var msg = new RedeemVoucherMessage(ConnectionManager._SessionId);
        msg.voucher = voucher;
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }
    #endregion

    #region  UserInformation

    public static void _GetUserInformation(DelegateGetUserInformation del)
    {
        var msg = new GetUserInformation(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _GetUserID(DelegateGetUserID del)
    {
        var msg = new GetUserIDMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _GetUserName(DelegateGetUsername del)
    {
        var msg = new GetUserNameMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    /// <summary>
    /// The new name goes through the message constructor, and only a generic result comes back.
    /// </summary>
    public static void _ChangeUserName(DelegateResult del, string newUsername)
    {
        var msg = new SetUserNameMessage(ConnectionManager._SessionId, newUsername);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    /// <summary>
    /// Sends both the old and the new experience totals, not a difference between them.
    /// </summary>
    public static void _SetSinglePlayerExperience(DelegateSetExperienceResult del, int oldXP, int newXP)
    {
        var msg = new SetPlayerExperience(ConnectionManager._SessionId, oldXP, newXP);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }
    #endregion

    #region Quick Match

    /// <summary>
    /// Sends the chosen deck id and the client version, with a retry count of 3.
    /// </summary>
    public static void _QuickMatch(DelegateWaitForQuickMatch del, int deckId)
    {
        var quickMatchMsg = new WaitForQuickMatchMessage(ConnectionManager._SessionId);
        quickMatchMsg.deckId = deckId;
        quickMatchMsg.clientVersion = GameConstants.VERSION_NUMBER;
        _CreateAndSendMessage(del, Protocol.Https, quickMatchMsg, 3);
    }

    public static void _CancelQuickMatch(DelegateResult del)
    {
        var msg = new CancelWaitForQuickMatch(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }
    #endregion

    #region Game State

    /// <summary>
    /// Queues a single poll with no caller delegate, so its reply is handled only by _ServerReply.
    /// </summary>
    public static void _PollOnce()
    {
        var msg  = new PollMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(null, Protocol.Https, msg);
    }

    /// <summary>
    /// Builds a poll request without queuing it and hands it to ConnectionManager._StartPoll, which
    /// takes over sending it.
    /// </summary>
    public static void _StartPoll()
    {
        var msg  = new PollMessage(ConnectionManager._SessionId);
        var request = _CreateMessage(null, Protocol.Https, msg);
        ConnectionManager._StartPoll(request);
    }

    /// <summary>
    /// Same as the overload above, but the caller's delegate is also attached to the poll request.
    /// </summary>
    public static void _StartPoll(DelegateResult del)
    {
        var msg  = new PollMessage(ConnectionManager._SessionId);
        var request = _CreateMessage(del, Protocol.Https, msg);
        ConnectionManager._StartPoll(request);
    }

    /// <summary>
    /// Keep-alive message for the current session, with no caller delegate.
    /// </summary>
    public static void _StillAlive()
    {
        var msg  = new StillAliveMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(null, Protocol.Https, msg);
    }

    public static void _InitPlayer(DelegateInitPlayer del)
    {
        var msg = new InitPlayerMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _CurrentHand(DelegateCards del)
    {
        var msg = new CurrentHandMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    /// <summary>
    /// Packs the card id and class into a CardData and the board position into a CoordinateData.
    /// </summary>
    public static void _DeployCreature(DelegateResult del, int cardId, int cardClass, int x, int y)
    {
        var msg = new DeployCreatureMessage(ConnectionManager._SessionId);
        msg.card = new CardData(cardId, cardClass);
        msg.coordinate = new CoordinateData(x, y);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _EndTurn(DelegateResult del)
    {
        var msg = new EndTurnMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _Forfeit(DelegateResult del)
    {
        var msg = new ForfeitMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    /// <summary>
    /// Moving needs only the card id, not the card class, plus the target coordinate.
    /// </summary>
    public static void _MoveCreature(DelegateResult del, int cardId, int x, int y)
    {
        var msg = new MoveCreatureMessage(ConnectionManager._SessionId);
        msg.cardId = cardId;
        msg.coordinate = new CoordinateData(x, y);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    /// <summary>
    /// The three ability calls share the card and sacrifice id. They differ only in whether a
    /// target node coordinate or a target card id is added.
    /// </summary>
    public static void _ActivateAbility(DelegateResult del, int cardId, int cardClass, int sacrificeId)
    {
        var msg = new ActivateAbilityMessage(ConnectionManager._SessionId);
        msg.card = new CardData(cardId, cardClass);
        msg.sacrificeTargetId = sacrificeId;
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _ActivateAbilityTargetNode(DelegateResult del, int cardId, int cardClass, int x, int y, int sacrificeId)
    {
        var msg = new ActivateAbilityTargetNodeMessage(ConnectionManager._SessionId);
        msg.card = new CardData(cardId, cardClass);
        msg.coordinate = new CoordinateData(x, y);
        msg.sacrificeTargetId = sacrificeId;
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    public static void _ActivateAbilityTargetCreature(DelegateResult del, int cardId, int cardClass, int targetCardId, int sacrificeId)
    {
        var msg = new ActivateAbilityTargetCreatureMessage(ConnectionManager._SessionId);
        msg.card = new CardData(cardId, cardClass);
        msg.targetCardId = targetCardId;
        msg.sacrificeTargetId = sacrificeId;
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }
    #endregion

    #region Log Messages

    /// <summary>
    /// Log messages carry no session id, so they can be sent at any time.
    /// </summary>
    public static void _LogMessage(string message)
    {
        var msg = new LogMessage(message);
        _CreateAndSendMessage(null, Protocol.Https, msg);
    }
    
    public static void _StartedAIMatchMessage(DelegateStartedAIMatch del)
    {
        var msg = new StartedAIMatchMessage(ConnectionManager._SessionId);
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }

    /// <summary>
    /// Sends the WinnerInfo as given to report the end of an AI match.
    /// </summary>
    public static void _FinishedAIMatchMessage(DelegateFinishedAIMatch del, WinnerInfo winner)
    {
        var msg = new FinishedAIMatchMessage(ConnectionManager._SessionId);
        msg.winner = winner;
        _CreateAndSendMessage(del, Protocol.Https, msg);
    }
    #endregion
}
