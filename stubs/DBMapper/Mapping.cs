// Stand-in for DBMapper, the author's own ORM, which no registry serves: the class-to-table map.
// A class is mapped by the standard DataAnnotations attributes: [Table("name")] names its table,
// [Key] marks the identity, [DatabaseGenerated(Computed)] a generated column, [NotMapped] skips a
// property; every other public read-write property is a column of the same name.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;

namespace DBMapper
{
    public class MappedProperty
    {
        public MappedProperty(PropertyInfo property)
        {
            Property = property;
            IsIdentity = property.IsDefined(typeof(KeyAttribute), true);
            var generated = property.GetCustomAttribute<DatabaseGeneratedAttribute>(true);
            IsGenerated = generated != null && generated.DatabaseGeneratedOption == DatabaseGeneratedOption.Computed;
        }

        public PropertyInfo Property { get; private set; }
        public bool IsIdentity { get; private set; }
        public bool IsGenerated { get; private set; }
    }

    public class BaseMap<T>
    {
        internal BaseMap()
        {
            var table = typeof(T).GetCustomAttribute<TableAttribute>(true);
            DBTable = table == null ? typeof(T).Name : table.Name;
            Columns = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && !p.IsDefined(typeof(NotMappedAttribute), true))
                .Select(p => new MappedProperty(p))
                .ToList();
        }

        public string DBTable { get; private set; }
        public IEnumerable<MappedProperty> Columns { get; private set; }

        internal MappedProperty Identity
        {
            get
            {
                var key = Columns.FirstOrDefault(c => c.IsIdentity);
                if (key == null) throw new InvalidOperationException(typeof(T).Name + " has no [Key] property");
                return key;
            }
        }

        /// <summary>Null when the property is not a mapped column.</summary>
        public MappedProperty GetByPropertyName(string name)
        {
            return Columns.FirstOrDefault(c => c.Property.Name == name);
        }

        /// <summary>True while the property holds its type's default: null, or 0 for an int.</summary>
        public bool IsDefaultValue(T item, PropertyInfo property)
        {
            var value = property.GetValue(item, null);
            var type = property.PropertyType;
            if (!type.IsValueType || Nullable.GetUnderlyingType(type) != null) return value == null;
            return value.Equals(Activator.CreateInstance(type));
        }
    }

    public static class MapStorage
    {
        static readonly Dictionary<Type, object> maps_ = new Dictionary<Type, object>();

        public static BaseMap<T> Get<T>()
        {
            lock (maps_)
            {
                object map;
                if (!maps_.TryGetValue(typeof(T), out map)) maps_[typeof(T)] = map = new BaseMap<T>();
                return (BaseMap<T>)map;
            }
        }

        public static bool IsMapped(Type type)
        {
            return type.IsDefined(typeof(TableAttribute), true);
        }

        /// <summary>Reads a public property of any object by name; null when it has none.</summary>
        public static object GetPropertyValue(object item, string name)
        {
            var property = item.GetType().GetProperty(name);
            return property == null ? null : property.GetValue(item, null);
        }
    }
}
