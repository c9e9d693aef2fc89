/*
 * Drives sign-in as a chain of server callbacks. Login checks the email format and sends a log-in
 * request. LogInReply either saves or clears the stored credentials and downloads account data, or
 * falls back to registering the same credentials and logging in again.
 * DownloadUserInformationReply passes the data on, then either opens the default-deck menu for a
 * new account or triggers Default after a delay. The account, password and rememberMe fields carry
 * the current attempt's input through every callback.
 */
using UnityEngine;
using System.Collections;
using GarbeRio.Extraordinaries.Server;
using System.Collections.Generic;

public class LoginHandler : MonoBehaviour
{
	private string account = string.Empty;
	private string password = string.Empty;
	private bool rememberMe;
	private LoaderIcon loader;
	
	public GameObject ChooseDefaultDeckMenu;

	public void Login(string pAccount, string pPassword, bool pRememberMe)
	{
		account = pAccount;
		password = pPassword;
		rememberMe = pRememberMe;

		// Each call creates its own loader and stores it in the field that every later callback
		// uses.
		GameObject loaderObj = (GameObject)Instantiate(Resources.Load("Support/Loader"));
		loader = loaderObj.GetComponent<LoaderIcon>();

		loader.SetFeedbackText("Contacting server");
		
		// Only strings that pass the email-format check are sent to the server; any other input
		// shows a message and the loader is removed after two seconds.
		if (Validation._EmailFormat(account))
		{
			MessageCreator._LogIn(LogInReply, account, password);
		}
		else
		{
			loader.SetFeedbackText("Not valid email format");
			RemoveLoader(2);
            Debug.Log("Not valid email address format");
		}
	}

    void LogInReply(string error)
    {
        if (error == null)
        {
			if (rememberMe)
			{
				SaveManager.SetLoginInformation(account, password);
            }
            else
			{
				SaveManager.CleanLoginInfo();
            }
            loader.SetFeedbackText("Login successful");
			FlurryCrossplatform.logEvent("Logged In");
			SaveManager.SaveLastUsedAccount(account);

			SinglePlayerGame.Init();
			SinglePlayerGame.offlineGame = false;

			DownloadUserInformation();
		}
        else if (error.Equals(ConnectionManager.ConnectionFailedError))
        {
			loader.SetFeedbackText(ConnectionManager.ConnectionFailedError);
			RemoveLoader();
		}
        else if (error.Contains("Account is banned!"))
        {
        	// Because the check uses Contains, the marker can appear anywhere; Replace removes it
        	// and the rest of the message is shown as the ban time. The loader is destroyed at
        	// once, not after a delay.
        	string banTime = error.Replace("Account is banned!", string.Empty);

        	loader.SetFeedbackText("Login failed");
        	DestroyLoader();

          	SimplePopup._PopupSmall().Initialize
			(
				"Account banned", 
				"This account is banned until " + banTime + ". Contact support@game-support.example for more details, if needed.", true, -40
			);
        }
        else if (error.Equals("Server maintenance"))
        {
			loader.SetFeedbackText("Server maintenance");
			RemoveLoader();
		}
        else
        {
			// Any other error leads to a registration attempt with the same credentials. If that
			// succeeds, RegisterReply logs in again and the result comes back into this method.
			MessageCreator._Register(RegisterReply, account, password);
		}
	}

	void RegisterReply(string error)
	{
		if (error == null)
        {
			loader.SetFeedbackText("New account created");
            FlurryCrossplatform.logEvent("Created Account");

			MessageCreator._LogIn(LogInReply, account, password);
		}
		else
		{
			// Every registration failure is shown as a wrong password, whatever the error text.
			loader.SetFeedbackText("Wrong password");
			RemoveLoader();
		}
	}

	void DownloadUserInformation()
	{
		loader.SetFeedbackText("Downloading account information");
		MessageCreator._GetUserInfoAndCards(DownloadUserInformationReply);
	}

	void DownloadUserInformationReply(string error, int idUser, string username, double rating, double ratingsDeviation, int wins, int losses, int influence, int SPexperience, List<CardCountData> cardPool, List<DeckData> deckList, bool isDefaultDeckChosen)
	{
		if (error != null)
		{
            Debug.Log(error);
            if (error.Equals("Client not up-to-date"))
            {
                loader.SetFeedbackText("Old version detected, please update");
            }
            else
            {
                loader.SetFeedbackText("Failed to load account information");
            }
            RemoveLoader();
            return;				
		}

		// The failure branch above returns, so error is always null when it is passed on here.
		MainSupport.UserInformationReceiver(error, idUser, username, rating, ratingsDeviation, wins, losses, influence, SPexperience);
		
		if (isDefaultDeckChosen)
		{
			// tell card storage about the card definitions so far, but only if the default deck has been chosen. This means a new account did not
			// get new cards until it is done.
			CardStorage.Instance.InitializeCards(cardPool, deckList);
		}
		loader.SetFeedbackText("Download complete");
		
		// Credentials are saved or cleared a second time, and this time the remember-me flag is
		// stored too.
		if (rememberMe)
		{
			SaveManager.SetLoginInformation(account, password);
			SaveManager.SetLoginRememberMe(rememberMe);
		}
		else
		{
			SaveManager.CleanLoginInfo();
		}
		
		if (!isDefaultDeckChosen)
		{
			// This is a new account and the player must choose a default deck.
			Destroy(loader.gameObject);
			// The default-deck menu prefab is spawned at the origin and this handler's own
			// GameObject is destroyed, so no delayed state change happens on this path.
			Instantiate(ChooseDefaultDeckMenu, Vector3.zero, Quaternion.identity);
			Destroy(gameObject);
		}
		else
		{
			// The loader is not destroyed on this path; it keeps showing "Download complete"
			// during the two-second wait before Default is sent.
			ProceedToMainMenu();
		}
		
	}
	
	void RemoveLoader(float time = 2.0f)
	{
		// With the default delay, the feedback text stays on screen for two seconds before
		// DestroyLoader runs.
		StartCoroutine(DelayRemoveLoader(time));
	}

	IEnumerator DelayRemoveLoader(float time)
	{
		yield return new WaitForSeconds(time);
		DestroyLoader();
	}

	void DestroyLoader()
	{
		Destroy(loader.gameObject);
		loader = null;
	}

	void ProceedToMainMenu()
	{
		StartCoroutine(DelayStateChange());
	}

	IEnumerator DelayStateChange()
	{
		yield return new WaitForSeconds(2.0f);
		StateMachine.Trigger(SM_EVENTS.Default);
	}
}
