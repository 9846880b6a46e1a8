/*
 * Defines an attribute whose constructor takes one string and stores nothing.
 */
namespace QuadeRio
{
    using System;

    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
