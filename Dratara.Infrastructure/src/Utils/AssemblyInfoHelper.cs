using System.Reflection;

namespace Dratara.Infrastructure.Utils.Helpers
{
    /// <summary>The product, version, company and copyright an assembly declares.</summary>
    public class AssemblyInfoHelper
    {
        private readonly Assembly _assembly;

        public AssemblyInfoHelper(Assembly assembly)
        {
            _assembly = assembly;
        }

        /// <summary>
        /// Each of these is null when the assembly does not declare that attribute.
        /// </summary>
        public string Product => _assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;

        public string Company => _assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;

        public string Copyright => _assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;

        /// <summary>
        /// The version comes from the assembly name, not from the file or informational version
        /// attributes.
        /// </summary>
        public string AssemblyVersion => _assembly.GetName().Version?.ToString();
    }
}
