/*
 * Turns each server response into calls on the client. _ServerReply deserializes the response
 * text, keeps any server error on the request, and uses reflection to find the private static
 * method whose name is an underscore followed by the message's type name. Reply handlers unpack
 * the message's fields and pass them to the callback that the request holds for that delegate
 * type. When the request failed, they pass empty strings, zeros, -1 or null instead, or they log
 * the error and never call the callback. Message handlers replay the opponent's deploys, moves and
 * abilities on Game.Instance through PlayController.LocalInstance, building the cards that the
 * local grid lacks. Game, PlayController and ConnectionManager statics are the shared state, and
 * handlers that touch Game.Instance need a game to be running.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

using GarbeRio.GameEngine;
using GarbeRio.Extraordinaries.Server;

/*
 * Handler of all the reply messages from the server to
 * check if they were successful and to call appropriate methods.
 * 
 * This where all the delegates are called after a successful server request.
 * 
 * Also all error string responses are handled here. 
 * 
 * All the client delegates must have the parameters 
 * (string error, () anotherParameter, ... )
 * If an error occurred the message is set to error
 * If no error occurred the message is null and
 * one can then assume that the rest of the parameter have correct values.
 */
public static class MessageReplyHandler
{
    /// <summary>
    /// It starts with an empty delegate, so raising it with no subscribers does not need a null
    /// check.
    /// </summary>
    public static event Action DesyncronizedEvent = delegate() { };

    /// <summary>
    /// The request reports the failure to its own callbacks; this handler passes no error text of
    /// its own.
    /// </summary>
    public static void _ConnectionFailed( ConnectionRequest request )
    {
        request.ConnectionFailedToDelegate();
    }

    /// <summary>
    /// Every reply comes in here. A server error is kept on the request together with the reply that
    /// carried it, and the reply goes to the handler named after its type; a reply without a handler
    /// of its own goes to the result callback, if the request has one. Text that is no message counts
    /// as a failed connection.
    /// </summary>
    public static void _ServerReply( ConnectionRequest request )
    {
        try
        {
            // The whole body of the response is parsed as one message, so Message is replaced on
            // every reply.
            request.Message = GenericServer.MessageDeserializer.deserialize( request.Www.text );
        }
        catch ( GenericServer.MessageErrorException e )
        {
            // A MessageErrorException carries both the server's error text and the message it came
            // with, so handlers can still read fields from the message. The login reply's ban date
            // is one example. Only this exception type is caught here.
            request.Error = e.Message;
            request.Message = e.msg;
        }

        // This is reached when the text parses to nothing, or when an error exception carried no
        // message. The error text is replaced by ConnectionFailedError, so any server text is
        // lost.
        if ( request.Message == null )
        {
            request.Error = ConnectionManager.ConnectionFailedError;
            _ConnectionFailed( request );
            return;
        }

        // Dispatch depends on naming alone: a message of type LoginReply goes to _LoginReply. Only
        // private (NonPublic) static methods are searched, so the public members of this class are
        // never chosen. If a handler or a message type is renamed, the message quietly falls
        // through to the generic result callback instead.
        MethodInfo handler = typeof( MessageReplyHandler ).GetMethod( "_" + request.Message.GetType().Name, BindingFlags.NonPublic | BindingFlags.Static );
        if ( handler != null )
        {
            ( ( DelegateRequest )Delegate.CreateDelegate( typeof( DelegateRequest ), handler ) )( request );
        }
        else
        {
            // This is the path for messages that have no matching handler. Only the error, which
            // may be null, reaches the callback.
            request.CallDelegateResult( request.Error );
        }
    }

    /// <summary>
    /// An empty poll reply means nothing happened; only an error goes on to the poll's callback.
    /// </summary>
    private static void _PollReply( ConnectionRequest request )
    {
        // The fields of a poll reply are never read; it only signals that the poll was answered.
        if ( request.Error != null )
        {
            request.CallDelegateResult( request.Error );
        }
    }

    /// <summary>
    /// The server refused a move, so the game here no longer matches the server's.
    /// </summary>
    private static void _IllegalActionReply( ConnectionRequest request )
    {
        // Subscribers hear about the desync before the caller's callback sees the error.
        DesyncronizedEvent();
        request.CallDelegateResult( request.Error );
    }

