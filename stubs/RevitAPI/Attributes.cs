// Stand-in for Revit's API (RevitAPIUI.dll): the attribute that external commands carry.

using System;

namespace Autodesk.Revit.Attributes
{
    /// <summary>Written [Transaction(TransactionMode.Manual)] on external commands.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
        }
    }

    public enum TransactionMode
    {
        Manual = 1,
    }
}
