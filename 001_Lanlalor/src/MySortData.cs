/*
 * Adds a payload of any type to the key-and-index pair, compared only by the inherited key.
 */
using System;

namespace Lanlalor
{
    public class MySortData<T1, T2> : MyData<T1> where T1 : IComparable<T1>
    {
        private T2 _myData;
        public T2 myData { get => _myData; set => _myData = value; }
        public MySortData(T1 sortData, int index, T2 data) : base(sortData,index)
        {
            myData = data;
        }
    }
}
