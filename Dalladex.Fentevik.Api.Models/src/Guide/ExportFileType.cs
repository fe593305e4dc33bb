/*
 * Names the two file formats an export can produce: CSV or Excel.
 */
namespace Dalladex.Fentevik.Api.Models.Guide
{
    public enum ExportFileType
    {
        Csv = 0,
        Excel = 1
    }
}
