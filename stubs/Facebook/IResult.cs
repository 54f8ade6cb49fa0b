// Stand-in for the Facebook SDK for Unity's IResult: the answer to a request.
namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }
    }
}
