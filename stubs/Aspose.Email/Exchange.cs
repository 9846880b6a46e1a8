// Stand-in for Aspose.Email's Exchange (EWS) client: no Exchange server can be had here, so the mailbox is a
// plain folder under the one that the ExchangeMailboxFolder setting names, one folder per signed-in address;
// created folders are folders there and appended messages EML files in them.
namespace Aspose.Email.Exchange
{
    using System.Configuration;
    using System.IO;
    using Aspose.Email.Mail;

    public class ExchangeMailboxInfo
    {
        public string RootUri { get; internal set; }
    }

    public class ExchangeFolderInfo
    {
        public string Uri { get; internal set; }
    }

    public interface IEWSClient
    {
        ExchangeMailboxInfo GetMailboxInfo();

        ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName);

        void AppendMessage(string folderUri, MailMessage message);
    }

    public class EWSClient : IEWSClient
    {
        private readonly string root;

        private EWSClient(string root)
        {
            this.root = root;
        }

        /// <summary>
        /// Signs in to the stand-in mailbox of this address; the stand-in checks no password.
        /// </summary>
        public static IEWSClient GetEWSClient(string username, string password)
        {
            string root = Path.Combine(ConfigurationManager.AppSettings["ExchangeMailboxFolder"], username);
            Directory.CreateDirectory(root);
            return new EWSClient(root);
        }

        public ExchangeMailboxInfo GetMailboxInfo()
        {
            return new ExchangeMailboxInfo { RootUri = this.root };
        }

        /// <summary>
        /// A '\' in the name makes nested folders.
        /// </summary>
        public ExchangeFolderInfo CreateFolder(string parentFolderUri, string folderName)
        {
            string relative = folderName.Replace('\\', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);
            string folder = Path.Combine(parentFolderUri, relative);
            Directory.CreateDirectory(folder);
            return new ExchangeFolderInfo { Uri = folder };
        }

        public void AppendMessage(string folderUri, MailMessage message)
        {
            string path = Path.Combine(folderUri, (Directory.GetFiles(folderUri).Length + 1) + ".eml");
            message.Save(path, SaveOptions.DefaultEml);
        }
    }
}