    /// <summary>
    /// The quick match found a human opponent: the deck list that waits for one starts the online
    /// game. Polling goes on; the game stops it once it knows whose turn it is.
    /// </summary>
    private static void _StartGameMessage( ConnectionRequest request )
    {
        // This finds a DeckScrollList in the loaded scene, if there is one. If no deck list is
        // present, the message is ignored.
        DeckScrollList deckList = GameObject.FindObjectOfType( typeof( DeckScrollList ) ) as DeckScrollList;
        if ( deckList != null )
        {
            deckList.OpponentFound();
        }
    }

    /// <summary>
    /// Marks the end of the opponent's turn. The message carries no data, so the turn is handed
    /// over based only on which player is local.
    /// </summary>
    private static void _EndTurnMessage( ConnectionRequest request )
    {
        // A late message that arrives after the game or controller is gone is ignored and does not
        // throw. Polling is then left running.
        if ( PlayController.Instance == null || Game.Instance == null )
        {
            return;
        }

        // The opponent's id is passed because the remote player is the one ending the turn.
        // Polling stops afterwards, because it is now the local player's move.
        Player.PLAYER_ID opponentId = Game.OpponentOfPlayerID( Game.Instance.LocalPlayerID );              
        PlayController.LocalInstance.EndTurn( opponentId );
        ConnectionManager._StopPoll();
    }

    private static void _LoginReply( ConnectionRequest request )
    {
        // The cast happens before the error check. This works because a login that failed can
        // still bring its LoginReply along through the caught exception.
        GenericServer.LoginReply reply = (GenericServer.LoginReply)request.Message;

        if ( request.Error == null )
        {
            ConnectionManager._SessionId = reply.newSessionId;
            // Billing is set up, and its availability check started, only after a login that
            // succeeded.
            IABAndroid.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
            IABAndroid.startCheckBillingAvailableRequest();
        }
        else
        {
            // For a banned account, the ban date from the reply is appended to the error text. It
            // is written as year-month-day with no zero padding and no space after the text before
            // it.
            if ( request.Error.Contains("Account is banned!") )
            {
                DateTime banned = reply.banned;
                request.Error = "Account is banned!" + banned.Year + "-" + banned.Month + "-" + banned.Day;
            }
        }
        // The result callback runs on both paths, so the caller always learns how the login ended.
        _ResultDelegate( request );

    }

    /// <summary>
    /// This reply type always counts as a failure. If the server sent no error, a local one is put
    /// in so the result callback sees a non-null error.
    /// </summary>
    private static void _OldVersionReply( ConnectionRequest request )
    {
        if ( request.Error == null )
        {
            request.Error = "Client not up-to-date";
        }
        _ResultDelegate (request);
    }

    /// <summary>
    /// On an error, the error is logged and the method returns before the callback is fetched. The
    /// caller then never hears back, so the empty nick and zero rating are never passed on.
    /// </summary>
    private static void _StartedAIMatchReply( ConnectionRequest request )
    {
        string nick = string.Empty;
        int rating = 0;

        if ( request.Error == null )
        {
            StartedAIMatchReply reply = (StartedAIMatchReply)request.Message;
            nick = reply.nick;
            rating = reply.rating;

        }
        else
        {
            Debug.LogError( request.Error );
            return;
        }

        // The cast assumes the caller registered a DelegateStartedAIMatch on this request. A
        // different type would fail here.
        DelegateStartedAIMatch del = ( DelegateStartedAIMatch )request.GetNextDelegate( typeof( DelegateStartedAIMatch ) );
        del( nick, rating );

    }

    /// <summary>
    /// This has the same shape as the AI match start: a failure is only logged, and the callback
    /// runs only with the server's rating change.
    /// </summary>
    private static void _FinishedAIMatchReply( ConnectionRequest request )
    {
        int ratingsChange = 0;

        if ( request.Error == null )
        {
            FinishedAIMatchReply reply = (FinishedAIMatchReply)request.Message;
            ratingsChange = reply.ratingsChange;
        }
        else
        {
            Debug.LogError( request.Error );
            return;
        }

        DelegateFinishedAIMatch del = (DelegateFinishedAIMatch)request.GetNextDelegate(typeof(DelegateFinishedAIMatch));
        del( ratingsChange );
    }


    /// <summary>
    /// The callback is called on failure too, with an empty username next to the error.
    /// </summary>
    private static void _GetUserNameReply( ConnectionRequest request )
    {
        string username = string.Empty;

        if ( request.Error == null )
        {
            GetUserNameReply reply = (GetUserNameReply)request.Message;
            username = reply.username;
        }
        
        DelegateGetUsername del = ( DelegateGetUsername )request.GetNextDelegate( typeof( DelegateGetUsername ) );
        del( request.Error, username );

    }

