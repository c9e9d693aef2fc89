/*
 * Checks the library calls under the game directly, with no running game: each test feeds a few
 * chosen inputs and asserts the exact result. The ratings and progression tests trace worked
 * numbers through the formulas, and the parser tests step readers and node trees call by call.
 * Tests that touch shared state (screen size, frame step, a created object) put it back in a
 * finally block, since other tests run in the same process.
 */
using System;
using System.Collections.Generic;
using GarbeRio.Extraordinaries.Server;
using UnityEngine;
using Xunit;
using R = GarbeRio.Extraordinaries.Server.RatingCalculatorTest;

namespace GarbeRio.Tests
{
	/// <summary>
	/// The plain library calls the jobs rest on: ratings, single-player progression, e-mail
	/// validation, the XML helpers, texture scaling and the password hash.
	/// </summary>
	public class LibraryTests
	{
		[Fact]
		public void ARatingChangeIsHeldBetweenOneAndOneHundredFiftyAndDeviationsShrinkWithinTheirBounds()
		{
			// Two new players: the raw change (about 162) is cut to 150 either way.
			double wR = 1500, wRD = 300, wD = 50, lR = 1500, lRD = 300, lD = 50;
			R.UpdateRatings(ref wR, ref wRD, ref wD, ref lR, ref lRD, ref lD);
			Assert.Equal(1650, wR);
			Assert.Equal(1350, lR);
			// Both deviations shrink from 300 to about 240.2, and the deck deviation wD from 50 to
			// about 49.5.
			Assert.Equal(240.2, wRD, 1);
			Assert.Equal(wRD, lRD, 6);
			Assert.Equal(49.5, wD, 1);

			// A sure win still moves both by one; the player RD stops at 30 and the deck RD at 0.
			wR = 2500; wRD = 30; wD = 0; lR = 1000; lRD = 30; lD = 0;
			R.UpdateRatings(ref wR, ref wRD, ref wD, ref lR, ref lRD, ref lD);
			Assert.Equal(new[] { 2501d, 30, 0, 999, 30, 0 }, new[] { wR, wRD, wD, lR, lRD, lD });

			// The real rating is rating minus deviation: 1500 − 300 = 1200; 100.5 − 200 = −99.5
			// comes back as the whole number −100.
			Assert.Equal(1200, R.GetRealRating(1500, 300));
			Assert.Equal(-100, R.GetRealRating(100.5, 200));
		}

		[Fact]
		public void PotentialRatingsGiveEachPlayerTheOutcomeOfTheirWinAndTheirLoss()
		{
			R.RatingsResult p1Won, p2Won;
			// p1Won holds the result if player 1 wins and p2Won if player 2 wins; each is checked
			// against UpdateRatings run with the winner passed first.
			R.GetPotentialRatings(1600, 100, 20, 1400, 200, 40, out p1Won, out p2Won);

			double wR = 1600, wRD = 100, wD = 20, lR = 1400, lRD = 200, lD = 40;
			R.UpdateRatings(ref wR, ref wRD, ref wD, ref lR, ref lRD, ref lD);
			Assert.Equal(new[] { wR, wRD, lR, lRD }, new[] { p1Won.p1Rating, p1Won.p1RD, p1Won.p2Rating, p1Won.p2RD });

			wR = 1400; wRD = 200; wD = 40; lR = 1600; lRD = 100; lD = 20;
			R.UpdateRatings(ref wR, ref wRD, ref wD, ref lR, ref lRD, ref lD);
			Assert.Equal(new[] { wR, wRD, lR, lRD }, new[] { p2Won.p2Rating, p2Won.p2RD, p2Won.p1Rating, p2Won.p1RD });
		}

