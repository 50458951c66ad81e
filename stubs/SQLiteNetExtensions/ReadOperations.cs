// Stands in for the SQLiteNetExtensions package: reading rows together with their related rows.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// The row with that primary key and its related rows, or null when there is none.
        /// </summary>
        public static T GetWithChildren<T>(this SQLiteConnection connection, object primaryKey, bool recursive = false) where T : new()
        {
            var element = connection.Find<T>(primaryKey);
            if (element != null)
                connection.GetChildren(element, recursive);
            return element;
        }

        public static List<T> GetAllWithChildren<T>(this SQLiteConnection connection, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var table = connection.Table<T>();
            var elements = (filter == null ? table : table.Where(filter)).ToList();
            foreach (var element in elements)
                connection.GetChildren(element, recursive);
            return elements;
        }

        /// <summary>
        /// Fills every relationship property of the element from the database. With recursive, the
        /// related rows of relationships that cascade reads get theirs too.
        /// </summary>
        public static void GetChildren(this SQLiteConnection connection, object element, bool recursive = false)
        {
            foreach (var relationship in Relationship.Of(element.GetType()))
            {
                var related = relationship.Stored(connection, element);
                foreach (var child in related)
                {
                    if (relationship.Attribute.InverseProperty != null)
                        child.GetType().GetProperty(relationship.Attribute.InverseProperty).SetValue(child, element);
                    if (recursive && relationship.Cascades(CascadeOperation.CascadeRead))
                        connection.GetChildren(child, true);
                }
                relationship.Assign(element, related);
            }
        }
    }
}
