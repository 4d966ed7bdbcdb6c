/*
 * Lists the selectable interface languages, each tied to a localized description resource.
 */
using RALDATIA.Common.Resources;

namespace RALDATIA.Common
{
    public enum UiLanguage
    {
        [EnumLocalizedDescription(nameof(Localization.English), typeof(Localization))]
        English,
        [EnumLocalizedDescription(nameof(Localization.German), typeof(Localization))]
        German
    }
}
