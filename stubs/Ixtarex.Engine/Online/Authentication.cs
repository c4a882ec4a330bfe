// Stand-in for the platform's sign-in (not its source): the local player is signed in at once,
// as one fixed account, with a session whose federation is the back-end stand-in of this process.
using System;
using Ixtarex.OnlinePlatform;

namespace Ixtarex.Engine
{
    public class Authentication
    {
        /// <summary>The account this machine signs in as.</summary>
        public const string LocalFedId = "local:player";

        public Authentication(World world)
        {
            Session = new Session((Credential)LocalFedId, new Federation(new Uri("http://localhost/"), BackEnd.Instance), world.CancellationToken);
        }

        public Session Session { get; private set; }
    }
}
