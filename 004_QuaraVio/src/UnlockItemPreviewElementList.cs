

/// <summary>
/// Typed list of UnlockItemPreviewElement entries, with behavior inherited from
/// PreviewElementListBase.
/// </summary>
public class UnlockItemPreviewElementList : PreviewElementListBase<UnlockItemPreviewElement>
{

}
