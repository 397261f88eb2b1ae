// Stand-in for Prism's Microsoft.Practices.Composite.Modularity, which no registry serves: the
// interface that a Prism shell calls on each module it loads.
namespace Microsoft.Practices.Composite.Modularity
{
    public interface IModule
    {
        void Initialize();
    }
}
