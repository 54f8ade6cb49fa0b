/*
 * Internal filter values passed to IResolver.Supports: All (0), CreateOnly (1), SingletonOnly (2).
 */
namespace QuaraVio.Core
{
    internal enum ResolveOptions : int
    {
        All = 0,
        CreateOnly = 1,
        SingletonOnly = 2
    }
}
