using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GarbeRio.GameEngine;
using GenericServer;
using UnityEngine;
using Xunit;

namespace GarbeRio.Tests
{
	/// <summary>
	/// Requests go out through MessageCreator and ConnectionManager to a server on loopback, found
	/// through the GARBERIO_SERVER_URL setting, and come back through MessageReplyHandler._ServerReply.
	/// The server here answers with the project's own serializer; null means it fails the request.
	/// </summary>
	public class NetworkTests
	{
		[Fact]
		public void ARequestComesBackThroughItsReplyHandlerToTheCallback()
		{
			int session = ConnectionManager._SessionId;
			ConnectionManager._SessionId = 7;
			using (Server server = new Server(m => new GarbeRio.Extraordinaries.Server.GetUserInformationReply { username = "Ann", rating = 1510 }))
			{
				string name = null;
				double rating = 0;
				MessageCreator._GetUserInformation((error, id, username, r, rd, wins, losses, influence, xp) => { name = username; rating = r; });
				RunUntil(() => name != null);

				Assert.Equal(7, ((ToServerMessage)Assert.IsType<GarbeRio.Extraordinaries.Server.GetUserInformation>(server.Received[0])).sessionId);
				Assert.Equal("Ann", name);
				Assert.Equal(1510, rating);
			}
			// The shared running game keeps its login.
			ConnectionManager._SessionId = session;
		}

		[Fact]
		public void AServerErrorReachesTheCallbackAsItsError()
		{
			using (new Server(m => m is LoginMessage
				? (Message)new LoginReply { error = "Account is banned!", banned = new DateTime(2030, 1, 2) }
				: new SetUserNameReply { error = "Username taken" }))
			{
				string login = null, rename = null;
				MessageCreator._LogIn(e => login = e, "a@b.c", "pw");
				MessageCreator._ChangeUserName(e => rename = e, "Ann");
				RunUntil(() => rename != null);

				// The reply that carried the error is kept: the ban date is read from it.
				Assert.Equal("Account is banned!2030-1-2", login);
				// A reply without a handler of its own goes to the result callback.
				Assert.Equal("Username taken", rename);
			}
		}

		[Fact]
		public void AFailedConnectionIsRetriedThenReportedAsUnableToConnect()
		{
			using (Server server = new Server(m => null))
			{
				string error = null;
				MessageCreator._LogIn(e => error = e, "a@b.c", "pw");
				RunUntil(() => error != null);

				Assert.Equal(ConnectionManager.ConnectionFailedError, error);
				// The first try and the three retries a login is allowed.
				Assert.Equal(4, server.Received.Count);
			}
		}

		[Fact]
		public void AnOpponentFoundWhileQueuedStartsTheOnlineGame()
		{
			// The state machine is lent from the shared game and given back; no scene is loaded.
			string[] scenes = Application.sceneNames;
			STATES state = StateMachine.currentState, previous = StateMachine.previousState;
			State stateObject = StateMachine.currentStateObject, previousObject = StateMachine.previousStateObject;
			Application.sceneNames = new string[0];
			StateMachine.currentState = STATES.DeckSelection;
			StateMachine.currentStateObject = new DeckSelection();
			DeckScrollList list = new GameObject("DeckScrollList").AddComponent<DeckScrollList>();
			int polls = 0;
			try
			{
				using (new Server(m => ++polls == 2 ? (Message)new StartGameMessage() : new PollReply()))
				{
					MessageCreator._StartPoll(list.QuickMatchExceptions);
					RunUntil(() => StateMachine.currentState == STATES.MainGame);
					ConnectionManager._StopPoll();
				}
				// The empty poll reply before it left the polling going.
				Assert.Equal(STATES.MainGame, StateMachine.currentState);
				Assert.Equal(Game.GameType.REMOTE, Game.Instance.Type);
				Assert.IsType<RemotePlayController>(PlayController.Instance);
			}
			finally
			{
				UnityEngine.Object.Destroy(list.gameObject);
				Game.Release();
				Application.sceneNames = scenes;
				StateMachine.currentState = state;
				StateMachine.previousState = previous;
				StateMachine.currentStateObject = stateObject;
				StateMachine.previousStateObject = previousObject;
			}
		}

