// Stand-in for EZ GUI: an item of a UIScrollList.
public interface IUIListObject : IUIObject
{
}
