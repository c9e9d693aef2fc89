/*
 * Stores player settings, login details, decks and the card pool in PlayerPrefs. Login values, the
 * last-used account, and deck and card pool data pass through EncryptString and DecryptString, and
 * so do the key names for decks and the card pool. Decks and the card pool are keyed by the
 * account that GetLastUsedAccount returns, so SaveLastUsedAccount has to run before those are
 * saved or loaded for a new account. Decks are flattened to comma-separated text by
 * DeckDataToString and rebuilt by StringToDeckData and StringToCardList.
 */
using UnityEngine;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;


// Static class to manage loading and saving player preferences
public static class SaveManager
{
	// some keys
	private static bool useCryption = true;
	/// <summary>
	/// Flag key: GetLoginAccountName and GetLoginPassword decrypt their stored values only while
	/// this holds 1 or more, and CleanLoginInfo deletes it.
	/// </summary>
	private static string keyLoginInfoCrypted = "Login";
	private static string keyLoginAccountName = "LoginAccountName";
	private static string keyLoginPassword = "LoginPassword";
	private static string keyLoginRememberMe = "LoginRememberMe";
	private static string keyChosenDeck = "ChosenDeck";
	private static string keyMusicOn = "MusicOn";
	private static string keySoundFxOn = "SoundFxOn";
	private static string keySPexperience = "SPexperience";
	private static string keyDeckSaveSlot = "DeckSaveSlot";
	private static string keyCardPoolCards = "CardPoolCards";
	private static string keyLastUsedAccount = "LastUsedAccount";
	private static string keyPixelPerfect = "PixelPerfect";
	private static string keyShowTips = "ShowTips";

	public static void SetLoginInformation(string accountName, string password)
	{
		string tempName = EncryptString(accountName);		
		string tempPassword = EncryptString(password);
		
		// Setting the flag to 1 tells the getters to decrypt these values; remember-me is also
		// switched on here.
		PlayerPrefs.SetInt(keyLoginInfoCrypted, 1);
		PlayerPrefs.SetString(keyLoginAccountName, tempName);
		PlayerPrefs.SetString(keyLoginPassword, tempPassword);
		SetLoginRememberMe(true);
		PlayerPrefs.Save();
	}

	public static void SetLoginRememberMe(bool remember)
	{
		int iRemember=0;
		if(remember)
			iRemember = 1;
		
		PlayerPrefs.SetInt(keyLoginRememberMe, iRemember);
		PlayerPrefs.Save();
	}

	public static bool GetLoginRememberMe()
	{
		if(!PlayerPrefs.HasKey(keyLoginRememberMe))
			return false;
		int iRemember = PlayerPrefs.GetInt(keyLoginRememberMe);
		// Any stored value other than 1 counts as false.
		if(iRemember == 1)
			return true;
		return false;
	}

	private static bool IsLoginInfoCrypted()
	{
		if(!PlayerPrefs.HasKey(keyLoginInfoCrypted))
			return false;
		if(PlayerPrefs.GetInt(keyLoginInfoCrypted) < 1)
			return false;
		return true;
	}
	
	public static string GetLoginAccountName()
	{
		if(!PlayerPrefs.HasKey(keyLoginAccountName))
			return null;		
		string lockedText = PlayerPrefs.GetString(keyLoginAccountName);
		// Without the flag the stored text is returned as it is, with no decryption.
		if(IsLoginInfoCrypted())
			lockedText = DecryptString(lockedText);		
		return lockedText;
	}
	
	public static string GetLoginPassword()
	{
		if(!PlayerPrefs.HasKey(keyLoginPassword))
			return null;		
		string lockedText = PlayerPrefs.GetString(keyLoginPassword);
		if(IsLoginInfoCrypted())
			lockedText = DecryptString(lockedText);		
		return lockedText;
	}
	
	public static void CleanLoginInfo()
	{
		PlayerPrefs.DeleteKey(keyLoginInfoCrypted);
		PlayerPrefs.DeleteKey(keyLoginAccountName);
		PlayerPrefs.DeleteKey(keyLoginPassword);
		// Remember-me is written as 0 rather than deleted, so GetLoginRememberMe returns false
		// either way.
		SetLoginRememberMe(false);
		PlayerPrefs.Save();
	}

	public static void SetCameraPixelPerfect(bool pp)
	{
		PlayerPrefs.SetInt(keyPixelPerfect, System.Convert.ToInt32(pp));
	}

	public static bool GetCameraPixelPerfect()
	{
		// An absent key reads as 0, so pixel-perfect defaults to off; any nonzero int reads as
		// true.
		return System.Convert.ToBoolean(PlayerPrefs.GetInt(keyPixelPerfect, 0));
	}

	public static bool GetShowTips()
	{
		// Tips default to shown while the key has never been written.
		return System.Convert.ToBoolean(PlayerPrefs.GetInt(keyShowTips, 1));
	}

