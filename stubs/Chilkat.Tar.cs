// Stand-in for Chilkat's Tar component (native, not served here): WriteTarGz writes the added folder as a
// gzip-compressed tar through SharpZipLib. WriteFormat names the tar flavour and is kept only. UnlockComponent
// is a licence check and refuses; only a test's own call may set Unlocked.
namespace Chilkat
{
    using System.IO;
    using System.Text;
    using ICSharpCode.SharpZipLib.GZip;
    using ICSharpCode.SharpZipLib.Tar;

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
        /// Writes the added folder, itself included, as a .tar.gz archive at this path.
        /// </summary>
        public bool WriteTarGz(string tarGzPath)
        {
            if (!Unlocked || this.dirRoot == null)
            {
                return false;
            }
            using (TarOutputStream tar = new TarOutputStream(new GZipOutputStream(File.Create(tarGzPath)), Encoding.UTF8))
            {
                AddFolder(tar, this.dirRoot, this.dirRoot.Substring(this.dirRoot.LastIndexOfAny(new[] { '\\', '/' }) + 1));
            }
            return true;
        }

        private static void AddFolder(TarOutputStream tar, string folder, string name)
        {
            AddEntry(tar, name + "/", 0x1ED, null);
            foreach (string subFolder in Directory.GetDirectories(folder))
            {
                AddFolder(tar, subFolder, name + "/" + Path.GetFileName(subFolder));
            }
            foreach (string file in Directory.GetFiles(folder))
            {
                AddEntry(tar, name + "/" + Path.GetFileName(file), 0x1A4, File.ReadAllBytes(file));
            }
        }

        private static void AddEntry(TarOutputStream tar, string name, int mode, byte[] content)
        {
            TarEntry entry = TarEntry.CreateTarEntry(name);
            entry.TarHeader.Mode = mode;
            entry.Size = content == null ? 0 : content.Length;
            tar.PutNextEntry(entry);
            if (content != null)
            {
                tar.Write(content, 0, content.Length);
            }
            tar.CloseEntry();
        }
    }
}
