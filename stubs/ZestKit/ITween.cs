// Stand-in for ZestKit (prime31): a tween of a value of type T. The game only names it as the
// argument of a completion handler.
namespace Prime31.ZestKit
{
    public interface ITween<T> where T : struct
    {
    }
}
