/*
 * Holds LanguageEnum, whose integer values GetSECLabel uses as its LanguageCode filter.
 */
namespace RALVONOCore.Enums
{
    public class RALVONOEnums
    {
        public RALVONOEnums()
        {
        }

        public enum LanguageEnum
        {
            German = 1031,
            English = 2057,
            French = 1036,
            Netherlands = 1043,
            Swedish = 1053
        }
    }
}
