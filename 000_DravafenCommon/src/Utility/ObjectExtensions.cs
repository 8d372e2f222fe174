using System.Linq;

namespace Dravafen.Common.Utility
{
    public static class ObjectExtensions
    {
        public static bool IsNull(this object value)
        {
            return value == null;
        }

        /// <summary>
        /// Copies the value of every public readable and writable property onto the target.
        /// </summary>
        public static void CopyValuesTo<T>(this T source, T target)
        {
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                property.SetValue(target, property.GetValue(source));
            }
        }
    }
}
