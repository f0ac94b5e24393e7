// Stand-in of Silverlight's MEF host: one container over the catalogs given at start, on the System.ComponentModel.Composition package.
using System.ComponentModel.Composition.Primitives;
using System.Linq;

namespace System.ComponentModel.Composition.Hosting
{
    public static class CompositionHost
    {
        internal static CompositionContainer Container { get; private set; }

        /// <summary>
        /// The phone's analytics framework comes in assemblies of its own; here they are all the
        /// one stand-in assembly, so a catalog of an assembly already given is left out.
        /// </summary>
        public static void Initialize(params ComposablePartCatalog[] catalogs)
        {
            var distinct = catalogs.GroupBy(c => c is AssemblyCatalog ? ((AssemblyCatalog)c).Assembly : (object)c).Select(g => g.First());
            Container = new CompositionContainer(new AggregateCatalog(distinct));
        }
    }
}

namespace System.ComponentModel.Composition
{
    using System.ComponentModel.Composition.Hosting;

    public static class CompositionInitializer
    {
        /// <summary>
        /// Fills the part's imports from the container made by CompositionHost.Initialize.
        /// </summary>
        public static void SatisfyImports(object part)
        {
            CompositionHost.Container.SatisfyImportsOnce(part);
        }
    }
}
