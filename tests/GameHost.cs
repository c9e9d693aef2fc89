using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GarbeRio.Extraordinaries.Server;
using UnityEngine;
using Xunit;

namespace GarbeRio.Tests
{
	/// <summary>
	/// The program as a user meets it: the game server stand-in on a free loopback port, and the game
	/// started once by the host (scenes from its table), driven with the host's own commands. Unity has
	/// one player, so every test of a job shares this one running game; each starts and ends on the
	/// main menu, logged in with a new account that chose the Danann starter deck.
	/// </summary>
	public static class GameHost
	{
		public static string Url;
		public static string Account;
		static bool booted;

		/// <summary>Starts what is not started yet and returns to the main menu, logged in.</summary>
		public static void Ready ()
		{
			if (!booted) {
				TcpListener probe = new TcpListener (IPAddress.Loopback, 0);
				probe.Start ();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop ();
				HttpHost server = new HttpHost (new GameServer (Path.Combine (AppContext.BaseDirectory, "Resources", "cards.xml")), port);
				Thread serving = new Thread (server.Run);
				serving.IsBackground = true;
				serving.Start ();
				Url = "http://127.0.0.1:" + port + "/";
			}
			Environment.SetEnvironmentVariable ("GARBERIO_SERVER_URL", Url);
			Environment.SetEnvironmentVariable ("UNITY_PLAYERPREFS", Path.Combine (Path.GetTempPath (), "garberio-jobs-" + Environment.ProcessId + ".prefs"));
			PlayerLoop.frameStep = 0f;
			Program.InstallScenes ();
			if (!booted) {
				booted = true;
				Program.Boot ();
				WaitForState (STATES.LoginScreen);
				LogInNewAccount ();
			} else {
				if (StateMachine.currentState != STATES.MainMenu) {
					StateMachine.ChangeState (STATES.MainMenu);
					WaitForState (STATES.MainMenu);
				}
				// Tests of the parts alone may have filled the client's card storage with their own.
				bool synchronised = false;
				CardStorage.Instance.DownloadCardsFromServer (error => synchronised = error == null);
				WaitFor (() => synchronised);
			}
			Frames (3);
		}

		/// <summary>Logs a new account in from the login screen and chooses its starter deck.</summary>
		public static void LogInNewAccount ()
		{
			Account = "player" + Guid.NewGuid ().ToString ("N").Substring (0, 8) + "@example.com";
			Run ("type TextFieldAccountName " + Account, "type TextFieldPassword secret", "press buttonLoginLogin");
			WaitFor (() => Program.Show ().Contains ("ChooseDeckButton"));
			Run ("tap miniCard62(Clone)", "tap ChooseDeckButton");
			WaitForState (STATES.MainMenu);
		}

		/// <summary>Carries out host commands, each followed by a frame, as the host does.</summary>
		public static void Run (params string[] commands)
		{
			foreach (string command in commands) {
				Program.Run (command);
				Program.Frame ();
			}
		}

		/// <summary>Runs the steps with the client pointed at a loopback port nothing listens on, so its requests fail.</summary>
		public static void WithServerOutOfReach (Action steps)
		{
			Environment.SetEnvironmentVariable ("GARBERIO_SERVER_URL", "http://127.0.0.1:1/");
			try {
				steps ();
			} finally {
				Environment.SetEnvironmentVariable ("GARBERIO_SERVER_URL", Url);
			}
		}

		public static void Frames (int count)
		{
			for (int i = 0; i < count; i++)
				Program.Frame ();
		}

		/// <summary>Runs frames until the condition holds; fails the test after the seconds given.</summary>
		public static void WaitFor (Func<bool> condition, double seconds = 20)
		{
			DateTime until = DateTime.Now.AddSeconds (seconds);
			while (!condition ()) {
				Assert.True (DateTime.Now < until, "Timed out; the screen shows:\n" + Program.Show ());
				Program.Frame ();
			}
		}

		public static void WaitForState (STATES state)
		{
			WaitFor (() => StateMachine.currentState == state && Application.loadedLevelName == state.ToString ());
			Frames (2);
		}

		public static string Show ()
		{
			return Program.Show ();
		}
	}
}
