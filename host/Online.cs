using Ixtarex.Engine;
using Ixtarex.NicePlaySDK;

namespace Game.Host
{
    /// <summary>
    /// The online parts of a World's scene, as the engine would attach them: the NicePlay SDK's
    /// component and the signed-in user's CRM entity (campaigns, store, ads and popups).
    /// </summary>
    public static class Online
    {
        public static void BuildScene(World world)
        {
            if (world.SceneComponents.GetChildByName("NicePlay") != null)
                return;
            var nicePlay = world.SceneComponents.AddGameObject("NicePlay").AddComponent<NicePlayComponent>();
            // The scene's NicePlay settings; the SDK's stand-in takes any app.
            nicePlay.AppID = "local";
            nicePlay.ApiKey = "local";
            nicePlay.AppleID = "local";
            nicePlay.ServerID = "local";

            var fedId = world.Authentication.Session.Credential.ToString();
            var user = world.SceneComponents.AddGameObject("CRM " + fedId);
            foreach (var component in new CrmBaseComponent[] { new CRMComponent(), new IapStoreComponent(), new AdsComponent(), new PopUpsComponent() })
            {
                component.FedId = fedId;
                user.AddComponent(component);
            }
        }
    }
}
