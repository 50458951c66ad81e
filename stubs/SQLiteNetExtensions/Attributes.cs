// Stands in for the SQLiteNetExtensions package: the attributes that mark foreign keys and
// relationships on the sqlite-net models.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    /// <summary>
    /// Which operations follow a relationship when the extension methods run recursively.
    /// </summary>
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1,
        CascadeInsert = 2,
        CascadeDelete = 4,
        All = CascadeRead | CascadeInsert | CascadeDelete
    }

    /// <summary>
    /// Marks the column that holds the primary key of a row of <see cref="ForeignType"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; }
    }

    /// <summary>
    /// A relationship property is no column: it derives from sqlite-net's Ignore.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        protected RelationshipAttribute(string inverseProperty)
        {
            InverseProperty = inverseProperty;
        }

        /// <summary>
        /// Property of the related object that is set back to the owner when it is read.
        /// </summary>
        public string InverseProperty { get; }

        public CascadeOperation CascadeOperations { get; set; }
    }

    /// <summary>
    /// A list of rows whose foreign key points at the owner.
    /// </summary>
    public class OneToManyAttribute : RelationshipAttribute
    {
        public OneToManyAttribute(string inverseProperty = null) : base(inverseProperty) { }
    }

    /// <summary>
    /// One related row; the foreign key is on the related row, or else on the owner.
    /// </summary>
    public class OneToOneAttribute : RelationshipAttribute
    {
        public OneToOneAttribute(string inverseProperty = null) : base(inverseProperty) { }
    }

    /// <summary>
    /// The row the owner's foreign key points at.
    /// </summary>
    public class ManyToOneAttribute : RelationshipAttribute
    {
        public ManyToOneAttribute() : base(null) { }
    }
}
