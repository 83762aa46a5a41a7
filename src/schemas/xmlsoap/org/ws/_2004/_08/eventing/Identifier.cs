namespace schemas.xmlsoap.org.ws._2004._08.eventing
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Identifier of a subscription, a URI of the form "uuid:&lt;guid&gt;".
    /// </summary>
    [DataContract(Namespace = "http://schemas.xmlsoap.org/ws/2004/08/eventing")]
    public class Identifier
    {
        private const string UuidScheme = "uuid:";

        /// <summary>The identifier as sent.</summary>
        [DataMember]
        public string Value { get; set; }

        /// <summary>The GUID part of the identifier.</summary>
        public string GuidString
        {
            get { return Value != null && Value.StartsWith(UuidScheme) ? Value.Substring(UuidScheme.Length) : Value; }
        }
    }
}
