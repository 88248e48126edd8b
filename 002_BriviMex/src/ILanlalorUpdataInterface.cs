/*
 * Defines a one-method contract for passing a string list to implementers.
 */
using Grasshopper.Kernel;
using System;

namespace BriviMex
{
    public interface ILanlalorUpdataInterface
    {
        /// <summary>
        /// Null or empty lists are left to each implementer.
        /// </summary>
        void UpdateParam(System.Collections.Generic.List<System.String> pa);
    }
}
