// Stand-in for XPTable: the handler of a table's cell mouse events.
namespace XPTable.Events
{
    public delegate void CellMouseEventHandler(object sender, CellMouseEventArgs e);
}