    private static void _GetUserInformationReply( ConnectionRequest request ) 
    {
        // On failure the reply stays null, and the callback below gets zeros and an empty name for
        // every field.
        GetUserInformationReply reply = null;
        if ( request.Error == null )
        {
            reply = (GetUserInformationReply)request.Message;
        }

        DelegateGetUserInformation del = ( DelegateGetUserInformation )request.GetNextDelegate( typeof( DelegateGetUserInformation ) );
        if ( reply != null )
        {
            del(  request.Error,
                  reply.idUser,
                  reply.username, 
                  reply.rating,                 
                  reply.ratingsDeviation,
                  reply.wins,
                  reply.losses,
                  reply.influence,
                  reply.SPexperience );
        }
        else
        {
            del( request.Error, 0, string.Empty, 0, 0, 0, 0, 0, 0 );
        }

    }

    /// <summary>
    /// -1 is the user id passed when the request failed. Callers should check the error first.
    /// </summary>
    private static void _GetUserIDReply( ConnectionRequest request )
    {
        int userId = -1;

        if ( request.Error == null )
        {
            GenericServer.GetUserIDReply reply = (GenericServer.GetUserIDReply)request.Message;
            userId = reply.userId;
        }

        DelegateGetUserID del = ( DelegateGetUserID )request.GetNextDelegate( typeof( DelegateGetUserID ) );
        del( request.Error, userId );

    }

    /// <summary>
    /// Success at the transport level still forwards the error_description from the reply, which
    /// may be null or a voucher-specific reason. The request error is used only when the request
    /// itself failed.
    /// </summary>
    private static void _RedeemVoucherReply( ConnectionRequest request )
    {
        string rewardDescription = string.Empty;
        string error;

        if ( request.Error == null )
        {
            RedeemVoucherReply reply = (RedeemVoucherReply)request.Message;
            rewardDescription = reply.description;
            error = reply.error_description;
        }
        else
        {
            error = request.Error;
        }

        DelegateRedeemVoucher del = ( DelegateRedeemVoucher )request.GetNextDelegate( typeof( DelegateRedeemVoucher ) );
        del( error, rewardDescription );
    }

    /// <summary>
    /// On failure the callback gets a null list rather than an empty one.
    /// </summary>
    private static void _GetLeaderboardsReply( ConnectionRequest request )
    {
        List<LeaderboardPlayerData> leaderboards = null;

        if ( request.Error == null )
        {
            GetLeaderboardsReply reply = (GetLeaderboardsReply)request.Message;
            leaderboards = reply.leaderboards;
        }

        DelegateGetLeaderboards del = ( DelegateGetLeaderboards )request.GetNextDelegate( typeof( DelegateGetLeaderboards ) );
        del( request.Error, leaderboards );
    }

    #region store

    /// <summary>
    /// The url is read whether or not there was an error, and no error reaches this callback. A
    /// failed request gets whatever url the reply, if any, carries.
    /// </summary>
    private static void _GetWebStoreUrlReply( ConnectionRequest request )
    {
        GetWebStoreUrlReply reply = (GetWebStoreUrlReply)request.Message;
                
        DelegateGetWebStoreUrl del = ( DelegateGetWebStoreUrl )request.GetNextDelegate( typeof( DelegateGetWebStoreUrl ) );
        del( reply.url );
    }

    /// <summary>
    /// This and the following product-list handlers share one pattern: on an error they log it and
    /// return, so their callbacks run only with a product array or list from the server.
    /// </summary>
    private static void _GetInfluenceProductsReply( ConnectionRequest request )
    {
        InfluenceProduct[] products = null;

        if ( request.Error == null )
        {
            GetInfluenceProductsReply reply = (GetInfluenceProductsReply)request.Message;
            products = reply.products;
        }
        else
        {
            Debug.LogError( request.Error );
            return;
        }

        DelegateGetInfluenceProducts del = ( DelegateGetInfluenceProducts )request.GetNextDelegate( typeof( DelegateGetInfluenceProducts ) );
        del( products );
    }

    private static void _GetBoosterProductsReply( ConnectionRequest request )
    {
        BoosterProduct[] products = null;
       
        if ( request.Error == null )
        {
            GetBoosterProductsReply reply = (GetBoosterProductsReply)request.Message;
            products = reply.products;            
        }
        else
        {
            Debug.LogError( request.Error );
            return;
        }

        DelegateGetBoosterProducts del = ( DelegateGetBoosterProducts )request.GetNextDelegate( typeof( DelegateGetBoosterProducts ) );
        del(  products );
    }

