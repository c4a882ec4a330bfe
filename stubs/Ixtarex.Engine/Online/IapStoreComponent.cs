// Stand-in for the CRM's in-app purchase store (billing; not its source): on start it loads the
// store's catalogue from the back end into Data. It takes no payment, so no purchase ever
// completes: PurchaseCompleted is never raised and there is no native store (NativeStorePtr is 0).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.OnlinePlatform;
using Newtonsoft.Json.Linq;

namespace Ixtarex.Engine
{
    [Component("Online Platform/Business/IAP Store", false)]
    public class IapStoreComponent : CrmBaseComponent
    {
        public class StoreData
        {
            public List<IapStoreItem> Items { get; set; }
        }

        public class StoreRefreshedArgs : EventArgs
        {
            public StoreData Data { get; set; }
        }

        public class PurchaseCompletedArgs : EventArgs
        {
            public Dictionary<string, int> Diff { get; set; }
            public string PackId { get; set; }
            public string FullPackId { get; set; }
        }

        private StoreData data;

        public StoreData Data
        {
            get { return data; }
            private set { NotifySet(ref data, value); }
        }

        public IntPtr NativeStorePtr
        {
            get { return IntPtr.Zero; }
        }

        public event EventHandler<StoreRefreshedArgs> StoreRefreshed;
        public event EventHandler<PurchaseCompletedArgs> PurchaseCompleted;

        protected override async Task InitAsync(CancellationToken ct)
        {
            await base.InitAsync(ct);
            using (var request = new FedRequestMessage(OnlineService.CrmIap, HttpMethod.Get, "store"))
            {
                var response = await World.Authentication.Session.JsonRequest(request, ct);
                Data = new StoreData { Items = response.Token["items"].OfType<JObject>().Select(x => new IapStoreItem(x)).ToList() };
            }
            StoreRefreshed?.Invoke(this, new StoreRefreshedArgs { Data = Data });
        }
    }
}
