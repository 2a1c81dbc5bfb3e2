/*
 * Pairs a display name with a language code. Equality and hashing use only the code, so "English"
 * and "english" with code "en" count as the same language.
 */
namespace Cyrivia.Services.Infrastructure
{
    public class Language
    {
        public string DisplayName { get; }

        public string Code { get; }

        public Language(string displayName, string code)
        {
            this.DisplayName = displayName;
            this.Code = code;
        }

        public override bool Equals(object obj)
        {
            if (obj is Language language)
            {
                return Equals(language.Code, this.Code);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Hashing the code keeps equal languages in the same hash bucket; a null code makes
            // this throw.
            return this.Code.GetHashCode();
        }
    }
}