	public static void SetShowTips(bool showTips)
	{
		PlayerPrefs.SetInt(keyShowTips, System.Convert.ToInt32(showTips));
	}


	public static void SetChosenDeck(int saveslot)
	{
		PlayerPrefs.SetInt(keyChosenDeck, saveslot);
	}

	public static int GetLastChosenDeck()
	{
		// -1 means no deck has been chosen yet.
		if(!PlayerPrefs.HasKey(keyChosenDeck))
			return -1;
		return PlayerPrefs.GetInt(keyChosenDeck);
	}

	public static void SetAudioPreferences(bool musicOn, bool soundFxOn)
	{
		int music = 0;  //false
		if(musicOn)
			music = 1;  //true
		int soundFx = 0;
		if(soundFxOn)
			soundFx = 1;

		PlayerPrefs.SetInt(keyMusicOn, music);
		PlayerPrefs.SetInt(keySoundFxOn, soundFx);
	}

	public static void GetAudioPreferences(out bool musicOn, out bool soundFxOn)
	{
		// Both default to on while their key is absent; any nonzero stored value means on.
		musicOn = true;
		soundFxOn = true;
		if(PlayerPrefs.HasKey(keyMusicOn))
		{
			musicOn = (PlayerPrefs.GetInt(keyMusicOn) == 0)? false : true;
		}
		if(PlayerPrefs.HasKey(keySoundFxOn))
		{
			soundFxOn = (PlayerPrefs.GetInt(keySoundFxOn) == 0)? false : true;
		}
	}

	public static void SetSPexperience(int experience)
	{
		PlayerPrefs.SetInt(keySPexperience, experience);
	}

	public static int GetSPexperience()
	{
		if(PlayerPrefs.HasKey(keySPexperience))
		{
			return PlayerPrefs.GetInt(keySPexperience);
		}
		return 0;
	}

	// Deletes the Single Player save file
	public static void ClearSinglePlayerSave()
	{
		if(PlayerPrefs.HasKey(keySPexperience))
		{
			PlayerPrefs.DeleteKey(keySPexperience);
		}
	}

	public static void SaveDecks(List<DeckData> decks)
	{
		foreach(DeckData deck in decks)
		{
			SaveDeck(deck);
		}
	}

	public static void SaveDeck(DeckData deck)
	{
		// The key joins the prefix, the slot number and the last-used account, so slot 3 for
		// account "acct" is "DeckSaveSlot3acct" before encryption and each account keeps its own
		// slots.
		string accountName = GetLastUsedAccount();
		string strDeck = DeckDataToString(deck);
		string crypEncodedDeck = EncryptString(strDeck);
		string tempDeckKey = keyDeckSaveSlot + deck.saveSlot + accountName;
		// LoadDeck and DeleteDeck build the same key text and encrypt it again, so they only find
		// this entry if EncryptString gives the same output for the same input.
		string deckIndexKey = EncryptString(tempDeckKey);

		// Clears whatever is already in this slot before the new deck is written.
		DeleteDeck(deck.saveSlot);

		PlayerPrefs.SetString(deckIndexKey, crypEncodedDeck);
		PlayerPrefs.Save();
	}

	public static void DeleteDeck(int saveSlot)
	{
		string accountName = GetLastUsedAccount();
		string tempDeckKey = keyDeckSaveSlot + saveSlot + accountName;
		string deckIndexKey = EncryptString(tempDeckKey);

		PlayerPrefs.DeleteKey(deckIndexKey);
		PlayerPrefs.Save();
	}

	public static List<DeckData> LoadAllDecks()
	{
		List<DeckData> decks=null;
		// Scans the fixed slots 0 to 17 and returns null, not an empty list, when no slot holds a
		// deck.
		for(int i=0; i<18; i++)
		{
			DeckData deck = LoadDeck(i);
			if(deck != null)
			{
				if(decks == null)
					decks = new List<DeckData>();
				decks.Add(deck);
			}
		}
		return decks;
	}
	
	public static DeckData LoadDeck(int saveSlot)
	{
		string accountName = GetLastUsedAccount();
		string tempDeckKey = keyDeckSaveSlot + saveSlot + accountName;
		string deckIndexKey = EncryptString(tempDeckKey);
		if(!PlayerPrefs.HasKey(deckIndexKey))
			return null;		
		string crypEncodedDeck = PlayerPrefs.GetString(deckIndexKey);		
		// Convert throws inside StringToDeckData if the decrypted text does not parse.
		string strDeck = DecryptString(crypEncodedDeck);		
		return StringToDeckData(strDeck);		
	}


	public static void SaveCardPool(List<CardCountData> cardPool)
	{
		string accountName = GetLastUsedAccount();
		// There is one card pool entry per account, under the encrypted key "CardPoolCards" plus
		// the account name.
		string tempPoolKey = keyCardPoolCards + accountName;
		string cardPoolIndexKey = EncryptString(tempPoolKey);

		string strPool = CardListToString(cardPool);
		string crypEncodedPool = EncryptString(strPool);

		PlayerPrefs.SetString(cardPoolIndexKey, crypEncodedPool);
		PlayerPrefs.Save();
	}
	
