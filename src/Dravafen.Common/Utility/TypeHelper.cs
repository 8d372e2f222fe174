/*
 * Gives the component-model type converter of a given type through TypeDescriptor.
 */
using System;
using System.ComponentModel;

namespace Dravafen.Common.Utility
{
    public static class TypeHelper
    {
        public static TypeConverter GetTypeConverter(Type type)
        {
            return TypeDescriptor.GetConverter(type);
        }
    }
}
