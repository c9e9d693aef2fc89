/*
 * Round-trips messages through MessageSerializer and MessageDeserializer, and checks the Session
 * queue and idle clocks. The serialized form is the message type name, an ampersand, then XML; the
 * deserializer returns null for text it can't use and throws when a reply carries an error.
 */
using System;
using System.Threading;
using GenericServer;
using Xunit;

namespace GarbeRio.Tests
{
	public class MessageSerializerTests
	{
		[Fact]
		public void SerializedMessageComesBackWithItsFields ()
		{
			LoginMessage login = new LoginMessage (7);
			login.email = "a@b.c";
			login.password = "secret";

			string text = MessageSerializer.serialize (login);

			// The text begins with the full type name, then "&", then the XML body.
			Assert.StartsWith ("GenericServer.LoginMessage&<?xml", text);
			LoginMessage back = (LoginMessage)MessageDeserializer.deserialize (text);
			Assert.Equal (7, back.sessionId);
			Assert.Equal ("a@b.c", back.email);
			Assert.Equal ("secret", back.password);
		}

		[Theory]
		[InlineData ("")]
		[InlineData (null)]
		[InlineData ("GenericServer.LogoutReply")]
		[InlineData ("GenericServer.LogoutReply&<a/>&<b/>")]
		[InlineData ("GenericServer.NoSuchMessage&<x/>")]
		[InlineData ("GenericServer.ReplyMessage&<ReplyMessage/>")]
		[InlineData ("System.String&<string/>")]
		public void UnusableTextGivesNull (string text)
		{
			// Each of these comes back null rather than throwing.
			Assert.Null (MessageDeserializer.deserialize (text));
		}

		[Fact]
		public void ReplyWithErrorThrowsAndKeepsTheMessage ()
		{
			LoginReply reply = new LoginReply ();
			reply.error = "Wrong password";
			reply.newSessionId = 3;

			// A reply whose error field is set throws instead of returning, with the error as the
			// exception message.
			MessageErrorException e = Assert.Throws<MessageErrorException> (() => MessageDeserializer.deserialize (MessageSerializer.serialize (reply)));

			Assert.Equal ("Wrong password", e.Message);
			// The exception also carries the whole message, so its other fields stay readable.
			Assert.Equal (3, ((LoginReply)e.msg).newSessionId);
		}
	}

	public class SessionTests
	{
		[Fact]
		public void QueueIsFirstInFirstOutAndClearsTheSessionId ()
		{
			Session session = new Session (1, 10);
			StartGameMessage first = new StartGameMessage (5);
			StartGameMessage second = new StartGameMessage (6);

			session.addMessage (first);
			session.addMessage (second);

			// addMessage sets the queued message's sessionId to 0, here from the 5 it was created
			// with.
			Assert.Equal (0, first.sessionId);
			Assert.Same (first, session.getMessage ());
			Assert.Same (second, session.getMessage ());
			// An empty queue gives null.
			Assert.Null (session.getMessage ());
		}

		[Fact]
		public void IdleClocksTimeOutAndAreResetByActivity ()
		{
			int sessionIdle = Session.MaxSessionIdleTime;
			int queueIdle = Session.MaxQuickmatchQueueIdleTime;
			try {
				// With the session limit at −1 a new session counts as timed out at once; the
				// queue limit of 0 only trips once time has passed.
				Session.MaxSessionIdleTime = -1;
				Session.MaxQuickmatchQueueIdleTime = 0;
				Session session = new Session (1, 10);
				Assert.True (session.isTimedOut ());
				Assert.False (session.isQuicmatchQueueingTimedOut ());

				Thread.Sleep (1600);
				Assert.True (session.isQuicmatchQueueingTimedOut ());
				session.updateLastQuickmatchPollTime ();
				Assert.False (session.isQuicmatchQueueingTimedOut ());
			} finally {
				// The limits are static, so they are put back for every other test.
				Session.MaxSessionIdleTime = sessionIdle;
				Session.MaxQuickmatchQueueIdleTime = queueIdle;
			}
		}
	}
}
