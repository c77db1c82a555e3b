 using System;
using System.Collections;

namespace PivotDataTable {
    internal class TopComparer : IComparer {
        public TopComparer() {
        }

        /// <summary>
        /// Compares an item with a plain Y coordinate, not with another item, so it only suits
        /// searches whose key is an int.
        /// </summary>
        [DoNotObfuscate]
        public int Compare(object _x, object _y) {
            CubeItem x = (CubeItem)_x;
            int y = (int)_y;
            return x.Bounds.Top.CompareTo(y);
        }
    }
}

namespace PivotDataTable {
    /// <summary>
    /// Marks a member whose name must be kept as it is.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class DoNotObfuscateAttribute : Attribute {
    }
}
