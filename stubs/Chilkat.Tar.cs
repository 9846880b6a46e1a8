// Stand-in for Chilkat's Tar component (native, not served here): it writes the archive in the format that
// WriteFormat names through System.IO.Compression; only "zip" is written. UnlockComponent is a licence check
// and refuses; only a test's own call may set Unlocked.
namespace Chilkat
{
    using System.IO;
    using System.IO.Compression;

    public class Tar
    {
        private string dirRoot;

        public static bool Unlocked { get; set; }

        public string WriteFormat { get; set; }

        public bool UnlockComponent(string unlockCode)
        {
            return Unlocked;
        }

        public bool AddDirRoot(string dirPath)
        {
            this.dirRoot = dirPath;
            return Directory.Exists(dirPath);
        }

        /// <summary>
        /// Writes the added folder, itself included, as the archive at this path.
        /// </summary>
        public bool WriteTarGz(string archivePath)
        {
            if (!Unlocked || this.WriteFormat != "zip" || this.dirRoot == null)
            {
                return false;
            }
            ZipFile.CreateFromDirectory(this.dirRoot, archivePath, CompressionLevel.Optimal, true);
            return true;
        }
    }
}
