// Stand-in for the DevExpress XPO library: the attributes that mark up persistent properties.
using System;

namespace DevExpress.Xpo
{
    /// <summary>Pairs a reference property with the collection on the referenced class that has the same name.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class AssociationAttribute : Attribute
    {
        public AssociationAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>Marks a collection whose items belong to its owner.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class AggregatedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public DisplayNameAttribute(string displayName) { DisplayName = displayName; }
        public string DisplayName { get; }
    }

    /// <summary>Column size of a string property; -1 is unlimited.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class SizeAttribute : Attribute
    {
        public SizeAttribute(int size) { Size = size; }
        public int Size { get; }
    }

    /// <summary>A read-only property computed from a criteria expression over the other properties.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PersistentAliasAttribute : Attribute
    {
        public PersistentAliasAttribute(string aliasExpression) { AliasExpression = aliasExpression; }
        public string AliasExpression { get; }
    }
}