    private static void _GetDeckProductsReply( ConnectionRequest request )
    {
        List<DeckProduct> products = null;

        if ( request.Error == null )
        {
            GetDeckProductsReply reply = (GetDeckProductsReply)request.Message;
            products = reply.products;
        }
        else
        {
            Debug.LogError( request.Error );
            return;
        }

        DelegateGetDeckProducts del = ( DelegateGetDeckProducts )request.GetNextDelegate( typeof( DelegateGetDeckProducts ) );
        del( products );
    }

    private static void _GetCardProductsReply( ConnectionRequest request )
    {
        CardProduct[] products = null;
        if ( request.Error == null )
        {
            GetCardProductsReply reply = (GetCardProductsReply)request.Message;
            products = reply.products;
        }
        else
        {
            Debug.LogError( request.Error );
            return;
        }

        DelegateGetCardProducts del = ( DelegateGetCardProducts )request.GetNextDelegate( typeof( DelegateGetCardProducts ) );
        del( products );
    }

    private static void _GetPlaysetProductsReply( ConnectionRequest request )
    {
        List<PlaysetProduct> products = null;
        if ( request.Error == null )
        {
            GetPlaysetProductsReply reply = (GetPlaysetProductsReply)request.Message;
            products = reply.products;
        }
        else
        {
            Debug.LogError( request.Error );
            return;
        }

        DelegateGetPlaysetProducts del = ( DelegateGetPlaysetProducts )request.GetNextDelegate( typeof( DelegateGetPlaysetProducts ) );
        del( products );
    }
    
    /// <summary>
    /// The callback is fetched first but called only on success. It then gets the store errorCode
    /// from the reply, which can report a failure even when the request succeeded. A request error
    /// is only logged.
    /// </summary>
    private static void _PurchasedInfluenceReply( ConnectionRequest request )
    {
        DelegatePurchasedInfluence del = ( DelegatePurchasedInfluence )request.GetNextDelegate( typeof( DelegatePurchasedInfluence ) );
        List<string> transactionIds = null;
        StoreError errorCode = StoreError.OK;

        if ( request.Error == null )
        {
            PurchasedInfluenceReply reply = (PurchasedInfluenceReply)request.Message;
            transactionIds = reply.transactionIds;
            errorCode = reply.errorCode;

            del( errorCode, transactionIds );
        }
        else
        {
            Debug.LogError( request.Error );
        }
    }
            
    #endregion
        
    /// <summary>
    /// The -1 default is never passed on, because an error returns before the callback.
    /// </summary>
    private static void _GetInfluenceReply( ConnectionRequest request )
    {
        DelegateGetInfluence del = ( DelegateGetInfluence )request.GetNextDelegate( typeof( DelegateGetInfluence ) );
        int influence = -1;

        if ( request.Error == null )
        {
            GetInfluenceReply reply = (GetInfluenceReply)request.Message;
            influence = reply.influence;
        }
        else
        {
            Debug.LogError( request.Error );
            return;
        }

        del( influence );
    }

    /// <summary>
    /// Card, deck and playset purchases all report through DelegatePurchase. On failure they pass
    /// -1 as the new influence next to the error.
    /// </summary>
    private static void _PurchaseCardReply( ConnectionRequest request )
    {
        DelegatePurchase del = ( DelegatePurchase )request.GetNextDelegate( typeof( DelegatePurchase ) );
        int newInfluence = -1;

        if ( request.Error == null )
        {
            PurchaseCardReply reply = (PurchaseCardReply)request.Message;
            newInfluence = reply.newInfluence;
        }

        del( request.Error, newInfluence );
    }

    private static void _PurchaseBoosterReply( ConnectionRequest request )
    {
        // A booster purchase also returns the cards it granted. Those are null on failure, along
        // with the -1 influence.
        DelegatePurchaseBooster del = ( DelegatePurchaseBooster )request.GetNextDelegate( typeof( DelegatePurchaseBooster ) );   
        int newInfluence            = -1;
        CardData[] cards            = null;

        if ( request.Error == null )
        {
            PurchaseBoosterReply reply = (PurchaseBoosterReply)request.Message;
            newInfluence = reply.newInfluence;
            cards = reply.cards;
        }

        del( request.Error, cards, newInfluence );
    }

