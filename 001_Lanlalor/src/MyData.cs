/*
 * Pairs a sort key with an integer index, so sorting by the key, which is all CompareTo compares,
 * carries each item's index along.
 */
using System;

namespace Lanlalor
{
    /// <summary>
    /// コンポーネントに読み込ませるクラス
    /// </summary>
    public class MyData<T> : IComparable<MyData<T>> where T : IComparable<T>
    {
        private T _mySortData;
        private int _myIndex; //参照するIndexを格納する

        public T mySortData { get => _mySortData; set => _mySortData = value; }
        public int myIndex { get => _myIndex; set => _myIndex = value; }

        public MyData(T sortData, int index)
        {
            mySortData = sortData;
            myIndex = index;
        }

        /// <summary>
        /// A null other, or a null key on this instance, throws NullReferenceException.
        /// </summary>
        public int CompareTo(MyData<T> other)
        {
            return this.mySortData.CompareTo(other.mySortData);
        }
    }
}
