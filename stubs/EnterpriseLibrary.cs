// Stand-in for the Enterprise Library core extension, which no registry serves. The module only
// makes sure it is present; nothing in the module uses what it would register, so it registers
// nothing.
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Unity
{
    public class EnterpriseLibraryCoreExtension : UnityContainerExtension
    {
    }
}