    private static void _PurchaseDeckReply( ConnectionRequest request )
    {
        DelegatePurchase del = ( DelegatePurchase )request.GetNextDelegate( typeof( DelegatePurchase ) );
        int newInfluence = -1;

        if ( request.Error == null )
        {
            PurchaseDeckReply reply = (PurchaseDeckReply)request.Message;
            newInfluence = reply.newInfluence;            
        }

        del( request.Error, newInfluence );
    }

    private static void _PurchasePlaysetReply( ConnectionRequest request )
    {
        DelegatePurchase del = ( DelegatePurchase )request.GetNextDelegate( typeof( DelegatePurchase ) );
        int newInfluence = -1;

        if ( request.Error == null )
        {
            PurchasePlaysetReply reply = (PurchasePlaysetReply)request.Message;
            newInfluence = reply.newInfluence;
        }

        del( request.Error, newInfluence );
    }

    /// <summary>
    /// Gathers the match setup sent when a game starts. On failure every value keeps its default,
    /// and the callback still runs with the error.
    /// </summary>
    private static void _InitPlayerReply( ConnectionRequest request )
    {
        Player.PLAYER_ID thePlayer  = Player.PLAYER_ID.P1;
        int randomSeed              = 0;
        //game mode is not used.
        int gameMode                = 0;
        string boardLayout          = string.Empty;

        int ownRating               = 0;
        string ownName              = string.Empty;
        int ownHeroClass            = 0;
        int ownDeckSize             = 0;

        int opponentRating          = 0;
        string opponentName         = string.Empty;
        int opponentHeroClass       = 0;
        int opponentDeckSize        = 0;

        int rankChangeIfWon         = 0;
        int rankChangeIfLost        = 0;

        if ( request.Error == null )
        {
            InitPlayerReply reply = (InitPlayerReply)request.Message;

            thePlayer   = Player.PLAYER_ID.P1;
            randomSeed  = reply.randomSeed;
            boardLayout = reply.boardLayout;
           
            // Only playerId 2 makes the local player P2. A value of 1, or any other number, leaves
            // the default of P1.
            if( reply.playerId == 2 )
            {
                thePlayer = Player.PLAYER_ID.P2;
            }

            ownName             = reply.ownName;
            ownRating           = reply.ownRating;
            ownHeroClass        = reply.ownHeroClass;
            ownDeckSize         = reply.ownDeckSize;

            opponentName        = reply.opponentName;
            opponentRating      = reply.opponentRating;
            opponentHeroClass   = reply.opponentHeroClass;
            opponentDeckSize    = reply.opponentDeckSize;

            rankChangeIfWon     = reply.rankChangeIfWon;
            rankChangeIfLost    = reply.rankChangeIfLost;
        }

        DelegateInitPlayer del = ( DelegateInitPlayer )request.GetNextDelegate( typeof( DelegateInitPlayer ) );
        // gameMode is always passed as 0.
        del( request.Error, 
             thePlayer, 
             gameMode, 
             randomSeed,
             ownName,
             ownRating,
             ownHeroClass, 
             ownDeckSize, 
             opponentName, 
             opponentRating, 
             opponentHeroClass,
             opponentDeckSize, 
             rankChangeIfWon, 
             rankChangeIfLost,             
             boardLayout );
    }
        
    private static void _WaitForQuickMatchReply( ConnectionRequest request )
    {
        // AI_MATCH_WAIT_TIME is passed to the callback only when the request failed. Otherwise the
        // server's value is used.
        int maxWaitTime = GameConstants.AI_MATCH_WAIT_TIME;
        if ( request.Error == null )
        {
            GenericServer.WaitForQuickMatchReply reply = (GenericServer.WaitForQuickMatchReply)request.Message;

            maxWaitTime = reply.maxWaitTime;            
        }
        
        DelegateWaitForQuickMatch del = ( DelegateWaitForQuickMatch )request.GetNextDelegate( typeof( DelegateWaitForQuickMatch ) );
        del( request.Error, maxWaitTime );
    }
    
    /// <summary>
    /// The cards of the current hand are passed on as they arrived. They are null when the request
    /// failed.
    /// </summary>
    private static void _CurrentHandReply( ConnectionRequest request )
    {
        GarbeRio.Extraordinaries.Server.CardData[] cardsOut = null;

        if ( request.Error == null )
        {
            CurrentHandReply reply = (CurrentHandReply)request.Message;
            cardsOut = reply.cards;
           
        }

        DelegateCards del = ( DelegateCards )request.GetNextDelegate( typeof( DelegateCards ) );
        del( request.Error, cardsOut );
    }

