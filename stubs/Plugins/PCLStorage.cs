// Stand-in for the PCLStorage package (not served): the local storage folder and the folder and
// file members the app calls, on real files under the local application data folder.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Only two collision options exist in this stub; PCLStorage also has GenerateUniqueName and
    /// FailIfExists.
    /// </summary>
    public enum CreationCollisionOption
    {
        ReplaceExisting,
        OpenIfExists
    }

    public interface IFolder
    {
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<IFolder> GetFolderAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> GetFileAsync(string name);
    }

    public interface IFile
    {
        Task<string> ReadAllTextAsync();
        Task WriteAllTextAsync(string contents);
    }

    public static class FileSystem
    {
        public static FileSystemImplementation Current { get; } = new FileSystemImplementation();
    }

    public class FileSystemImplementation
    {
        /// <summary>
        /// Read at each call, so it follows the data folder of the environment (XDG_DATA_HOME).
        /// </summary>
        public IFolder LocalStorage
        {
            get { return new FileSystemFolder(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create)); }
        }
    }

    class FileSystemFolder : IFolder
    {
        readonly string folderPath;

        public FileSystemFolder(string path)
        {
            folderPath = path;
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            var path = Path.Combine(folderPath, desiredName);
            if (Directory.Exists(path) && option == CreationCollisionOption.ReplaceExisting)
            {
                Directory.Delete(path, true);
            }
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new FileSystemFolder(path));
        }

        public Task<IFolder> GetFolderAsync(string name)
        {
            var path = Path.Combine(folderPath, name);
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException("No folder at " + path);
            }
            return Task.FromResult<IFolder>(new FileSystemFolder(path));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            var path = Path.Combine(folderPath, desiredName);
            if (!File.Exists(path) || option == CreationCollisionOption.ReplaceExisting)
            {
                File.WriteAllText(path, "");
            }
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }

        public Task<IFile> GetFileAsync(string name)
        {
            var path = Path.Combine(folderPath, name);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No file at " + path, path);
            }
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }
    }

    class FileSystemFile : IFile
    {
        readonly string filePath;

        public FileSystemFile(string path)
        {
            filePath = path;
        }

        public Task<string> ReadAllTextAsync()
        {
            return Task.FromResult(File.ReadAllText(filePath));
        }

        public Task WriteAllTextAsync(string contents)
        {
            File.WriteAllText(filePath, contents);
            return Task.CompletedTask;
        }
    }
}
