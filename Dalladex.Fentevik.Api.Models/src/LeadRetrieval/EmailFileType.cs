/*
 * Picks the file format, CSV or Excel, for an emailed file.
 */
namespace Dalladex.Fentevik.Api.Models.LeadRetrieval
{
    public enum EmailFileType
    {
        CSV = 0,
        Excel = 1,
    }
}