    /// <summary>
    /// Replays an opponent's deploy. A copy of the card is built for the opponent and put in their
    /// hand before DeployCreature is called. This handler and the other move handlers below read
    /// Game.Instance with no null check, so they need a game to be running.
    /// </summary>
    private static void _DeployCreatureMessage( ConnectionRequest request )
    {
        Player.PLAYER_ID opponentId = Game.OpponentOfPlayerID( Game.Instance.LocalPlayerID );
        DeployCreatureMessage deployMessage = request.Message as DeployCreatureMessage;
        // The target node is looked up from the message's x and y coordinates on the local grid.
        Node node = Game.Instance.Grid.GetNode( deployMessage.coordinate.x, deployMessage.coordinate.y );
        Card creature = CardManager.GetCopyOfCard( Game.Instance,
                                                   deployMessage.card.cardClass,
                                                   deployMessage.card.id,
                                                   opponentId );
        Game.Instance.PlayerWithID( opponentId ).HandCards.Add( creature );
        // The card is passed using the as operator, so a card class that is not a Creature arrives
        // as null.
        PlayController.LocalInstance.DeployCreature( opponentId, creature as Creature, node );
    }

    /// <summary>
    /// The creature must already be on the grid: it is looked up only by the id sent by the server,
    /// and no copy is built.
    /// </summary>
    private static void _MoveCreatureMessage( ConnectionRequest request )
    {
        MoveCreatureMessage moveMessage = request.Message as MoveCreatureMessage;
        Card creature = Game.Instance.Grid.GetCardWithID( moveMessage.cardId );
        Node node = Game.Instance.Grid.GetNode( moveMessage.coordinate.x, moveMessage.coordinate.y );
        Player.PLAYER_ID opponentId = Game.OpponentOfPlayerID( Game.Instance.LocalPlayerID );
        PlayController.LocalInstance.MoveCreature( opponentId, creature as Creature, node );
    }

    /// <summary>
    /// Replays an opponent's ability. If the card is not on the grid, as with a card played from
    /// the hand, a copy is built for the opponent and added to their hand first.
    /// </summary>
    private static void _ActivateAbilityMessage( ConnectionRequest request )
    {
        Player.PLAYER_ID opponentId = Game.OpponentOfPlayerID( Game.Instance.LocalPlayerID );
        Player opponent = Game.Instance.OpposingPlayer;
        ActivateAbilityMessage abilityMessage = request.Message as ActivateAbilityMessage;
        Card toActivate = Game.Instance.Grid.GetCardWithID( abilityMessage.card.id );

        if ( toActivate == null )
        {
            toActivate = CardManager.GetCopyOfCard( Game.Instance,
                                                    abilityMessage.card.cardClass,
                                                    abilityMessage.card.id,
                                                    opponentId );
            // A copy that cannot be built ends the replay with only a log line, which leaves the
            // local game behind the server.
            if ( toActivate == null )
            {
                Debug.LogError( "Card required to activate ability not found." );
                return;
            }
            opponent.HandCards.Add( toActivate );
        }

        // Whatever the grid returns for sacrificeTargetId is stored on the ability before it is
        // activated, so the activation can read the chosen sacrifice.
        Card chosenSacrifice = Game.Instance.Grid.GetCardWithID( abilityMessage.sacrificeTargetId );
        toActivate.Ability.chosenSacrifice = chosenSacrifice;
        PlayController.LocalInstance.ActivateAbility( opponentId, toActivate );
    }

    /// <summary>
    /// Works the same way as _ActivateAbilityMessage, but also looks up a target node from the
    /// message coordinates. The node is resolved before the card check.
    /// </summary>
    private static void _ActivateAbilityTargetNodeMessage( ConnectionRequest request )
    {
        Player.PLAYER_ID opponentId = Game.OpponentOfPlayerID( Game.Instance.LocalPlayerID );
        Player opponent = Game.Instance.OpposingPlayer;
        ActivateAbilityTargetNodeMessage abilityMessage = request.Message as ActivateAbilityTargetNodeMessage;
        Card toActivate = Game.Instance.Grid.GetCardWithID( abilityMessage.card.id );
        Node node = Game.Instance.Grid.GetNode( abilityMessage.coordinate.x, abilityMessage.coordinate.y );

        if ( toActivate == null )
        {
            toActivate = CardManager.GetCopyOfCard( Game.Instance,
                                                    abilityMessage.card.cardClass,
                                                    abilityMessage.card.id,
                                                    opponentId );
            if ( toActivate == null )
            {
                Debug.LogError( "Card required to activate ability not found." );
                return;
            }
            opponent.HandCards.Add( toActivate );
        }

        Card chosenSacrifice = Game.Instance.Grid.GetCardWithID( abilityMessage.sacrificeTargetId );
        toActivate.Ability.chosenSacrifice = chosenSacrifice;
        PlayController.LocalInstance.ActivateAbilityWithTargetNode( opponentId, toActivate, node );
    }

