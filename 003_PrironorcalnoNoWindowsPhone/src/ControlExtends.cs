/*
 * Walks a dependency object's visual tree depth-first through VisualTreeAdapter, yielding each
 * descendant lazily, and filters that walk by type.
 */
using System.Collections.Generic;
using System.Windows;
using LinqToVisualTree;
using System.Linq;

namespace Prironor.calnoNo.WindowsPhone {
    public static class ControlExtends
    {
        /// <summary>
        /// Pre-order: a child is yielded before its own subtree, so for children A (which has child
        /// A1) and B the order is A, A1, B.
        /// </summary>
        public static IEnumerable<DependencyObject> Descendants(this DependencyObject item) {
            ILinqTree<DependencyObject> adapter = new VisualTreeAdapter(item);
            foreach (var child in adapter.Children())
            {
                yield return child;
                foreach (var subchild in child.Descendants())
                {
                    yield return subchild;
                }
            }
        }
        /// <summary>
        /// 筛选出指定类型的所有后代
        /// </summary>
        /// <typeparam name="T">指定类型,例如:Popoup</typeparam>
        /// <param name="item">DependencyObject</param>
        /// <returns>指定类型的后代枚举</returns>
        public static IEnumerable<DependencyObject> Descendants<T>(this DependencyObject item) {
            return item.Descendants().Where(i => i is T).Cast<DependencyObject>();
        }
    }
}
