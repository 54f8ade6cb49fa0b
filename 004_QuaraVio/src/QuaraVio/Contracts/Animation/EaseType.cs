namespace QuaraVio.Contracts.Animation
{
    /// <summary>
    /// Easing of a tween passed under "easetype" to IAnimationHelper. The values are those of the
    /// tween engine's own ease types, which the helper casts them to.
    /// </summary>
    public enum EaseType
    {
        easeInQuad = iTween.EaseType.easeInQuad,
        easeOutQuad = iTween.EaseType.easeOutQuad,
        easeOutBack = iTween.EaseType.easeOutBack,
        linear = iTween.EaseType.linear
    }
}
