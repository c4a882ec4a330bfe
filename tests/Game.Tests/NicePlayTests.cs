/*
 * Drives the NicePlay component of a client World against the native SDK library. That library
 * records its last call as text, which the tests read back through LastCall. Each test builds its
 * own client world and disposes it in finally, so a failed assertion still releases it. The tests
 * cover a first login and a refresh, a failed login, overlapping logins, the component's absence
 * on the server, purchases that throw, and calls for migration, events, support and rating. Each
 * call is checked by the exact text the native library recorded.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Game.Host;
using Ixtarex.Engine;
using Ixtarex.NicePlaySDK;
using Xunit;

namespace Game.Tests
{
    public class NicePlayTests
    {
        /// <summary>The SDK stand-in's note of its last call.</summary>
        [DllImport("NativeNicePlaySDK")]
        private static extern IntPtr NativeNicePlaySDK_LastCall_stub();

        private static string LastCall
        {
            // PtrToStringUTF8 reads a null-terminated UTF-8 string from the native pointer. The
            // text belongs to the most recent SDK call, so it must be read right after the call
            // being checked.
            get { return Marshal.PtrToStringUTF8(NativeNicePlaySDK_LastCall_stub()); }
        }

        /// <summary>NicePlay is client-only: a client World with the scene's online parts.</summary>
        private static World ClientWorld()
        {
            // The constructor flags and the scene file make a client world. BuildScene adds the
            // online parts, and one Update runs them before the component is looked up.
            var world = new World(false, true, false, "SceneComponents.tx");
            Online.BuildScene(world);
            world.Update();
            return world;
        }

        [Fact]
        public async Task LoginGivesTheGameUidAndTokenThenRefreshesIt()
        {
            var world = ClientWorld();
            try
            {
                var nicePlay = world.GetNicePlayComponent();
                var raised = new List<NicePlayComponent.LoginResult>();
                // The handler collects every LoginComplete raise, so Assert.Single below also
                // proves the event fired exactly once for the first login.
                nicePlay.LoginComplete += (sender, result) => raised.Add(result);

                var login = await nicePlay.Login();
                Assert.True(login.IsSuccess);
                Assert.Equal(login.GameUID, nicePlay.CurrentUID);
                Assert.Equal(login.Token, Assert.Single(raised).Token);
                Assert.True(nicePlay.IsLoggedIn);

                // This second Login is not awaited yet. While logged in, it has already sent
                // refreshToken to the native side before the task completes. The refresh keeps the
                // game UID but returns a new token.
                var refreshing = nicePlay.Login();
                Assert.Equal("refreshToken", LastCall);
                var refresh = await refreshing;
                Assert.Equal(login.GameUID, refresh.GameUID);
                Assert.NotEqual(login.Token, refresh.Token);
            }
            finally
            {
                world.Dispose();
            }
        }

        [Fact]
        public async Task LoginFailureGivesTheError()
        {
            var world = ClientWorld();
            try
            {
                // Blank app settings make the login fail. The failure comes back in the result as
                // error code 1001 with its text, not as an exception.
                NativeAuthModel.Instance.Set("", "", "");
                var login = await world.GetNicePlayComponent().Login();
                Assert.False(login.IsSuccess);
                Assert.Equal(1001, login.ErrorCode);
                Assert.Equal("The app is not set up.", login.ErrorText);
            }
            finally
            {
                world.Dispose();
            }
        }

        [Fact]
        public async Task OnlyOneLoginRunsAtATime()
        {
            var world = ClientWorld();
            var lines = new ConcurrentQueue<string>();
            var writer = Ixtarex.Log.Writer;
            // Log lines go into a concurrent queue because the two logins may write from other
            // threads. The old writer is restored in finally so that later tests log normally.
            Ixtarex.Log.Writer = lines.Enqueue;
            try
            {
                var nicePlay = world.GetNicePlayComponent();
                // Two overlapping Login calls log only one request line, and both results carry
                // the same token. The second call joins the first instead of sending its own
                // request.
                var results = await Task.WhenAll(nicePlay.Login(), nicePlay.Login());
                Assert.Single(lines, x => x.Contains("Login request sent"));
                Assert.Equal(results[0].Token, results[1].Token);
            }
            finally
            {
                Ixtarex.Log.Writer = writer;
                world.Dispose();
            }
        }

        [Fact]
        public void NicePlayIsOffOnTheServer()
        {
            // Program.Start gives the server world. It has no NicePlay component, and the global
            // component reports IsAvailable as false.
            var world = Program.Start();
            try
            {
                Assert.Null(world.GetNicePlayComponent());
                Assert.False(world.GetGlobalComponent<NicePlayComponent>().IsAvailable);
            }
            finally
            {
                world.Dispose();
            }
        }

        [Fact]
        public async Task PurchaseOfAStoreProductIsNotPaid()
        {
            var world = ClientWorld();
            try
            {
                var nicePlay = world.GetNicePlayComponent();
                var parameters = new Dictionary<string, string> { ["source"] = "shop" };

                // Buying a store product throws IAPPurchaseException, but only after the native
                // side received the buy call with the product id, a local flag and the parameters
                // as JSON. gold_mine.ios throws IAPItemNotAvailable instead.
                await Assert.ThrowsAsync<NicePlayComponent.IAPPurchaseException>(() => nicePlay.BuyProduct("starter_bundle.ios", parameters, CancellationToken.None));
                Assert.Equal("iap buyProduct starter_bundle.ios local {\"source\":\"shop\"}", LastCall);
                await Assert.ThrowsAsync<NicePlayComponent.IAPItemNotAvailable>(() => nicePlay.BuyProduct("gold_mine.ios", parameters, CancellationToken.None));
            }
            finally
            {
                world.Dispose();
            }
        }

        [Fact]
        public void MigrationEventsSupportAndRatingReachTheSdk()
        {
            var world = ClientWorld();
            try
            {
                var nicePlay = world.GetNicePlayComponent();
                NativeMigrate.MigrateResult migrated = null;
                // The callback stores its result in migrated. That value is checked right after
                // Migrate returns, so the callback has already run by then.
                nicePlay.MigrateCallback += (sender, result) => migrated = result;

                nicePlay.Migrate("Rookie", 12);
                Assert.Equal("migrate Rookie 12", LastCall);
                Assert.True(migrated.IsSuccess);

                nicePlay.LogEvent("tutorial_done");
                Assert.Equal("event tutorial_done", LastCall);
                // With a value and null parameters, the event text adds the value and nothing
                // else.
                nicePlay.LogEvent("score", 42.5, null);
                Assert.Equal("event score 42.5", LastCall);
                // Enum values reach the native side as numbers: General and Completed both appear
                // as 1.
                nicePlay.LogMissionStatus(NicePlayComponent.MissionType.General, NicePlayComponent.MissionStatus.Completed, "m7");
                Assert.Equal("eventMission 1 1 m7", LastCall);
                nicePlay.LogLevelUp();
                Assert.Equal("eventLevelUp 1", LastCall);
                nicePlay.ShowSupportMenu(true);
                Assert.Equal("showSupportMenu 0 local client 1", LastCall);
                nicePlay.ShowRatingPrompt();
                Assert.Equal("showRatingPrompt local client 1", LastCall);
            }
            finally
            {
                world.Dispose();
            }
        }
    }
}
