/*
 * Callback signature taking an Engage response string, status code and error.
 */
namespace DeltaDNA
{
    public delegate void EngageResponse(string response, int statusCode, string error);
}
