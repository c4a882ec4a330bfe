/*
 * Tests the online layer: CRM-driven popups, parsing of store transactions, and CRM lookup through
 * the session. The popup tests start the program and record PopUpsComponent events into a list.
 * They wait for the session's first campaign popup and clear the list, then trigger pointcuts and
 * wait for a given event count. Taps on the native popup go through an imported native call on the
 * component's native handle, and the command line closes popups. The last two tests check that CRM
 * entities and their user components are handed out per credential.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Engine;
using Ixtarex.NicePlaySDK;
using Ixtarex.OnlinePlatform;
using Xunit;

namespace Game.Tests
{
    public class OnlineTests : StartedWorldTest
    {
        /// <summary>The native popup view's stand-in: the player taps a link of the popup on screen.</summary>
        [DllImport("nativeengine")]
        private static extern void PopUpsComponent_Redirect_stub(IntPtr self, string redirection);

        private PopUpsComponent popups;
        private readonly List<string> events = new List<string>();

        /// <summary>
        /// Builds a popup action for a campaign and popup id, with priority 1 and the condition
        /// level &gt;= 3.
        /// </summary>
        private static CRMComponent.TriggeredAction Popup(string campaign, string popupId)
        {
            var action = new CRMComponent.TriggeredAction { Action = new PointCutAction { Id = campaign, Type = "popup", PopupId = popupId, Priority = 1 } };
            action.Condition.Conditions.Add(new CRMComponent.Condition { LValueName = "level", Op = ">=", RValueStr = "3" });
            return action;
        }

        /// <summary>Starts the program and watches its popups, once the session's campaign popup has had time to show.</summary>
        private void StartWatchingPopups()
        {
            Start();
            popups = world.CRM.GetUserComponent<PopUpsComponent>();
            popups.PopupShown += (s, animated) => events.Add("shown");
            popups.PopupClosed += (s, animated) => events.Add("closed");
            popups.PopupWillNotShow += (s, e) => events.Add("will not show");
            popups.PopupRedirection += (s, destination) => events.Add("redirect " + destination);
            // Waits up to a second for the session's first popup event; the result of the wait is
            // not asserted. Clearing the list afterwards means each test counts only its own
            // events.
            SpinWait.SpinUntil(() => events.Count > 0, 1000);
            events.Clear();
        }

        [Fact]
        public void TheSessionsCampaignPopupShowsAtTheStartAndItsCallbacksRaiseEvents()
        {
            StartWatchingPopups();
            // The session's welcome popup is on screen at this point.
            Assert.True(popups.isWelcomeScreenShow);
            // The native redirect with "store" raises PopupRedirection, which is recorded as
            // "redirect store".
            PopUpsComponent_Redirect_stub(((INativeReference)popups).Self, "store");
            // The player taps its close button; the shown callback named the popup on screen,
            // which the CRM hears closed. With none on screen, the line does nothing.
            Call("popup close");
            // The second close finds no popup on screen. Only one "crm: popup closed" line is
            // logged, and it ends with the welcome id.
            Call("popup close");
            Assert.Single(log, x => x.Contains("crm: popup closed"));
            Assert.Contains(log, x => x.EndsWith("crm: popup closed welcome"));

            // Once it is closed, the next campaign's popup shows; one at a time.
            var offer = Popup("campaign-2", "offer");
            var other = Popup("campaign-3", "other");
            // Two actions are given for one pointcut. Only offer shows and is marked handled;
            // other stays unhandled.
            world.CRM.GetUserComponent<CRMComponent>().TriggerPointcut("main_menu", offer, other);
            // Three events are expected: the redirect and the close from above, then the offer
            // being shown.
            Assert.True(SpinWait.SpinUntil(() => events.Count == 3, 5000));
            Assert.Equal(new[] { "redirect store", "closed", "shown" }, events);
            Assert.True(offer.Handled);
            Assert.False(other.Handled);
        }

        [Fact]
        public void PopupThatWillNotShowLetsFullscreenPopupsShowAgain()
        {
            StartWatchingPopups();
            // Closes the welcome popup directly and drops its close event, so the list starts
            // empty.
            popups.ClosePopUp();
            events.Clear();
            var crm = world.CRM.GetUserComponent<CRMComponent>();
            // An empty popup id gives "will not show". The next popup still shows, so a popup that
            // fails doesn't block later fullscreen ones.
            crm.TriggerPointcut("main_menu", Popup("campaign-3", ""));
            Assert.True(SpinWait.SpinUntil(() => events.Count == 1, 5000));
            crm.TriggerPointcut("main_menu", Popup("campaign-4", "offer"));
            Assert.True(SpinWait.SpinUntil(() => events.Count == 2, 5000));
            Assert.Equal(new[] { "will not show", "shown" }, events);
        }

        [Fact]
        public void PopupsStopListeningToTheCrmWhenStopped()
        {
            StartWatchingPopups();
            // Once the component is removed, it raises no popup events, while the CRM still marks
            // the action handled.
            popups.GameObject.RemoveComponent(popups);
            var action = Popup("campaign-5", "welcome");
            world.CRM.GetUserComponent<CRMComponent>().TriggerPointcut("main_menu", action);
            Assert.Empty(events);
            Assert.True(action.Handled);
        }

        private static string Transaction(string item)
        {
            // A fixed transaction envelope around the given item JSON. Its state field reads back
            // as Purchased, and only the item changes between tests.
            return @"{ ""transaction_id"": ""t-1"", ""transaction_state"": 3, ""transaction_time"": ""2020-01-01"", ""error"": 0,
                ""error_message"": """", ""error_string"": """", ""payment_state"": 1, ""process_count"": 1, ""restore"": false,
                ""seconds_before_transaction"": 2, ""timestamp"": ""1577836800"", ""billing_name"": ""apple"", ""billing_type"": ""iap"",
                ""billing"": { ""name"": ""apple"" }, ""item"": " + item + " }";
        }

        [Fact]
        public void StoreTransactionGivesItsBasicPurchaseInfo()
        {
            // The bundle's basic info matches its first item: 250 HardCurrency. HasPromo is true
            // for the item with a replaced_quantity (200 beside 250) and false for the item
            // without one.
            var bundle = new IapTransaction(Transaction(@"{ ""type"": ""bundle"", ""bundle_items"": [ { ""item"": ""HardCurrency"", ""quantity"": 250, ""replaced_quantity"": 200 }, { ""item"": ""SoftCurrency"", ""quantity"": 9 } ] }"));
            var info = bundle.GetBasicPurchaseInfo();

            Assert.True(bundle.Valid);
            Assert.Equal(NativeIAP.TransactionState.Purchased, bundle.TransactionState);
            Assert.Equal(250, info.Amount);
            Assert.Equal("HardCurrency", info.ItemType);
            Assert.True(bundle.Item.BundleItems[0].HasPromo);
            Assert.False(bundle.Item.BundleItems[1].HasPromo);

            // For an item that is not a bundle, the basic info is its own type and quantity.
            info = new IapTransaction(Transaction(@"{ ""type"": ""SoftCurrency"", ""quantity"": 5000 }")).GetBasicPurchaseInfo();
            Assert.Equal(5000, info.Amount);
            Assert.Equal("SoftCurrency", info.ItemType);
        }

        [Fact]
        public void TransactionWithoutIdOrItemGivesUnknownPurchase()
        {
            // Without the envelope there is no transaction_id, so the transaction is invalid and
            // Item stays null.
            var noId = new IapTransaction(@"{ ""item"": { ""type"": ""SoftCurrency"", ""quantity"": 5 } }");
            Assert.False(noId.Valid);
            Assert.Null(noId.Item);

            // The type "bundleable" gives amount 0 and type "Unknown", even with a quantity of 3.
            var emptyBundle = new IapTransaction(Transaction(@"{ ""type"": ""bundleable"", ""quantity"": 3 }")).GetBasicPurchaseInfo();
            Assert.Equal(0, emptyBundle.Amount);
            Assert.Equal("Unknown", emptyBundle.ItemType);
        }

        [Fact]
        public void TheSessionsCrmServiceGivesOneCrmEntityAUser()
        {
            Start();
            // GetCRM with no credential gives the world's own CRM. With a credential it gives one
            // entity per credential, the same object on every call.
            var crmService = world.Authentication.Session.GetService<CrmService>();
            Assert.Same(world.CRM, crmService.GetCRM());
            Assert.Same(crmService.GetCRM((Credential)"friend:1"), crmService.GetCRM((Credential)"friend:1"));
            Assert.NotSame(crmService.GetCRM(), crmService.GetCRM((Credential)"friend:1"));
        }

        [Fact]
        public async Task CrmUserComponentIsGivenOnceTheUserEntityHasIt()
        {
            Start();
            // This request is made before any friend:1 entity has a CRMComponent, so the task
            // stays pending.
            var pending = world.CRM.GetUserComponentAsync<CRMComponent>("friend:1", CancellationToken.None);
            using (var cancel = new CancellationTokenSource())
            {
                var cancelled = world.CRM.GetUserComponentAsync<AdsComponent>("friend:1", cancel.Token);
                // Adding the component and setting FedId does not complete the request yet. It
                // completes only after world.Update.
                var crm = world.SceneComponents.AddGameObject("CRM friend:1").AddComponent<CRMComponent>();
                crm.FedId = "friend:1";
                Assert.False(pending.IsCompleted);

                world.Update();
                Assert.Same(crm, await pending);
                // The AdsComponent request never finds a component. Cancelling its token ends it
                // with an OperationCanceledException, and ThrowsAnyAsync also accepts derived
                // types.
                cancel.Cancel();
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => cancelled);
            }
        }
    }
}
