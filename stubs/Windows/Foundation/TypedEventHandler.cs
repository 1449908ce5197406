// Stand-in for the Windows Runtime delegate Windows.Foundation.TypedEventHandler.
namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}
