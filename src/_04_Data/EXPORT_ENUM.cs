/*
 * Declares enumerations for export file type and export mode, each starting with an invalid
 * member, plus a category-name and property-index pair.
 */
namespace RevitExporter._04_Data
{
    public enum EXPORT_FILE_TYPE
    {
        FILE_INVALID,
        FILE_USX,
        FILE_FBX,
    }

    public enum EXPORT_TYPE
    {
        TYPE_INVALID,
        TYPE_CATEGORY,
        TYPE_PROPERTY,
    }

    public struct EXPORT_FILE_INFO
    {
        public string categoryName;
        public int propIndx;
    }
}
