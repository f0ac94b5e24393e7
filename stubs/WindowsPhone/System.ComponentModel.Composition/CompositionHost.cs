// Stand-in of Silverlight's MEF host: one container over the catalogs given at start, on the System.ComponentModel.Composition package.
using System.ComponentModel.Composition.Primitives;

namespace System.ComponentModel.Composition.Hosting
{
    public static class CompositionHost
    {
        internal static CompositionContainer Container { get; private set; }

        public static void Initialize(params ComposablePartCatalog[] catalogs)
        {
            Container = new CompositionContainer(new AggregateCatalog(catalogs));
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
