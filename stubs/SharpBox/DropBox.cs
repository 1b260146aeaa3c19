/*
 * Part of the SharpBox stand-in (see CloudStorage.cs): the Dropbox sign-in. The account is the
 * folder named by SHARPBOX_DROPBOX_ROOT; the authorization URL is that folder's file:// URL.
 */
using System;
using System.IO;

namespace AppLimit.CloudComputing.SharpBox.StorageProvider.DropBox
{
    public class DropBoxConfiguration : ICloudStorageConfiguration
    {
        public Uri AuthorizationCallBack { get; set; }

        public static DropBoxConfiguration GetStandardConfiguration()
        {
            return new DropBoxConfiguration();
        }
    }

    public class DropBoxRequestToken
    {
        internal string Key;

        internal DropBoxRequestToken(string key)
        {
            Key = key;
        }
    }

    public class DropBoxAccountInfo
    {
        public string DisplayName { get; internal set; }
        public int UserId { get; internal set; }
    }

    /// <summary>The access token: the account's folder and its id.</summary>
    internal class DropBoxToken : ICloudStorageAccessToken
    {
        public readonly string Root;
        public readonly int UserId;

        public DropBoxToken(string root, int userId)
        {
            Root = root;
            UserId = userId;
        }
    }

    public static class DropBoxStorageProviderTools
    {
        public static DropBoxRequestToken GetDropBoxRequestToken(DropBoxConfiguration configuration, string ConsumerKey, string ConsumerSecret)
        {
            LocalAccount.Root();
            return new DropBoxRequestToken(Guid.NewGuid().ToString("N"));
        }

        public static string GetDropBoxAuthorizationUrl(DropBoxConfiguration configuration, DropBoxRequestToken DropBoxRequestToken)
        {
            string url = new Uri(LocalAccount.Root() + Path.DirectorySeparatorChar).AbsoluteUri + "?oauth_token=" + DropBoxRequestToken.Key;
            if (configuration.AuthorizationCallBack != null)
                url += "&oauth_callback=" + Uri.EscapeDataString(configuration.AuthorizationCallBack.ToString());
            return url;
        }

        public static ICloudStorageAccessToken ExchangeDropBoxRequestTokenIntoAccessToken(DropBoxConfiguration configuration, string ConsumerKey, string ConsumerSecret, DropBoxRequestToken DropBoxRequestToken)
        {
            if (DropBoxRequestToken == null)
                throw new ArgumentNullException("DropBoxRequestToken");
            string root = LocalAccount.Root();
            return new DropBoxToken(root, LocalAccount.IdOf(root));
        }

        /// <summary>The account's name is its folder's name.</summary>
        public static DropBoxAccountInfo GetAccountInformation(ICloudStorageAccessToken token)
        {
            DropBoxToken t = token as DropBoxToken;
            if (t == null)
                throw new ArgumentException("Not a Dropbox token", "token");
            if (!Directory.Exists(t.Root))
                throw new DirectoryNotFoundException("No Dropbox account: " + t.Root + " does not exist");
            DropBoxAccountInfo info = new DropBoxAccountInfo();
            info.DisplayName = t.Root.Length > 1 ? Path.GetFileName(t.Root) : "Dropbox";
            info.UserId = t.UserId;
            return info;
        }
    }
}

namespace AppLimit.CloudComputing.SharpBox.StorageProvider.BoxNet
{
    // Nothing in this namespace is used; this type only lets PublicLibrary.cs's `using` compile.
    internal static class Unused
    {
    }
}

namespace AppLimit.CloudComputing.SharpBox.StorageProvider.CloudMe
{
    // Nothing in this namespace is used; this type only lets PublicLibrary.cs's `using` compile.
    internal static class Unused
    {
    }
}

namespace AppLimit.CloudComputing.SharpBox.StorageProvider.WebDav
{
    // Nothing in this namespace is used; this type only lets PublicLibrary.cs's `using` compile.
    internal static class Unused
    {
    }
}
