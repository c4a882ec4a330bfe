namespace Ixtarex.OnlinePlatform
{
    /// <summary>
    /// Names a user of the online platform (a federated id). Credential.Me stands for the user the
    /// session is signed in as.
    /// </summary>
    public struct Credential
    {
        private readonly string id;

        private Credential(string id)
        {
            this.id = id;
        }

        public static readonly Credential Me = new Credential("me");

        public static explicit operator Credential(string id)
        {
            return new Credential(id);
        }

        public override string ToString()
        {
            return id ?? "";
        }
    }
}
