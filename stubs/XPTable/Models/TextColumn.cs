// Stand-in for XPTable: a column that shows its cells' text.
namespace XPTable.Models
{
    public class TextColumn : Column
    {
    }
}
