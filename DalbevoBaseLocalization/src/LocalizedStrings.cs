/*
 * Gives every LocalizedStrings instance access to one shared, statically created Localizations
 * object.
 */
namespace Dalbevo.Base.Localization
{
    public class LocalizedStrings
    {
        private static readonly Localizations LocalizedStringsResources
            = new Localizations();

        public Localizations Localizations
        {
            get { return LocalizedStringsResources; }
        }
    }
}
