// Stand-in for the analytics SDK's QuavilorAnalyticsCommon.Domain.Base types: the status codes
// its calls answer, and the response that carries one with a message.
namespace QuavilorAnalyticsCommon.Domain.Base
{
    public enum SAStatusCodes
    {
        Success,
        InvalidArgument,
        TryCatchException
    }

    /// <summary>
    /// The answer of an SDK call.
    /// </summary>
    public sealed class SAResponse
    {
        public SAResponse(SAStatusCodes status, string message)
        {
            Status = status;
            Message = message;
        }

        public SAStatusCodes Status { get; private set; }

        public string Message { get; private set; }
    }
}
