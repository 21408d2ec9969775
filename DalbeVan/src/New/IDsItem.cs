/*
 * Names a data-set item and its value, with settable limits and status.
 */
namespace DalbeVan.New
{
    public interface IDsItem
    {
        string Name { get; }
        string Value { get; }

        string UpperLimit { get; set; }

        string LowerLimit { get; set; }

        string Status { get; set; }
    }
}
