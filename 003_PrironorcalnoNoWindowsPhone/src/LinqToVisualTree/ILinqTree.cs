/*
 * A generic tree-node contract: a node lists its children and exposes its parent.
 */
using System.Collections.Generic;

namespace LinqToVisualTree
{
    public interface ILinqTree<T>
    {
        IEnumerable<T> Children();

        T Parent { get; }
    }
}
