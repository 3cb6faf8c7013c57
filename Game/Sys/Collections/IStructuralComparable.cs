/*
 * Interface comparing this object to another using a supplied IComparer.
 */
using System.Collections;

namespace Sys.Collections
{
    public interface IStructuralComparable
    {

        int CompareTo(object other, IComparer comparer);

    }
}
