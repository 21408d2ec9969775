/*
 * Declares a list of TH4Record rows with BindingList change notification, adding nothing of its
 * own.
 */
using System.ComponentModel;

namespace DalbeVan
{
    public class TH4Rows : BindingList<TH4Record>
    {
    }
}