    /// <summary>
    /// Same as above, but the target is a creature on the grid, looked up by targetCardId.
    /// </summary>
    private static void _ActivateAbilityTargetCreatureMessage( ConnectionRequest request )
    {
        Player.PLAYER_ID opponentId = Game.OpponentOfPlayerID( Game.Instance.LocalPlayerID );
        Player opponent = Game.Instance.OpposingPlayer;
        ActivateAbilityTargetCreatureMessage abilityMessage = request.Message as ActivateAbilityTargetCreatureMessage;
        Card toActivate = Game.Instance.Grid.GetCardWithID( abilityMessage.card.id );
        Card target = Game.Instance.Grid.GetCardWithID( abilityMessage.targetCardId );

        // A new copy is built when either the card or the target is missing from the grid. It is
        // added to the hand only when it and the target exist; otherwise the message is dropped.
        if ( toActivate == null || target == null )
        {
            toActivate = CardManager.GetCopyOfCard( Game.Instance,
                                                    abilityMessage.card.cardClass,
                                                    abilityMessage.card.id,
                                                    opponentId );
            if ( toActivate == null || target == null )
            {
                Debug.LogError( "Information to activate ability not found." );
                return;
            }
            opponent.HandCards.Add( toActivate );
        }

        Card chosenSacrifice = Game.Instance.Grid.GetCardWithID( abilityMessage.sacrificeTargetId );
        toActivate.Ability.chosenSacrifice = chosenSacrifice;
        PlayController.LocalInstance.ActivateAbilityWithTargetCreature( opponentId, toActivate, target as Creature );
    }

    /// <summary>
    /// This is the shared path for replies whose callback takes only the error string, such as
    /// login and old version.
    /// </summary>
    private static void _ResultDelegate( ConnectionRequest request )
    {
        DelegateResult del = ( DelegateResult )request.GetNextDelegate( typeof( DelegateResult ) );
        del( request.Error );
    }

    /// <summary>
    /// The callback receives a fixed error text in place of any server error, so callers can tell
    /// this removal apart.
    /// </summary>
    private static void _RemovedFromQuickMatchQueue( ConnectionRequest request ) 
    {
        string errorMessage = "Same account joined quickmatch queue";
        request.CallDelegateResult( errorMessage );
    }

    /// <summary>
    /// Ends a running game when the server reports that no game exists. If no game is running,
    /// nothing happens.
    /// </summary>
    private static void _NoGameMessage( ConnectionRequest request ) 
    {
        NoGameMessage message = (NoGameMessage)request.Message;

        if ( Game.Instance != null )
        {
            // Polling stops even when the game is already over; only the GameOver call is skipped.
            ConnectionManager._StopPoll();
            if ( Game.Instance.IsGameOver() ) //already game over
                return;

            Player.PLAYER_ID winner;
            // Self gives the win to the local player, and Opponent gives it to the opposing
            // player. Any other value records a win for the local player as LOST_CONNECTION and
            // ignores expired.
            if ( message.winnerInfo == WinnerInfo.Self )
            {
                winner = Game.Instance.LocalPlayerID;
            }
            else if ( message.winnerInfo == WinnerInfo.Opponent )
            {
                winner = Game.Instance.OpposingPlayer.PlayerID;
            }
            else
            {
                winner = Game.Instance.LocalPlayerID;
                Game.Instance.GameOver( winner, Game.VictoryType.LOST_CONNECTION );
                return;
            }

            // If the match ran out of time it ends as TIME_OUT; otherwise it is treated as a
            // FORFEIT.
            if ( message.expired )
            {
                Game.Instance.GameOver( winner, Game.VictoryType.TIME_OUT );
            }
            else
            {
                Game.Instance.GameOver( winner, Game.VictoryType.FORFEIT );
            }
        }
    }

