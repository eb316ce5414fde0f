/*
 * Contract for a file that has a source name and a destination name.
 */
namespace PCLib
{
    public interface ISyncFile
    {
        string SourceFileName { get; set; }
        string DestinationFileName { get; set; }


    }
}
