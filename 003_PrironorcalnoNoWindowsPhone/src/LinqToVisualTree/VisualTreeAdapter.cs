/*
 * Wraps one DependencyObject so that its visual children and parent can be read through the
 * ILinqTree interface, passing each call on to VisualTreeHelper.
 */
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace LinqToVisualTree {
    public class VisualTreeAdapter : ILinqTree<DependencyObject> {
        private DependencyObject _item;
        
        public VisualTreeAdapter(DependencyObject item) {
            _item = item;
        }
        public IEnumerable<DependencyObject> Children() {
            // The count is read once when enumeration starts, and each child is fetched by index
            // only as the caller advances.
            int childrenCount = VisualTreeHelper.GetChildrenCount(_item);
            for (int i = 0; i < childrenCount; i++) {
                yield return VisualTreeHelper.GetChild(_item, i);

            }
        }
        public DependencyObject Parent {
            get { return VisualTreeHelper.GetParent(_item); }
        }
    }
}
