// Stands in for the SQLiteNetExtensions package: writing and deleting rows together with their
// related rows, through the foreign keys.
using System.Linq;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        /// <summary>
        /// Inserts the element and sets the foreign keys of its relationships. With recursive, the
        /// related objects of relationships that cascade inserts are inserted too.
        /// </summary>
        public static void InsertWithChildren(this SQLiteConnection connection, object element, bool recursive = false)
        {
            Write(connection, element, recursive, false);
        }

        /// <summary>
        /// As InsertWithChildren, but a row that already has a primary key replaces the stored one.
        /// </summary>
        public static void InsertOrReplaceWithChildren(this SQLiteConnection connection, object element, bool recursive = false)
        {
            Write(connection, element, recursive, true);
        }

        /// <summary>
        /// Deletes the element. With recursive, the stored rows that point at it through a
        /// relationship that cascades deletes go first, with their own.
        /// </summary>
        public static void Delete(this SQLiteConnection connection, object element, bool recursive)
        {
            if (recursive)
            {
                foreach (var relationship in Relationship.Of(element.GetType()).Where(r => r.ForeignKeyOnRelated && r.Cascades(CascadeOperation.CascadeDelete)))
                {
                    foreach (var child in relationship.Stored(connection, element))
                        connection.Delete(child, true);
                }
            }
            connection.Delete(element);
        }

        private static void Write(SQLiteConnection connection, object element, bool recursive, bool replace)
        {
            var relationships = Relationship.Of(element.GetType());

            // The rows the element points at are written first, so their keys can be copied in.
            foreach (var relationship in relationships.Where(r => !r.ForeignKeyOnRelated))
            {
                var related = relationship.Property.GetValue(element);
                if (related == null)
                    continue;
                if (recursive && relationship.Cascades(CascadeOperation.CascadeInsert))
                    Write(connection, related, true, replace);
                relationship.ForeignKey.SetValue(element, PrimaryKey(connection, related));
            }

            var mapping = connection.GetMapping(element.GetType());
            var isNew = mapping.PK.IsAutoInc && Equals(mapping.PK.GetValue(element), 0);
            if (replace && !isNew)
                connection.InsertOrReplace(element);
            else
                connection.Insert(element);

            var key = mapping.PK.GetValue(element);
            foreach (var relationship in relationships.Where(r => r.ForeignKeyOnRelated))
            {
                foreach (var child in relationship.Items(element))
                {
                    relationship.ForeignKey.SetValue(child, key);
                    if (recursive && relationship.Cascades(CascadeOperation.CascadeInsert))
                        Write(connection, child, true, replace);
                    else
                        connection.Update(child);
                }
            }
        }

        private static object PrimaryKey(SQLiteConnection connection, object element) =>
            connection.GetMapping(element.GetType()).PK.GetValue(element);
    }
}
