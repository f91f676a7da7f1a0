/*
 * Starts a local game server for each test on a port the system picks, points the game at it
 * through GAME_SERVER_ADDR, and stops it on dispose. Tests drive the game or post other players'
 * data straight to the server, then poll with Until while frames run and check the commands the
 * server recorded, by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Telemetry and the leaderboard against the game's server stand-in, started on a free local port.</summary>
    public class ServerTests : World
    {
        readonly GameServer.Server server = new GameServer.Server();

        public ServerTests()
        {
            // Port 0 lets the system pick a free port; Start returns the address, set before any
            // test boots the game.
            Environment.SetEnvironmentVariable("GAME_SERVER_ADDR", server.Start(0));
        }

        public override void Dispose()
        {
            server.Stop();
            // Cleared after the stop so a later test does not keep this server's address.
            Environment.SetEnvironmentVariable("GAME_SERVER_ADDR", null);
            base.Dispose();
        }

        static void Until(Func<bool> done)
        {
            DateTime deadline = DateTime.Now.AddSeconds(15);
            while (!done() && DateTime.Now < deadline)
            {
                Driver.Frames(5);
                System.Threading.Thread.Sleep(5);
            }
            // Asserting again after the loop makes a timeout fail the test.
            Assert.True(done());
        }

        string[] Sent(string command)
        {
            // The server may add commands while this reads, so the list is read under its lock.
            lock (server.Commands)
                return server.Commands.Where(c => c.Key == command).Select(c => c.Value).ToArray();
        }

        /// <summary>What another player's game sends: its nickname and a finished run.</summary>
        void OtherPlayer(string uuid, string name, string hero, int floor, string sword = "Katana")
        {
            Post("setnickname", "{\"UUID\":\"" + uuid + "\",\"NickName\":\"" + name + "\"}");
            // The score is posted as ten times the floor.
            Post("game-over", "{\"UUID\":\"" + uuid + "\",\"DateTime\":\"" + GameStatistics.GetDateTime() + "\",\"TimeZone\":" + GameStatistics.GetTimeZone()
                + ",\"PlayerID\":\"" + hero + "\",\"gameAchievements\":[{\"ID\":\"Floor\",\"Count\":\"" + floor + "\"},{\"ID\":\"Score\",\"Count\":\"" + floor * 10
                + "\"},{\"ID\":\"Sword\",\"Count\":\"" + sword + "\"},{\"ID\":\"Helmet\",\"Count\":\"\"}]}");
        }

        void Post(string command, string json)
        {
            using (HttpClient client = new HttpClient())
                client.PostAsync(server.Address + command, new FormUrlEncodedContent(new Dictionary<string, string> { ["encoded"] = SPlayerPrefs.encrypt(json) })).Wait();
        }

        [Fact]
        public void TheAppStartComesFirstThenTheNicknameTheTutorialsStepAndEachGamesStatsReachTheServer()
        {
            SPlayerPrefs.SetInt("GameConstants.experiment2ID", (int)GameConstants.Experiment2.none);
            SPlayerPrefs.Save();
            Boot();
            Driver.Run("press GameRules.AcceptRules");
            Driver.Run("type Ann");
            Driver.Run("press NickName.OnOkClick");
            Driver.Run("press MainMenu.StartGame");
            Driver.Run("press SkipTutorial.PlayTutorialNow");
            Driver.Run("press HowToPlayWindow.CloseWindow");
            Driver.Run("click PopupOk/Ok");
            Driver.Run("hold right");
            Driver.Frames(50);
            Driver.Run("release");
            Driver.Run("key Escape");
            Driver.Run("press Tutorial.Dead");
            Driver.Frames(100);

            // A fixed seed keeps the two games' random events the same from run to run.
            UnityEngine.Random.InitState(1);
            Driver.Run("press MainMenu.StartGame");
            int[] scores = new int[2];
            for (int game = 0; game < 2; game++)
            {
                Driver.Run(game == 0 ? "frames 60" : "press GameOver.RetartGame");
                Driver.Frames(60);
                GameConstants.Cheats.GodMode = true;
                Driver.Run("hold left");
                Driver.Frames(60 + 30 * game);
                GameplayTests.Die();
                scores[game] = GameConstants.LastScore;
                Driver.Frames(100);
            }
            // Three game-over commands are awaited: the tutorial's death and the two games.
            Until(() => Sent("setnickname").Length > 0 && Sent("tutorial").Length == 1 && Sent("game-over").Length == 3);

            Assert.Equal("start-application", server.Commands[0].Key);
            Assert.Contains("\"NickName\":\"Ann\"", Sent("setnickname")[0]);
            Assert.Contains("\"BreakStep\":1", Sent("tutorial")[0]);
            string[] games = Sent("game-over").Skip(1).ToArray();
            Assert.True(scores[0] > 0 && scores[1] > 0);
            for (int game = 0; game < 2; game++)
                Assert.Contains("{\"ID\":\"Score\",\"Count\":\"" + scores[game] + "\"}", games[game]);
            // The 40 characters after each GameUUID key differ, so each game carries its own ID.
            Assert.NotEqual(games[0].Split("\"GameUUID\":")[1].Substring(0, 40), games[1].Split("\"GameUUID\":")[1].Substring(0, 40));
        }

        [Fact]
        public void TheLeaderboardShowsTheRunsSentWithThePlayersOwnPlaceAndAsksAgainForAnotherHero()
        {
            OtherPlayer("other-1", "Zed", "Climber", 50);
            OtherPlayer("other-2", "Ivy", "Climber", 8);
            OtherPlayer("other-3", "Nin", "Ninja", 30);
            // a sword this game's shop does not have (a newer game's)
            OtherPlayer("other-4", "Max", "Climber", 30, "Scythe");
            BootWithSave();
            GameConstants.MaxFloor = 21;
            // The player's own run joins the four posted ones, making five game-over commands.
            Telemetry.SendGameStats(GameStatistics.GameStatsJson());
            Until(() => Sent("game-over").Length == 5);

            Driver.Run("press MainMenu.ShowLeaderboard");
            Leaderboard board = UnityEngine.Object.FindObjectOfType<Leaderboard>();
            Func<LeaderBoardItem[]> rows = () => board.contentPanel.GetComponentsInChildren<LeaderBoardItem>();
            Until(() => rows().Length == 4);
            // Rows run from the highest floor down; the Ninja run is not on this board, the run
            // with the unknown sword is, and only the player's own row has its background on.
            Assert.Equal(new[] { "Zed", "Max", "Bob", "Ivy" }, rows().Select(r => r.Name.text));
            Assert.Equal(new[] { "50", "30", "20", "8" }, rows().Select(r => r.Floor.text));
            Assert.Equal(new[] { false, false, true, false }, rows().Select(r => r.Background.enabled));

            Driver.Run("press Leaderboard.NinjaClick");
            Until(() => rows().Length == 1 && rows()[0].Name.text == "Nin");
            // Choosing another hero asks for the top again, with PlayerID 2.
            Assert.Equal(2, Sent("top").Length);
            Assert.Contains("\"PlayerID\":2", Sent("top")[1]);

            // out of the top 50, the player's own rows show the run above it and its own
            for (int i = 0; i < 50; i++)
                OtherPlayer("more-" + i, "P" + i, "Climber", 22 + i);
            Driver.Run("press Leaderboard.ClimberClick");
            Until(() => rows().Length == 50);
            Assert.Equal(new[] { "52. P0", "53. Bob" }, board.Top.Select(t => t.GetComponent<LeaderBoardItem>()).Select(r => r.Number.text + ". " + r.Name.text));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void WithTheServerStoppedTheLeaderboardShowsTheErrorAndTheGameGoesOn()
        {
            // With the server stopped the leaderboard request fails: the error popup shows, and
            // closing the board logs no error and leaves the main menu active.
            server.Stop();
            BootWithSave();
            Driver.Run("press MainMenu.ShowLeaderboard");
            Until(() => Scenes.OpenWindows().Contains("PopupOk"));
            Driver.Run("press Leaderboard.CloseWindow");
            Driver.Frames(50);
            Assert.Empty(Engine.Errors);
            Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
    }
}
