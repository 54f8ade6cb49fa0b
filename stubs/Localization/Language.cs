// Stand-in for Localization.
public static class Language
{
}
