// Plain stand-in for the asset Java plugin (com.DrasaVan.Utils.AssetHelper), reached through AndroidJavaClass: on
// Android it reads files inside the app package; here the shipped files are plain files at the given path.
using System.IO;

namespace com.DrasaVan.Utils
{
    public static class AssetHelper
    {
        public static int FileExist(string path) { return File.Exists(path) ? 1 : 0; }

        public static byte[] ReadFile(string path) { return File.Exists(path) ? File.ReadAllBytes(path) : null; }
    }
}
