/*
 * Contract for an object that exposes a settable array of reference points and reports whether it
 * is disposed.
 */
namespace QuaraVio.ActionProcessing
{
    public interface IActionObject
    {
        ActionObjectReferencePoint[] ReferencePoints { get; set; }
        bool IsDisposed { get; }
    }
}
