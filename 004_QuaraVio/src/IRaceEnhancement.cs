/// <summary>
/// A race enhancement prop on the vehicle (shield, speed turbines): created once, then shown or
/// hidden with its in and out animations.
/// </summary>
public interface IRaceEnhancement
{
    void Init();

    void Toggle(bool value);

    void AnimateIn();

    void AnimateOut();
}