		[Fact]
		public void ExperienceLevelsAndStarsFollowTheirThresholds()
		{
			// Created through reflection with nonPublic set, so the constructor need not be
			// public.
			var spg = (SinglePlayerGame)Activator.CreateInstance(typeof(SinglePlayerGame), true);
			// Pairs just below and at each threshold: 999 is still level 1 and 1000 is level 2;
			// 779999 is level 39 and 780000 is the top level 40.
			int[] xp = { 0, 999, 1000, 779999, 780000 };
			int[] level = { 1, 1, 2, 39, 40 };
			for (int i = 0; i < xp.Length; i++) {
				spg.SetExperienceFromSave(xp[i]);
				Assert.Equal(level[i], spg.currentLevel);
			}

			// A level-up is counted only when the experience crosses a threshold: 900 to 1000
			// crosses, 900 to 999 does not.
			Assert.True(SinglePlayerGame.GotLevelUp(900, 1000, 1));
			Assert.False(SinglePlayerGame.GotLevelUp(900, 999, 1));
			int l = 0;
			// The ref overload also writes a level into l, here 2 for the crossing at 3000.
			Assert.True(SinglePlayerGame.GotLevelUp(2999, 3000, ref l));
			Assert.Equal(2, l);

			// Each band is checked at both ends: 1–4 give one star, 5–10 two, 11–18 three, 19–28
			// four, 29–40 five; 0 and 41 throw.
			int[] enemyLevel = { 1, 4, 5, 10, 11, 18, 19, 28, 29, 40 };
			int[] stars = { 1, 1, 2, 2, 3, 3, 4, 4, 5, 5 };
			for (int i = 0; i < enemyLevel.Length; i++)
				Assert.Equal(stars[i], SinglePlayerGame.GetStarRatingForLevel(enemyLevel[i]));
			Assert.Throws<Exception>(() => SinglePlayerGame.GetStarRatingForLevel(0));
			Assert.Throws<Exception>(() => SinglePlayerGame.GetStarRatingForLevel(41));

			// A win gives (4·(99+level) + 25·(stars-3) + 30·scenario bonus)·2.
			spg.chosenEnemy = new EnemyScenario(EnemyScenario.ScenarioType.Mountain_Pass, null, 1, 1, 0);
			// Taking the third and fourth arguments as level and stars, (4·100 − 50 + 0)·2 = 700
			// and (4·119 + 25 + 30·13)·2 = 1782, so Overkill carries a bonus of 13.
			Assert.Equal(700, spg.GetXPGainFromScenario());
			spg.chosenEnemy = new EnemyScenario(EnemyScenario.ScenarioType.Overkill, null, 20, 4, 0);
			Assert.Equal(1782, spg.GetXPGainFromScenario());
		}

		[Fact]
		public void ScenariosUnlockWithTheEnemyLevelAndEachHasABoard()
		{
			var atLevel1 = new HashSet<EnemyScenario.ScenarioType>();
			var atLevel13 = new HashSet<EnemyScenario.ScenarioType>();
			// The scenario is chosen at random, so 500 draws are taken to make it near certain
			// that every type open at that level turns up.
			for (int i = 0; i < 500; i++) {
				atLevel1.Add(EnemyScenario.GetRandomScenario(1));
				atLevel13.Add(EnemyScenario.GetRandomScenario(13));
			}
			Assert.Equal(7, atLevel1.Count);
			Assert.DoesNotContain(EnemyScenario.ScenarioType.Caverns, atLevel1);
			Assert.Equal(14, atLevel13.Count);

			// Every scenario type, locked or not, must have a 50-entry board layout.
			foreach (EnemyScenario.ScenarioType t in Enum.GetValues(typeof(EnemyScenario.ScenarioType)))
				Assert.Equal(50, EnemyScenario.GetLayout(t).Length);
		}

		[Theory]
		[InlineData("John.Doe@Example.COM", true)]
		[InlineData("\"john doe\"@example.com", true)]
		[InlineData("a-b+c@mail.example.org", true)]
		[InlineData(".john@example.com", false)]
		[InlineData("john.@example.com", false)]
		[InlineData("jo..hn@example.com", false)]
		[InlineData("john@examplecom", false)]
		[InlineData("john@example.c", false)]
		[InlineData("john example.com", false)]
		public void EmailFormatAcceptsOnlyAWellFormedAddress(string email, bool valid)
		{
			Assert.Equal(valid, Validation._EmailFormat(email));
		}

		[Fact]
		public void TheXmlReaderWalksTagsAndStopsAtTheEndingTag()
		{
			// The text holds spaces around the content and a trailing <tail> after the closing
			// </cards>, so the test covers trimming and stopping.
			var reader = new TinyXmlReader("<cards> <card id=\"1\"> Imp </card><card>Elf</card></cards><tail>");
			Assert.True(reader.Read("cards"));
			Assert.Equal("cards", reader.tagName);
			Assert.True(reader.Read("cards"));
			// The tag name keeps its attributes, and the content comes back with its spaces
			// trimmed.
			Assert.Equal(new object[] { "card id=\"1\"", true, "Imp" }, new object[] { reader.tagName, reader.isOpeningTag, reader.content });
			Assert.True(reader.Read("cards"));
			// A closing tag leaves the content of the element before it in place.
			Assert.Equal(new object[] { "card", false, "Imp" }, new object[] { reader.tagName, reader.isOpeningTag, reader.content });
			Assert.True(reader.Read("cards"));
			Assert.Equal("Elf", reader.content);
			Assert.True(reader.Read("cards"));
			// Read with a tag name returns false at that name's closing tag.
			Assert.False(reader.Read("cards"));
			// An opening tag with nothing after it, then the end of the text.
			Assert.False(reader.Read());
			Assert.False(reader.Read());
			Assert.False(new TinyXmlReader("<open").Read());
		}

