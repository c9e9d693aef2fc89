/*
 * Declares the callback signatures of the server requests. ConnectionRequest keeps them in a list
 * and GetNextDelegate hands them out in order, by type. On a transport failure,
 * ConnectionFailedToDelegate calls them through reflection, and only when the first parameter is
 * named exactly "error", so renaming that parameter silently stops failure reports.
 */
using UnityEngine;
using System.Collections.Generic;

using GarbeRio.GameEngine;
using GarbeRio.Extraordinaries.Server;

// Callbacks of the server requests. ConnectionManager hands a finished request to its
// DelegateRequest; MessageReplyHandler then calls the caller's delegate with the reply's values.
// Those that start with "string error" get null on success.

public delegate void DelegateRequest( ConnectionRequest request );
public delegate void DelegateWWW( WWW www );
public delegate void DelegateXml( string error, string xml );

/// <summary>
/// CallDelegateResult takes the next delegate of this type in a request's list, so a request
/// holding two gets them in the order they were added.
/// </summary>
public delegate void DelegateResult( string error );
/// <summary>
/// On a connection failure every parameter after error gets its default, for example idUser 0,
/// username null, rating 0.0 and cardPool null, so handlers check error before touching the lists.
/// </summary>
public delegate void DelegateUserInfoAndCards( string error, int idUser, string username, double rating, double ratingsDeviation, int wins, int losses, int influence, int SPexperience, List<CardCountData> cardPool, List<DeckData> deckList, bool isDefaultDeckChosen );
public delegate void DelegateGetUserInformation( string error, int idUser, string username, double rating, double ratingsDeviation, int wins, int losses, int influence, int SPexperience );
public delegate void DelegateGetUserID( string error, int userId );
public delegate void DelegateGetUsername( string error, string username );
public delegate void DelegateSetExperienceResult( string error, string rewardCards );

public delegate void DelegateDeck( string error, DeckData deck );
public delegate void DelegateDecks( string error, List<DeckData> decks );
public delegate void DelegateDecksAndCardPool( string error, List<CardCountData> cardPool, List<DeckData> decks );
public delegate void DelegateDefaultDeckChosen( string error, DeckData deck, List<CardCountData> cardPool );
public delegate void DelegateGetLeaderboards( string error, List<LeaderboardPlayerData> leaderboards );
public delegate void DelegateRedeemVoucher( string error, string rewardDescription );

/// <summary>
/// These have no error parameter, so ConnectionFailedToDelegate skips them and a failed request
/// never calls them.
/// </summary>
public delegate void DelegateGetWebStoreUrl( string url );
public delegate void DelegateGetInfluenceProducts( InfluenceProduct[] products );
public delegate void DelegateGetBoosterProducts( BoosterProduct[] products );
public delegate void DelegateGetDeckProducts( List<DeckProduct> products );
public delegate void DelegateGetCardProducts( CardProduct[] products );
public delegate void DelegateGetPlaysetProducts( List<PlaysetProduct> products );
/// <summary>
/// errorCode is not named error, so a connection failure skips this delegate as well.
/// </summary>
public delegate void DelegatePurchasedInfluence( StoreError errorCode, List<string> transactionIds );
public delegate void DelegateGetInfluence( int influence );
public delegate void DelegatePurchase( string error, int newInfluence );
public delegate void DelegatePurchaseBooster( string error, CardData[] cards, int newInfluence );

public delegate void DelegateStartedAIMatch( string nick, int rating );
public delegate void DelegateFinishedAIMatch( int ratingsChange );
public delegate void DelegateWaitForQuickMatch( string error, int maxWaitTime );
/// <summary>
/// On a connection failure playerID gets default(PLAYER_ID), which is 0 and neither P1 nor P2, and
/// every string, boardLayout included, is null.
/// </summary>
public delegate void DelegateInitPlayer( string error, Player.PLAYER_ID playerID, int gridType, int randomSeed, string ownName, int ownRating, int ownHeroClass, int ownDeckSize, string opponentName, int opponentRating, int opponentHeroClass, int opponentDeckSize, int rankChangeIfWin, int rankChangeIfLose, string boardLayout );
public delegate void DelegateCards( string error, CardData[] cards );
