namespace Ixtarex.OnlinePlatform
{
    /// <summary>
    /// A player's federated id. Two credentials are equal when their text is.
    /// </summary>
    public struct Credential
    {
        string value;

        public Credential(string value)
        {
            this.value = value;
        }

        static public explicit operator Credential(string value)
        {
            return new Credential(value);
        }

        static public bool operator ==(Credential a, Credential b)
        {
            return a.value == b.value;
        }

        static public bool operator !=(Credential a, Credential b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Credential && this == (Credential)obj;
        }

        public override int GetHashCode()
        {
            return value != null ? value.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return value;
        }
    }
}
