// Stands in for the SQLiteNetExtensions package: how a relationship property is read from the
// attributes, shared by the read and write operations.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    internal sealed class Relationship
    {
        private static readonly ConcurrentDictionary<Type, List<Relationship>> Cache = new ConcurrentDictionary<Type, List<Relationship>>();

        private Relationship(PropertyInfo property, RelationshipAttribute attribute)
        {
            Property = property;
            Attribute = attribute;
            IsList = attribute is OneToManyAttribute;
            // In this stub only a generic list property works for a one-to-many: an array has no
            // generic arguments to read here, and Assign always writes a List<>.
            // SQLiteNetExtensions also accepts arrays.
            RelatedType = IsList ? property.PropertyType.GetGenericArguments()[0] : property.PropertyType;

            var owner = property.DeclaringType;
            if (attribute is OneToManyAttribute)
            {
                ForeignKey = ForeignKeyTo(RelatedType, owner);
                ForeignKeyOnRelated = true;
            }
            else if (attribute is ManyToOneAttribute)
            {
                ForeignKey = ForeignKeyTo(owner, RelatedType);
            }
            else
            {
                // One to one: the key is looked for on the related row first.
                ForeignKey = FindForeignKey(RelatedType, owner);
                ForeignKeyOnRelated = ForeignKey != null;
                if (ForeignKey == null)
                    ForeignKey = ForeignKeyTo(owner, RelatedType);
            }
        }

        public PropertyInfo Property { get; }
        public RelationshipAttribute Attribute { get; }
        public Type RelatedType { get; }
        public bool IsList { get; }

        /// <summary>
        /// The foreign key property: on the related type when ForeignKeyOnRelated, else on the owner.
        /// </summary>
        public PropertyInfo ForeignKey { get; }
        public bool ForeignKeyOnRelated { get; }

        public bool Cascades(CascadeOperation operation) => (Attribute.CascadeOperations & operation) == operation;

        public static List<Relationship> Of(Type type) => Cache.GetOrAdd(type, t =>
            t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
             .Select(p => new { Property = p, Attribute = p.GetCustomAttribute<RelationshipAttribute>(true) })
             .Where(p => p.Attribute != null)
             .Select(p => new Relationship(p.Property, p.Attribute))
             .ToList());

        /// <summary>
        /// The related objects the owner holds in memory, as a list.
        /// </summary>
        public List<object> Items(object owner)
        {
            var value = Property.GetValue(owner);
            if (value == null)
                return new List<object>();
            return IsList ? ((IEnumerable)value).Cast<object>().ToList() : new List<object> { value };
        }

        /// <summary>
        /// The related rows stored in the database for the owner.
        /// </summary>
        public List<object> Stored(SQLiteConnection connection, object owner)
        {
            var relatedMapping = connection.GetMapping(RelatedType);
            if (ForeignKeyOnRelated)
            {
                var column = relatedMapping.FindColumnWithPropertyName(ForeignKey.Name).Name;
                var key = connection.GetMapping(owner.GetType()).PK.GetValue(owner);
                return connection.Query(relatedMapping, $"select * from \"{relatedMapping.TableName}\" where \"{column}\" = ?", key);
            }
            var found = connection.Find(ForeignKey.GetValue(owner), relatedMapping);
            return found == null ? new List<object>() : new List<object> { found };
        }

        /// <summary>
        /// Puts the rows read from the database into the owner's property.
        /// </summary>
        public void Assign(object owner, List<object> related)
        {
            if (IsList)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(RelatedType));
                foreach (var item in related)
                    list.Add(item);
                Property.SetValue(owner, list);
            }
            else
            {
                Property.SetValue(owner, related.FirstOrDefault());
            }
        }

        private static PropertyInfo FindForeignKey(Type type, Type foreignType)
        {
            var keys = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType == foreignType)
                .ToList();
            if (keys.Count > 1)
                throw new InvalidOperationException($"{type.Name} has more than one foreign key to {foreignType.Name}.");
            return keys.FirstOrDefault();
        }

        private static PropertyInfo ForeignKeyTo(Type type, Type foreignType) =>
            FindForeignKey(type, foreignType)
            ?? throw new InvalidOperationException($"{type.Name} has no foreign key to {foreignType.Name}.");
    }
}