		[Fact]
		public void AnXmlPathAlternatesNamesAndListIndices()
		{
			// Builds a root whose "items" holds a two-node list, so a path such as items>1>name
			// goes name, index, name.
			var items = new XMLNodeList();
			foreach (string name in new[] { "Imp", "Elf" }) {
				var item = new XMLNode();
				item["name"] = name;
				items.Push(item);
			}
			var root = new XMLNode();
			root["items"] = items;
			root["title"] = "Cards";

			Assert.Equal("Elf", root.GetValue("items>1>name"));
			Assert.Same(items[0], root.GetNode("items>0"));
			Assert.Same(items, root.GetNodeList("items"));
			Assert.Equal("Cards", root.GetValue("title"));
			// A missing name anywhere along the path gives null, with no exception.
			Assert.Null(root.GetValue("missing>0>name"));
			// Pop takes the last node pushed, leaving one.
			Assert.Equal("Elf", items.Pop()["name"]);
			Assert.Single(items);
		}

		[Fact]
		public void TexturesScaleBilinearlyToTheScreenAgainstTheBaseSize()
		{
			var tex = new Texture2D(2, 1, TextureFormat.RGBA32, false);
			tex.SetPixel(1, 0, Color.white);
			tex.SetPixel(0, 0, Color.black);
			Texture2D wide = TextureEdit.Scale(tex, 4, 1, FilterMode.Bilinear);
			// Black at x 0 and white at x 1 stretched to four pixels give 0, 0.5, 1, 1: the new
			// pixel 1 falls halfway between the two.
			Assert.Equal(new[] { 0f, 0.5f, 1f, 1f }, new[] { wide.GetPixel(0, 0).r, wide.GetPixel(1, 0).r, wide.GetPixel(2, 0).r, wide.GetPixel(3, 0).r });
			// ARGB4444 is a format the scaler refuses.
			Assert.Throws<Exception>(() => TextureEdit.Scale(new Texture2D(1, 1, TextureFormat.ARGB4444, false), 2, 2, FilterMode.Bilinear));

			// At the default 640×960 screen the 2×1 texture gives null.
			Assert.Null(TextureEdit.ScaleToCurrentScreenSize(tex));
			Screen.SetResolution(320, 960, false);
			try {
				// Against the 640×960 base, a 320-wide screen halves the width (256 → 128) while
				// the unchanged 960 height keeps 256.
				Texture2D half = TextureEdit.ScaleToCurrentScreenSize(new Texture2D(256, 256, TextureFormat.RGB24, false));
				Assert.Equal(new[] { 128, 256 }, new[] { half.width, half.height });
			} finally {
				Screen.SetResolution(640, 960, false);
			}
		}

		[Fact]
		public void AFadeWithADelayLeavesTheColourAloneUntilTheDelayHasPassed()
		{
			var sprite = new GameObject("Fading").AddComponent<SimpleSprite>();
			sprite.SetColor(new Color(1, 1, 1, 0));
			// At 0.1 s a frame, 14 frames reach 1.4 s, still inside the 1.5 s delay, so alpha
			// stays 0; 6 more reach 2.0 s, past delay and the 0.2 s fade, so alpha is 1.
			float step = PlayerLoop.frameStep;
			PlayerLoop.frameStep = 0.1f;
			try {
				iTweenHelper.FadeInGameObject(sprite.gameObject, 0.2f, 1.5f);
				for (int i = 0; i < 14; i++)
					PlayerLoop.RunFrame();
				Assert.Equal(0f, sprite.color.a);
				for (int i = 0; i < 6; i++)
					PlayerLoop.RunFrame();
				Assert.Equal(1f, sprite.color.a);
			} finally {
				PlayerLoop.frameStep = step;
				UnityEngine.Object.Destroy(sprite.gameObject);
				// One more frame lets the destruction take effect before the next test.
				PlayerLoop.RunFrame();
			}
		}

		[Fact]
		public void PasswordsAreSentAsTheirZeroPaddedMd5HexDigest()
		{
			// Each digest is compared as the exact lowercase hex text, so dropped leading zeros or
			// a different text encoding would fail it.
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MessageCreator.HashString("abc"));
			Assert.Equal("66ddcd97cfdeabb2f6fb8a999b4bc76f", MessageCreator.HashString("é"));
			Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", MessageCreator.HashString(""));
		}
	}
}
