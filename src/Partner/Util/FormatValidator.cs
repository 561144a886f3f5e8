/*
 * Declares an empty validator type with only a parameterless constructor.
 */
namespace Partner.Util
{
    public class FormatValidator
    {
        public FormatValidator()
        { }
   
    }
}
