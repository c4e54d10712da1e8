// Stand-in for the DevExpress XPO library: sessions, persistent objects and association collections, held in memory only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DevExpress.Xpo
{
    /// <summary>The scope records are made in; bound to the data layer that is the default when it is made.</summary>
    public class Session
    {
        public Session() { DataLayer = XpoDefault.DataLayer; }
        public IDataLayer DataLayer { get; }
    }

    /// <summary>
    /// Adds nothing to Session in this stub, unlike XPO's UnitOfWork, which also tracks changed
    /// records and writes them with CommitChanges.
    /// </summary>
    public class UnitOfWork : Session { }

    /// <summary>The "many" side of an association: filled when a record's reference property points at its owner.</summary>
    public class XPCollection<T> : ReadOnlyCollection<T>, IAssociationList
    {
        internal XPCollection() : base(new List<T>()) { }
        void IAssociationList.Link(object item) { if (!Items.Contains((T)item)) Items.Add((T)item); }
        void IAssociationList.Unlink(object item) { Items.Remove((T)item); }
    }

    internal interface IAssociationList
    {
        void Link(object item);
        void Unlink(object item);
    }

    /// <summary>A persistent record: holds its values, keeps association collections in step and evaluates aliases.</summary>
    public class XPObject
    {
        private readonly Dictionary<string, IAssociationList> collections = new Dictionary<string, IAssociationList>();

        /// <summary>
        /// Records in this stub live only in memory: they have no Oid key and no Save, both of
        /// which XPO's XPObject provides.
        /// </summary>
        public XPObject(Session session)
        {
            Session = session;
            AfterConstruction();
        }

        public Session Session { get; }

        /// <summary>Called once when a new record is made.</summary>
        public virtual void AfterConstruction() { }

        /// <summary>
        /// Raises no Changed notification in this stub, unlike XPO's SetPropertyValue, which calls
        /// OnChanged for the property when the value changes.
        /// </summary>
        protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(propertyValueHolder, newValue))
                return false;
            object oldValue = propertyValueHolder;
            propertyValueHolder = newValue;
            string association = GetType().GetProperty(propertyName)?.GetCustomAttribute<AssociationAttribute>()?.Name;
            if (association != null)
            {
                PartnerList(oldValue as XPObject, association)?.Unlink(this);
                PartnerList(newValue as XPObject, association)?.Link(this);
            }
            return true;
        }

        protected XPCollection<T> GetCollection<T>(string propertyName)
        {
            if (!collections.TryGetValue(propertyName, out IAssociationList list))
                collections[propertyName] = list = new XPCollection<T>();
            return (XPCollection<T>)list;
        }

        /// <summary>Evaluates the [PersistentAlias] expression of the named property on this record.</summary>
        protected object EvaluateAlias(string memberName)
        {
            string expression = GetType().GetProperty(memberName).GetCustomAttribute<PersistentAliasAttribute>().AliasExpression;
            return new Criteria(expression, this).Evaluate();
        }

        private static IAssociationList PartnerList(XPObject owner, string association)
        {
            PropertyInfo property = owner?.GetType().GetProperties()
                .FirstOrDefault(p => typeof(IAssociationList).IsAssignableFrom(p.PropertyType)
                    && p.GetCustomAttribute<AssociationAttribute>()?.Name == association);
            return (IAssociationList)property?.GetValue(owner);
        }

        /// <summary>The part of the criteria language the aliases use: [Property], numbers, Now(), AddSeconds(date, n), and &lt; &gt; between two operands.</summary>
        private sealed class Criteria
        {
            private readonly string[] tokens;
            private readonly object target;
            private int pos;

            public Criteria(string expression, object target)
            {
                tokens = Regex.Matches(expression, @"\[[^\]]+\]|[\w.]+|\S").Cast<Match>().Select(m => m.Value).ToArray();
                this.target = target;
            }

            public object Evaluate()
            {
                object result = Comparison();
                if (pos != tokens.Length)
                    throw new FormatException("Unexpected '" + tokens[pos] + "' in criteria.");
                return result;
            }

            private object Comparison()
            {
                object left = Operand();
                if (pos < tokens.Length && (tokens[pos] == "<" || tokens[pos] == ">"))
                {
                    string op = tokens[pos++];
                    int c = Comparer.Default.Compare(left, Operand());
                    return op == "<" ? c < 0 : c > 0;
                }
                return left;
            }

            private object Operand()
            {
                string token = tokens[pos++];
                if (token[0] == '[')
                    return target.GetType().GetProperty(token.Substring(1, token.Length - 2)).GetValue(target);
                if (char.IsDigit(token[0]))
                    return double.Parse(token, CultureInfo.InvariantCulture);
                var args = new List<object>();
                Expect("(");
                while (tokens[pos] != ")")
                {
                    if (args.Count > 0)
                        Expect(",");
                    args.Add(Comparison());
                }
                pos++;
                switch (token)
                {
                    case "Now": return DateTime.Now;
                    case "AddSeconds": return ((DateTime)args[0]).AddSeconds(Convert.ToDouble(args[1]));
                    default: throw new NotSupportedException("Criteria function " + token + " is not supported.");
                }
            }

            private void Expect(string token)
            {
                if (tokens[pos++] != token)
                    throw new FormatException("Expected '" + token + "' in criteria.");
            }
        }
    }
}
