// Stand-in for the DevExpress XPO library: the dictionary of persistent classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DevExpress.Xpo.Metadata
{
    public abstract class XPDictionary
    {
        private readonly HashSet<Type> classes = new HashSet<Type>();

        /// <summary>The persistent classes loaded so far.</summary>
        public ICollection<Type> Classes { get { return classes; } }

        /// <summary>Loads the persistent classes the assemblies define.</summary>
        public void GetDataStoreSchema(params Assembly[] assemblies)
        {
            classes.UnionWith(assemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(XPObject).IsAssignableFrom(t) && !t.IsAbstract));
        }
    }

    public class ReflectionDictionary : XPDictionary { }
}
