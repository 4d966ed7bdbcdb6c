using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace RALDATIA.Common
{
    /// <summary>
    /// Description read from a resource: the string under the given key in the resource type's
    /// ResourceManager, in the current UI culture.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumLocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceKey;
        private readonly ResourceManager _resourceManager;

        public EnumLocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            _resourceKey = resourceKey;
            _resourceManager = (ResourceManager)resourceType.GetProperty(nameof(ResourceManager)).GetValue(null, null);
        }

        public override string Description => _resourceManager.GetString(_resourceKey, CultureInfo.CurrentUICulture);
    }
}
