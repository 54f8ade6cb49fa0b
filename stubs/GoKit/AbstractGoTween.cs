// Stand-in for GoKit (prime31): a running tween. Tweens here end as soon as they start (see Go),
// so there is nothing left to play.
public abstract class AbstractGoTween
{
    public void play()
    {
    }
}