		[Fact]
		public void AnOnlineGameDeploysNothingWhileTheHandAfterADrawIsOnItsWay()
		{
			CardManager.Initialize((Resources.Load("cards", typeof(TextAsset)) as TextAsset).text);
			Game.Release();
			Game game = new Game(null, null, Game.GameType.REMOTE);
			RemotePlayController pc = new RemotePlayController(game);
			game.PlayController = pc;
			Player me = new Player(Player.PLAYER_ID.P1, game, pc);
			me.InitDeck(new System.Collections.ArrayList(Enumerable.Repeat(new Deck.CardInfo(11), 10).ToArray()));
			game.SetPlayerForID(me, Player.PLAYER_ID.P1);
			game.SetPlayerForID(new Player(Player.PLAYER_ID.P2, game, pc), Player.PLAYER_ID.P2);
			game.LocalPlayerID = Player.PLAYER_ID.P1;
			game.InitGrid(NodeGrid.GetLayout(6));
			// The server's hand: the cards the client holds and new ones up to the count dealt.
			int dealt = 7, id = 100;
			try
			{
				using (new Server(m => m is GarbeRio.Extraordinaries.Server.CurrentHandMessage
					? new GarbeRio.Extraordinaries.Server.CurrentHandReply { cards = me.HandCards.cards.Cast<Card>().Select(c => c.CardID)
						.Concat(Enumerable.Range(0, dealt - me.HandSize).Select(i => ++id))
						.Select(i => new GarbeRio.Extraordinaries.Server.CardData(i, 11)).ToArray() }
					: (Message)new GarbeRio.Extraordinaries.Server.DeployCreatureReply()))
				{
					game.InitGame();
					pc.UpdateCards();
					RunUntil(() => me.HandSize == 7);

					dealt = 8;
					pc.DrawCards(Player.PLAYER_ID.P1, 1);
					pc.UpdateCards();
					Creature unit = (Creature)me.HandCards.cards[0];
					Assert.False(pc.DeployCreature(Player.PLAYER_ID.P1, unit, me.Stronghold));
					RunUntil(() => me.HandSize == 8);
					Assert.Null(me.Stronghold.Card);
					Assert.Contains(unit, me.HandCards.cards.Cast<Card>());
				}
			}
			finally
			{
				Game.Release();
			}
		}

		static void RunUntil(Func<bool> done)
		{
			float step = PlayerLoop.frameStep;
			PlayerLoop.frameStep = 0.1f;
			for (int i = 0; i < 1000 && !done(); i++)
			{
				PlayerLoop.RunFrame();
				System.Threading.Thread.Sleep(5);
			}
			PlayerLoop.frameStep = step;
		}

		/// <summary>
		/// An HTTP server on a free loopback port that reads the form field "data" and answers what
		/// the given function makes of the message.
		/// </summary>
		sealed class Server : IDisposable
		{
			readonly HttpListener listener = new HttpListener();
			public readonly List<Message> Received = new List<Message>();

			public Server(Func<Message, Message> answer)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
				probe.Stop();
				listener.Prefixes.Add(url);
				listener.Start();
				Environment.SetEnvironmentVariable("GARBERIO_SERVER_URL", url);
				Task.Run(() => Serve(answer));
			}

			async Task Serve(Func<Message, Message> answer)
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try { context = await listener.GetContextAsync(); }
					catch (Exception) { return; }
					string body = new StreamReader(context.Request.InputStream).ReadToEnd();
					Message message = MessageDeserializer.deserialize(WebUtility.UrlDecode(body.Substring(body.IndexOf("data=") + 5)));
					lock (Received)
						Received.Add(message);
					Message reply = answer(message);
					if (reply == null)
						context.Response.StatusCode = 503;
					else
					{
						byte[] bytes = Encoding.UTF8.GetBytes(MessageSerializer.serialize(reply));
						context.Response.OutputStream.Write(bytes, 0, bytes.Length);
					}
					context.Response.Close();
				}
			}

			public void Dispose()
			{
				listener.Close();
			}
		}
	}
}
