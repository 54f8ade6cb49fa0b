// Stand-in for fastJSON's JSONParameters: the game passes the defaults only, so it holds nothing.
namespace fastJSON
{
    public sealed class JSONParameters
    {
    }
}
