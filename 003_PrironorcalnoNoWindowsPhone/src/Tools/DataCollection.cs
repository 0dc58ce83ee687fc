/*
 * Declares DataCollection, a class with no members, so it holds no data or behavior.
 */
namespace Prironor.calnoNo.WindowsPhone.Tools
{
    public class DataCollection
    {

    }
}
