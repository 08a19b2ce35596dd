[System.Serializable]
internal sealed class RegistryException : System.ApplicationException {
    public RegistryException() {
    }
    public RegistryException(string message) : base(message) {
    }
    public RegistryException(string message, System.Exception inner) : base(message, inner) {
    }
    protected RegistryException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {
    }
}
