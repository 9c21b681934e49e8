/*
 * Base for records whose constructor fills each public instance field that is still null with a
 * fresh instance of that field's type, so derived record fields start populated.
 */
using System;
using System.Reflection;

namespace BlitzTool
{
    public abstract class BlitzType
    {
        public const int SizeOf = 0;

        protected BlitzType()
        {
            foreach (var field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.GetValue(this) == null)
                {
                    field.SetValue(this, Activator.CreateInstance(field.FieldType));
                }
            }
        }
    }
}
