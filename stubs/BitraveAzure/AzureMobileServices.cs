// Stand-in for the Bitrave Azure Mobile Services client's AzureMobileServices. It answers with
// AzureResponse, which the project's own Bitrave folder holds, so this file is compiled into the
// game's assembly (QuaraVio.csproj), not into Stubs. Nothing goes to the address it is given: the
// calls are served by LocalGameServer, the game's server kept on this machine.
using System;
using System.Collections.Generic;

namespace Bitrave.Azure
{
    public class AzureMobileServices
    {
        /// <param name="url">The server's address (never contacted).</param>
        /// <param name="applicationKey">The application key (the local server has no use for it).</param>
        /// <param name="option">The callers pass true; the local server has no use for it.</param>
        public AzureMobileServices(string url, string applicationKey, bool option)
        {
        }

        /// <summary>
        /// Calls the server's custom API: the answer is the list of rows as TResult, or the error,
        /// on the next frame.
        /// </summary>
        public void ApiCall<TResult, TRequest>(TRequest request, string apiName, Action<AzureResponse<List<TResult>>> callback)
        {
            LocalGameServer.Call<TResult>(apiName, request, (rows, error) =>
            {
                if (callback == null)
                {
                    return;
                }
                callback(error == null
                    ? new AzureResponse<List<TResult>>(AzureResponseStatus.Success, rows)
                    : new AzureResponse<List<TResult>>(error));
            });
        }
    }
}
