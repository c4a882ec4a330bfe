namespace Ixtarex.OnlinePlatform
{
    /// <summary>
    /// Names a user of the online platform (a federated id). Credential.Me stands for the user the
    /// session is signed in as. Two credentials are equal when their text is.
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

        public static bool operator ==(Credential a, Credential b)
        {
            return a.id == b.id;
        }

        public static bool operator !=(Credential a, Credential b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Credential && this == (Credential)obj;
        }

        public override int GetHashCode()
        {
            return id != null ? id.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return id ?? "";
        }
    }
}
