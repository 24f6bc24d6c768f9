/*
 * Declares a contract for saving text under a file name and reading it back.
 */
namespace Shared
{
    public interface ISaveAndLoad
    {
        void SaveText(string filename, string text);
        string LoadText(string filename);
    }
}
