// Stand-in for Aspose.Email's IMAP client (a paid library that is not served here): only the members that
// QuadeRio calls, doing the work through MailKit. Certificates are checked as MailKit does by default.
namespace Aspose.Email
{
    public enum SecurityOptions
    {
        Auto
    }
}

namespace Aspose.Email.Imap
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Aspose.Email.Mail;
    using MailKit;
    using MailKit.Search;
    using MailKit.Security;

    public class ImapFolderInfo
    {
        /// <summary>
        /// The folder's full name, its levels joined by the server's separator.
        /// </summary>
        public string Name { get; internal set; }
    }

    public class ImapMessageInfo
    {
        public UniqueId UniqueId { get; internal set; }
    }

    public class ImapMessageInfoCollection : List<ImapMessageInfo>
    {
    }

    /// <summary>
    /// Where the next page starts and how long it is.
    /// </summary>
    public class PageSettings
    {
        public int Offset { get; internal set; }

        public int PageSize { get; internal set; }
    }

    public class ImapPageInfo
    {
        public ImapMessageInfoCollection Items { get; internal set; }

        /// <summary>
        /// Null on the page that reaches the end of the folder.
        /// </summary>
        public PageSettings NextPage { get; internal set; }
    }

    /// <summary>
    /// Connects and signs in on first use, so that SecurityOptions and the timeouts set after the
    /// constructor apply.
    /// </summary>
    public class ImapClient : IDisposable
    {
        private readonly string host;
        private readonly int port;
        private readonly string username;
        private readonly string password;
        private MailKit.Net.Imap.ImapClient client;
        private IMailFolder folder;
        private IList<UniqueId> folderUids;

        public ImapClient(string host, int port, string username, string password)
        {
            this.host = host;
            this.port = port;
            this.username = username;
            this.password = password;
        }

        public SecurityOptions SecurityOptions { get; set; }

        /// <summary>
        /// Milliseconds for each operation; 0 keeps MailKit's default.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// Milliseconds for connecting and signing in; 0 keeps MailKit's default.
        /// </summary>
        public int ConnectionTimeout { get; set; }

        private MailKit.Net.Imap.ImapClient Connected
        {
            get
            {
                if (this.client == null)
                {
                    MailKit.Net.Imap.ImapClient newClient = new MailKit.Net.Imap.ImapClient();
                    try
                    {
                        if (this.ConnectionTimeout > 0)
                        {
                            newClient.Timeout = this.ConnectionTimeout;
                        }
                        newClient.Connect(this.host, this.port, SecureSocketOptions.Auto);
                        newClient.Authenticate(this.username, this.password);
                        if (this.Timeout > 0)
                        {
                            newClient.Timeout = this.Timeout;
                        }
                    }
                    catch
                    {
                        newClient.Dispose();
                        throw;
                    }
                    this.client = newClient;
                }
                return this.client;
            }
        }

        private IMailFolder GetFolder(string name)
        {
            if (string.Equals(name, "INBOX", StringComparison.OrdinalIgnoreCase))
            {
                return this.Connected.Inbox;
            }
            return this.Connected.GetFolder(name);
        }

        public ImapFolderInfo GetFolderInfo(string name)
        {
            IMailFolder mailFolder = this.GetFolder(name);
            mailFolder.Status(StatusItems.Count);
            return new ImapFolderInfo { Name = mailFolder.FullName };
        }

        /// <summary>
        /// Every folder of the account that can be selected, parents before their children.
        /// </summary>
        public List<ImapFolderInfo> ListFolders()
        {
            MailKit.Net.Imap.ImapClient imap = this.Connected;
            return imap.GetFolders(imap.PersonalNamespaces[0])
                .Where(f => (f.Attributes & FolderAttributes.NoSelect) == 0)
                .Select(f => new ImapFolderInfo { Name = f.FullName })
                .OrderBy(f => f.Name, StringComparer.Ordinal)
                .ToList();
        }

        public void SelectFolder(string name)
        {
            this.folder = this.GetFolder(name);
            this.folder.Open(FolderAccess.ReadOnly);
            this.folderUids = this.folder.Search(SearchQuery.All);
        }

        public ImapPageInfo ListMessagesByPage(int pageSize)
        {
            return this.ListMessagesByPage(new PageSettings { Offset = 0, PageSize = pageSize });
        }

        public ImapPageInfo ListMessagesByPage(PageSettings page)
        {
            IList<UniqueId> uids = this.folderUids;
            ImapMessageInfoCollection items = new ImapMessageInfoCollection();
            items.AddRange(uids.Skip(page.Offset).Take(page.PageSize).Select(u => new ImapMessageInfo { UniqueId = u }));
            int next = page.Offset + page.PageSize;
            return new ImapPageInfo
            {
                Items = items,
                NextPage = next < uids.Count ? new PageSettings { Offset = next, PageSize = page.PageSize } : null
            };
        }

        public MailMessage FetchMessage(UniqueId uniqueId)
        {
            return new MailMessage(this.folder.GetMessage(uniqueId));
        }

        public void Dispose()
        {
            if (this.client != null)
            {
                try
                {
                    this.client.Disconnect(true);
                }
                catch
                {
                }
                this.client.Dispose();
                this.client = null;
            }
        }
    }
}