    /// <summary>
    /// The reply's fields are read whatever the error, so the message must be present even when the
    /// request failed.
    /// </summary>
    private static void _GetDecksAndCardPoolReply( ConnectionRequest request )
    {
        GetDecksAndCardPoolReply reply = (GetDecksAndCardPoolReply)request.Message;

        DelegateDecksAndCardPool del = ( DelegateDecksAndCardPool )request.GetNextDelegate( typeof( DelegateDecksAndCardPool ) );
        del( request.Error, reply.cardPool, reply.decks );
    }

    #region decks

    /// <summary>
    /// Saving decks returns the decks as the server now stores them. The callback gets them
    /// together with the request error.
    /// </summary>
    private static void _SaveDecksReply( ConnectionRequest request )
    {
        SaveDecksReply reply = (SaveDecksReply)request.Message;
        List<DeckData> decksOut = reply.decks;

        DelegateDecks del = ( DelegateDecks )request.GetNextDelegate( typeof( DelegateDecks ) );
        del(request.Error, decksOut);
    }

   
    private static void _SaveDeckReply( ConnectionRequest request )
    {
        SaveDeckReply reply = (SaveDeckReply)request.Message;
        DeckData deck = reply.deck;

        DelegateDeck del = ( DelegateDeck )request.GetNextDelegate( typeof( DelegateDeck ) );
        del(request.Error, deck);
    }

    /// <summary>
    /// This handler and _ChooseDefaultDeckReply pass the error field from the reply to their
    /// callbacks, not request.Error.
    /// </summary>
    private static void _DeleteDeckReply( ConnectionRequest request )
    {
        DeleteDeckReply reply = (DeleteDeckReply)request.Message;
        DeckData deck = reply.deck;

        DelegateDeck del = ( DelegateDeck )request.GetNextDelegate( typeof( DelegateDeck ) );
        del(reply.error, deck);
    }

    /// <summary>
    /// A synchronised deck reports the same way as a saved one: the server's copy of the deck goes
    /// to the DelegateDeck callback.
    /// </summary>
    private static void _SynchroniseDeckReply( ConnectionRequest request )
    {
        SynchroniseDeckReply reply = (SynchroniseDeckReply)request.Message;
        DeckData deck = reply.deck;

        DelegateDeck del = ( DelegateDeck )request.GetNextDelegate( typeof( DelegateDeck ) );
        del(request.Error, deck);
    }

    #endregion //decks

    #region experience and cardpoolupdate

    /// <summary>
    /// The reward cards come as a single string from the reply and are passed on unparsed.
    /// </summary>
    private static void _SetPlayerExperienceReply( ConnectionRequest request )
    {
        SetPlayerExperienceReply reply = (SetPlayerExperienceReply)request.Message;
        string cardsOut = reply.rewardCards;

        DelegateSetExperienceResult del = ( DelegateSetExperienceResult )request.GetNextDelegate( typeof( DelegateSetExperienceResult ) );
        del(request.Error, cardsOut);
    }

    private static void _GetUserInfoAndCardsReply( ConnectionRequest request )
    {
        // The user info is dereferenced without a null check, so the reply must always carry it.
        GetUserInfoAndCardsReply reply = (GetUserInfoAndCardsReply)request.Message;
        UserInformation userInfo = reply.userInfo;
        
        DelegateUserInfoAndCards del = ( DelegateUserInfoAndCards )request.GetNextDelegate( typeof( DelegateUserInfoAndCards ) );
        del(request.Error, userInfo.userId,
                           userInfo.username,
                           userInfo.rating,
                           userInfo.ratingsDeviation,
                           userInfo.wins,                        
                           userInfo.losses,
                           userInfo.influence, 
                           userInfo.SPexperience, 
                           reply.cardPool, 
                           reply.deckList, 
                           reply.isDefaultDeckChosen);
    }

    #endregion

    /// <summary>
    /// Returns both the chosen deck and the updated card pool, so the caller can refresh both from
    /// one reply.
    /// </summary>
    private static void _ChooseDefaultDeckReply( ConnectionRequest request )
    {
        ChooseDefaultDeckReply reply = (ChooseDefaultDeckReply)request.Message;
        DeckData deck = reply.deck;
        List<CardCountData> cardPool = reply.cardPool;

        DelegateDefaultDeckChosen del = ( DelegateDefaultDeckChosen )request.GetNextDelegate( typeof( DelegateDefaultDeckChosen ) );
        del(reply.error, deck, cardPool);
    }

    private static void _CardXMLReply( WWW www )
    {
    }
    
    private static void CallDelegateConnectionFailed( ConnectionRequest request ) {
    }
}
