/*
 * Pairs a timestamp with a Rhino document object in a mutable value type, exposed through get/set
 * properties.
 */
using System;
using Rhino.DocObjects;

namespace BriviMex
{
    public struct MyData
    {
        private DateTime myIndex;
        private RhinoObject myGeos;

        public DateTime Index
        {
            get => myIndex;
            set => myIndex = value;
        }

        public RhinoObject Geos
        {
            get => myGeos;
            set => myGeos = value;
        }

        /// <summary>
        /// The parameterless default leaves Index at DateTime.MinValue and Geos null.
        /// </summary>
        public MyData(DateTime index, RhinoObject geo)
        {
            myIndex = index;
            myGeos = geo;
        }
    }
}
