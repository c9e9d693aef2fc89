/*
 * Holds the state of one logged-in user's connection, including two idle clocks and a mailbox of
 * messages from the opponent. Each clock is reset by its update method and compared by its timeout
 * check against a static limit shared by every Session. addMessage and getMessage form a first-in,
 * first-out queue.
 */
using System;

namespace GenericServer
{
	public class Session
	{
		public static int MaxSessionIdleTime = 3600; // in seconds
		public static int MaxQuickmatchQueueIdleTime = 10; // in seconds

		public int id;
		public int userId;
		public int chosenDeck;
		private bool loggedOut;
		private System.Collections.Generic.List<ToOpponentMessage> messageList = new System.Collections.Generic.List<ToOpponentMessage>();
		private System.DateTime lastMessageTime;
		private bool inQuickmatchQueue;
		private System.DateTime lastQuickmatchPollTime;
		public double rating;
		public System.DateTime joinedQueue;

		public Session (int newSessionIdP, int userIdP)
		{
			loggedOut = false;
			id = newSessionIdP;
			userId = userIdP;
			inQuickmatchQueue = false;
			updateLastMessageTime ();
			// Both clocks start at creation, so a new session is not timed out.
			updateLastQuickmatchPollTime ();
		}

		public void setLoggedOut (bool loggedOutP)
		{
			loggedOut = loggedOutP;
		}

		public void setInQuickmatchQueue (bool value)
		{
			inQuickmatchQueue = value;
		}

		public bool isInQuickmatchQueue ()
		{
			return inQuickmatchQueue;
		}


		public bool isLoggedOut ()
		{
			return loggedOut;
		}

		public void updateLastQuickmatchPollTime ()
		{
			lastQuickmatchPollTime = System.DateTime.Now;
		}

		public bool isQuicmatchQueueingTimedOut ()
		{
			// Seconds are rounded by Convert.ToInt32: after 10.4 s this gives 10, not above the
			// limit of 10; after 10.6 s it gives 11 and times out.
			return MaxQuickmatchQueueIdleTime < System.Convert.ToInt32 ((System.DateTime.Now - lastQuickmatchPollTime).TotalSeconds);
		}

		public void updateLastMessageTime ()
		{
			lastMessageTime = System.DateTime.Now;
		}

		public bool isTimedOut ()
		{
			return MaxSessionIdleTime < System.Convert.ToInt32 ((System.DateTime.Now - lastMessageTime).TotalSeconds);
		}

		public void addMessage (ToOpponentMessage msg)
		{
			msg.sessionId = 0; //it doesn't matter message is sent to opponent
			messageList.Add (msg);
		}

		public ToOpponentMessage getMessage ()
		{
			// Oldest first; an empty queue yields null rather than throwing.
			if (messageList.Count > 0) {
				ToOpponentMessage msg = messageList [0];
				messageList.RemoveAt (0);
				return msg;
			} else {
				return null;
			}
		}
	}
}
