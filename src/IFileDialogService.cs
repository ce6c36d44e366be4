/*
 * Declares a service that returns a file path chosen to open or save, starting in a folder and
 * narrowed by a filter.
 */
namespace Ralranor.Engine
{
    /// <summary>
    /// 파일 대화상자 인터페이스.
    /// </summary>
    public interface IFileDialogService
    {
        string GetOpenFilePath(string folderPath, string filter);

        string GetSaveFilePath(string folderPath, string filter, string suggestedFileName);
    }
}
