/*
 * Exception type for a broken installation or unreadable agreement state in the terms flow;
 * EnforceTermsAndConditions catches it and shows its message.
 */
using System;

namespace ArcGis_Pro_Connect
{
    [Serializable()]
    public class TermsAndConditionsException : System.Exception
    {
        public TermsAndConditionsException() : base() { }
        public TermsAndConditionsException(string message) : base(message) { }
        public TermsAndConditionsException(string message, System.Exception innerException)
            : base(message, innerException) { }
    }
}