	public static List<CardCountData> LoadCardPool()
	{
		string accountName = GetLastUsedAccount();
		string tempPoolKey = keyCardPoolCards + accountName;
		string cardPoolIndexKey = EncryptString(tempPoolKey);

		if(!PlayerPrefs.HasKey(cardPoolIndexKey))
			return null;		
		string crypEncodedPool = PlayerPrefs.GetString(cardPoolIndexKey);		
		string strPool = DecryptString(crypEncodedPool);		
		return StringToCardList(strPool);		
	}

	public static void SaveLastUsedAccount(string accountName)
	{
		// GetLastUsedAccount decrypts this value, and the result becomes part of every deck and
		// card pool key.
		string tempName = EncryptString(accountName);
		
		PlayerPrefs.DeleteKey(keyLastUsedAccount);
		PlayerPrefs.SetString(keyLastUsedAccount, tempName);
		PlayerPrefs.Save();
	}

	public static string GetLastUsedAccount()
	{
		string lockedText = PlayerPrefs.GetString(keyLastUsedAccount);		
		return DecryptString(lockedText);
	}





	#region PRIVATE

	public static string DeckDataToString(DeckData deck)
	{
		string strDeck = string.Empty;
		// The output is deckId, saveSlot, heroId, lastEdited and then the card pairs; deck 7 in
		// slot 3 with hero 12 and cards 101x2 and 205x1 gives "7,3,12,<lastEdited>,101,2,205,1".
		strDeck = strDeck + deck.deckId + ",";
		strDeck = strDeck + deck.saveSlot + ",";
		strDeck = strDeck + deck.heroId + ",";
		strDeck = strDeck + deck.lastEdited + ",";
		strDeck = strDeck + CardListToString (deck.cards);
		
		return strDeck;
	}
	public static DeckData StringToDeckData(string text)
	{
		DeckData deck = new DeckData ();
		// Fields 0 to 3 are fixed and the card pairs start at index 4; a deck with no cards ends
		// in a comma, so index 4 is an empty field that StringToCardList skips.
		string[] values = text.Split(',');
		deck.deckId = System.Convert.ToInt32(values [0]);
		deck.saveSlot = System.Convert.ToInt32(values [1]);
		deck.heroId = System.Convert.ToInt32(values [2]);
		// Convert.ToDateTime reads back the text DeckDataToString wrote with the current culture's
		// date format.
		deck.lastEdited = System.Convert.ToDateTime(values [3]);
		deck.cards = StringToCardList(values, 4);
		
		return deck;
	}

	public static string CardListToString(List<CardCountData> cards)
	{
		string strCards = string.Empty;
		foreach(CardCountData cCount in cards)
		{
			strCards += cCount.cardClass + "," + cCount.count + ",";
		}
		// Drops the trailing comma, so "101,2,205,1," becomes "101,2,205,1". An empty list gives "".
		strCards = strCards.TrimEnd(',');
		return strCards;
	}

	public static List<CardCountData> StringToCardList(string text)
	{
		string[] values = text.Split(',');
		return StringToCardList(values, 0);
	}

	/// <summary>
	/// Reads class and count pairs from startIndex. An unpaired last value is dropped, an empty
	/// field (an empty list) is skipped, and a non-numeric field throws FormatException.
	/// </summary>
	public static List<CardCountData> StringToCardList(string[] text, int startIndex)
	{
		List<CardCountData> cards = new List<CardCountData>();

		bool first = true;
		CardCountData cCount = null;
		int length = text.Length;
		for(int i=startIndex; i<length; i++)
		{
			if(text[i].Length == 0)
				continue;
			// Fields alternate: the first of a pair creates a CardCountData holding the class, and
			// the second sets its count and adds it, so "101,2,205" yields only (101,2).
			if(first)
			{
				cCount = new CardCountData();
				cCount.cardClass = System.Convert.ToInt32(text[i]);
				first = false;
			}
			else
			{
				cCount.count = System.Convert.ToInt32(text[i]);
				cards.Add(cCount);
				first = true;
			}
		}
		
		return cards;
	}

	private static string EncryptString(string text)
	{
		string tempText = text;
		// While useCryption is false, text passes through unchanged, and that also changes every
		// deck and card pool key name, so data saved under one setting is not found under the
		// other.
		if(useCryption)
			tempText = Cryptography.Encrypt(text);
		return tempText;
	}

	private static string DecryptString(string text)
	{
		// Mirrors EncryptString: Cryptography.Decrypt runs only while useCryption is set.
		string tempText = text;
		if(useCryption)
			tempText = Cryptography.Decrypt(text);
		return tempText;
	}

	#endregion
}
