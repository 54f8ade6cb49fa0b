/*
 * Wraps the outcome of a remote service call in one shape: HTTP status code and description, a
 * success or failure Status, an error text and typed response data. Each constructor covers one
 * source: a RestSharp response, data already obtained, or a caught exception. For an exception it
 * reports BadRequest with the message and stack trace.
 */
using System.Net;
using RestSharp;

namespace Bitrave.Azure
{
    public class AzureResponse<T>
    {
    	/// <summary>
    	/// Default constructor for REST requests
    	/// </summary>
        public AzureResponse(IRestResponse response)
        {
            Error = response.ErrorMessage;
            SetStatus(response);
            // Set after SetStatus, so a response built from a REST response always reports
            // Failure, whatever HTTP code was copied.
            Status = AzureResponseStatus.Failure;
        }
        
        /// <summary>
        /// Default constructor for AZURE requests. 
        /// </summary>
        public AzureResponse(AzureResponseStatus status, T responseData)
        {
            Status = status;
            // This success path makes up a 200 OK instead of reading one from a transport
            // response.
            StatusCode = HttpStatusCode.OK;
            StatusDescription = "200 OK";
            ResponseData = responseData;
        }

        /// <summary>
        /// Catch-all method if the exception is thrown
        /// </summary>
        /// <param name="exception">Exception thrown</param>
        public AzureResponse(System.Exception exception)
        {
            StatusCode = HttpStatusCode.BadRequest;
            StatusDescription = "An Exception was thrown.  Check \"Error\" property for description.";
            Error = exception.Message + "\n" + exception.StackTrace;
            Status = AzureResponseStatus.Failure;
        }

        private void SetStatus(IRestResponse response)
        {
            StatusCode = response.StatusCode;
            StatusDescription = response.StatusDescription;
        }

        public HttpStatusCode StatusCode {get; private set;}
        public string StatusDescription { get; private set; }
        public AzureResponseStatus Status {get; private set;}
        public string Error { get; set; }
        public T ResponseData {get; internal set;}
        public RestRequestAsyncHandle handle {get; internal set;}
    }
}
