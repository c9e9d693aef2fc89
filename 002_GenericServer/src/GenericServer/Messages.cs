/*
 * Base classes of the message protocol and the session-level requests. Message supplies getError,
 * which returns null except in ReplyMessage, where it returns the error field; MessageDeserializer
 * throws on any message whose getError is non-null, so only replies can fail that way.
 * ToServerMessage adds sessionId, and ToOpponentMessage marks the messages Session.addMessage
 * accepts for relay to the other player. Login, register, logout, polling and quick-match queue
 * messages follow, each request with its reply.
 */
using System;

using GarbeRio.Extraordinaries.Server;

namespace GenericServer
{
	//Messages that are sent from client to server are called ToServer. Otherwise named Reply.

	//Abstract message
	[Serializable]
	public abstract class Message
	{
		/// <summary>
		/// Virtual so ReplyMessage can expose its error; requests always report none.
		/// </summary>
		public virtual string getError ()
		{
			return null;
		}
	}

    [Serializable]
    public abstract class ToServerMessage : Message
    {
        /// <summary>
        /// 0 when built with a parameterless constructor; Session.addMessage also resets it to 0
        /// before queuing.
        /// </summary>
        public int sessionId = 0;

        public ToServerMessage() {}
        public ToServerMessage(int sessionIdP)
        {
            sessionId = sessionIdP;
        }
    }

	[Serializable]
	public abstract class ReplyMessage : Message
	{
		/// <summary>
		/// Null means success; any non-null text, even an empty string, makes MessageDeserializer
		/// throw MessageErrorException on the receiving side.
		/// </summary>
		public string error = null;

		public override string getError ()
		{
			return error;
		}
	}

	[Serializable]
	public abstract class ToOpponentMessage : ToServerMessage
	{
		public ToOpponentMessage ()
		{
		}

		public ToOpponentMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}

    #region Session messages
	[Serializable]
	public class RegisterMessage : ToServerMessage
	{
		public string email;
		public string password;
		
		public RegisterMessage ()
		{
		}

		public RegisterMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}

	[Serializable]
	public class RegisterReply : ReplyMessage
	{
		public RegisterReply()
		{
		}
    }

    [Serializable]
    public class LogoutMessage : ToServerMessage
    {
        public LogoutMessage()
        {
        }

        public LogoutMessage(int sessionIdP)
            : base(sessionIdP)
        {            
        }
    }

    [Serializable]
    public class LogoutReply : ReplyMessage
    {
        public LogoutReply()
        {
        }
    }

    [Serializable]
    public class InvalidSessionMessage : ReplyMessage
    {
        public InvalidSessionMessage()
        {
        }
    }

	[Serializable]
	public class LoginMessage : ToServerMessage
	{
		public string email;
		public string password;
        public string clientVersion;

		public LoginMessage ()
		{
		}

		public LoginMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}

	[Serializable]
	public class LoginReply : ReplyMessage
	{
		public int newSessionId;
        /// <summary>
        /// A DateTime, so it is DateTime.MinValue when never set.
        /// </summary>
        public DateTime banned;

        public LoginReply()
        {
        }
    }

    [Serializable]
    public class OldVersionReply : ReplyMessage
    {
        public OldVersionReply()
        {
        }
    }

	[Serializable]
	public class PollMessage : ToServerMessage
	{
		public PollMessage ()
		{
		}

		public PollMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}

	[Serializable]
	public class PollReply : ReplyMessage
	{
		public PollReply ()
		{
		}
	}

	[Serializable]
	public class WaitForQuickMatchMessage : ToServerMessage
	{
		public int deckId;
        public string clientVersion;

        public WaitForQuickMatchMessage() {}
        
        public WaitForQuickMatchMessage(int sessionIdP) : base(sessionIdP) {}
    }

	[Serializable]
	public class WaitForQuickMatchReply : ReplyMessage
	{
		public int maxWaitTime;

		public WaitForQuickMatchReply ()
		{
		}
	}

	/// <summary>
	/// Has only the parameterless constructor, so its sessionId stays 0, the value addMessage would
	/// set anyway.
	/// </summary>
	[Serializable]
	public class RemovedFromQuickMatchQueue : ToOpponentMessage
	{
		public RemovedFromQuickMatchQueue ()
		{
		}
	}

	[Serializable]
	public class CancelWaitForQuickMatch : ToServerMessage
	{
		public CancelWaitForQuickMatch ()
		{
		}

		public CancelWaitForQuickMatch (int sessionIdP) : base (sessionIdP)
		{
		}
	}

	[Serializable]
	public class CancelWaitForQuickMatchReply : ReplyMessage
	{
		public CancelWaitForQuickMatchReply ()
		{
		}
	}
	
	[Serializable]
	public class StartGameMessage : ToOpponentMessage
	{
		public bool firstTurn;

        public StartGameMessage()
		{
		}

        public StartGameMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}
    #endregion
	
	[Serializable]
	public class LogMessage : ToServerMessage
	{
		public string message;

		public LogMessage ()
		{
		}
		
		/// <summary>
		/// Takes no session id, so sessionId stays 0.
		/// </summary>
		public LogMessage (string pMessage)
		{
			message = pMessage;
		}
	}

	[Serializable]
	public class LogReply : ReplyMessage
	{
		public LogReply ()
		{
		}
	}

    [Serializable]
    public class SetUserNameMessage : ToServerMessage
    {
        public string newUserName;

        public SetUserNameMessage()
        {
        }

        /// <summary>
        /// Unlike most requests, takes its payload directly in the constructor.
        /// </summary>
        public SetUserNameMessage(int sessionIdP, string newUserNameP) : base(sessionIdP)
        {
            newUserName = newUserNameP;
        }
    }

    [Serializable]
    public class SetUserNameReply : ReplyMessage
    {
        public SetUserNameReply()
        {
        }
    }

    [Serializable]
    public class GetUserIDMessage : ToServerMessage
    {
        public GetUserIDMessage()
        {
        }

        public GetUserIDMessage(int sessionIdP)
            : base(sessionIdP)
        {
        }
    }

    [Serializable]
    public class GetUserIDReply : ReplyMessage
    {
        public int userId;

        public GetUserIDReply()
        {
        }
    }
}
