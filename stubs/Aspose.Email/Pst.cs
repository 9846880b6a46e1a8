// Stand-in for Aspose.Email's PST writer (a paid library, and no served package writes PST): a plain file at
// the chosen path, a ZIP archive that holds the folder tree as folders and every added message as an EML
// file, readable back with any ZIP reader. Only the members that QuadeRio calls.
namespace Aspose.Email.Outlook.Pst
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using Aspose.Email.Outlook;

    public enum FileFormatVersion
    {
        Unicode
    }

    public enum StandardIpmFolder
    {
        Appointments,
        Contacts,
        DeletedItems,
        Notes,
        Tasks
    }

    public class FolderInfo
    {
        private readonly ZipArchive archive;
        private readonly List<FolderInfo> subFolders = new List<FolderInfo>();
        private int messageCount;

        internal FolderInfo(ZipArchive archive, string path, string name)
        {
            this.archive = archive;
            this.Path = path;
            this.Name = name;
            if (path.Length > 0)
            {
                archive.CreateEntry(path);
            }
        }

        public string Name { get; private set; }

        /// <summary>
        /// The folder's place in the archive: its levels, each followed by '/'.
        /// </summary>
        internal string Path { get; private set; }

        public FolderInfo GetSubFolder(string name, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return this.subFolders.FirstOrDefault(f => string.Equals(f.Name, name, comparison));
        }

        public FolderInfo AddSubFolder(string name)
        {
            FolderInfo folder = new FolderInfo(this.archive, this.Path + name + "/", name);
            this.subFolders.Add(folder);
            return folder;
        }

        /// <summary>
        /// The container class names what the folder holds; the stand-in keeps only the folder.
        /// </summary>
        public FolderInfo AddSubFolder(string name, string containerClass)
        {
            return this.AddSubFolder(name);
        }

        public void AddMessage(MapiMessage message)
        {
            this.messageCount++;
            ZipArchiveEntry entry = this.archive.CreateEntry(this.Path + this.messageCount + ".eml");
            using (Stream stream = entry.Open())
            {
                message.Message.Message.WriteTo(stream);
            }
        }
    }

    public class PersonalStorageStore
    {
        public string DisplayName { get; private set; }

        public void ChangeDisplayName(string name)
        {
            this.DisplayName = name;
        }
    }

    public class PersonalStorage : IDisposable
    {
        private readonly ZipArchive archive;
        private readonly Dictionary<StandardIpmFolder, FolderInfo> predefined = new Dictionary<StandardIpmFolder, FolderInfo>();
        private bool disposed;

        private PersonalStorage(string path)
        {
            this.archive = new ZipArchive(File.Create(path), ZipArchiveMode.Create);
            this.RootFolder = new FolderInfo(this.archive, string.Empty, string.Empty);
            this.Store = new PersonalStorageStore();
        }

        public FolderInfo RootFolder { get; private set; }

        public PersonalStorageStore Store { get; private set; }

        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            return new PersonalStorage(path);
        }

        /// <summary>
        /// Each kind of predefined folder exists once; a second one throws.
        /// </summary>
        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder folderType)
        {
            if (this.predefined.ContainsKey(folderType))
            {
                throw new InvalidOperationException("The store already has a predefined " + folderType + " folder.");
            }
            FolderInfo folder = this.RootFolder.AddSubFolder(name);
            this.predefined[folderType] = folder;
            return folder;
        }

        public FolderInfo GetPredefinedFolder(StandardIpmFolder folderType)
        {
            FolderInfo folder;
            this.predefined.TryGetValue(folderType, out folder);
            return folder;
        }

        /// <summary>
        /// Closes the file; a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.disposed)
            {
                return;
            }
            this.disposed = true;
            if (this.Store.DisplayName != null)
            {
                using (StreamWriter writer = new StreamWriter(this.archive.CreateEntry(".displayname").Open()))
                {
                    writer.Write(this.Store.DisplayName);
                }
            }
            this.archive.Dispose();
        }
    }
}
