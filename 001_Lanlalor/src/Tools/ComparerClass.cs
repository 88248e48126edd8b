using System;
using System.Collections.Generic;

namespace Lanlalor.Tools
{
    // to enable comparing geometries using other thatn reference equality
    public class ComparerClass<T> : IEqualityComparer<T> where T : class
    {
        private readonly Func<T, T, bool> comparerFunc;

        public ComparerClass(Func<T, T, bool> func)
        {
            comparerFunc = func;
        }

        public bool Equals(T x, T y)
        {
            return comparerFunc(x, y);
        }

        /// <summary>
        /// Hash-based collections call Equals only when hash codes match, so objects the function
        /// deems equal must share a hash code: every object gets the same one, and the function
        /// decides.
        /// </summary>
        public int GetHashCode(T obj)
        {
            return 0;
        }
    }
}
