// Stand-in for Mono.Android's Java.IO.File: a path on the file system.
namespace Java.IO
{
    public class File
    {
        public File(string path) => AbsolutePath = System.IO.Path.GetFullPath(path);

        public string AbsolutePath { get; }

        public bool Mkdirs()
        {
            if (System.IO.Directory.Exists(AbsolutePath))
                return false;
            System.IO.Directory.CreateDirectory(AbsolutePath);
            return true;
        }
    }
}
