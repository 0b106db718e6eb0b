/*
 * Reads a named connection string from the application configuration, connects to an M-Files
 * server and logs in administratively to one vault. The vault is kept in a static field shared by
 * the whole process. It is reused until ConnectionStringSettings names other settings; the global
 * cache is then cleared and a fresh login is made. UseObjectCaching is set as a side effect of
 * each reconnection, so it should be read after SingleInstance.
 */
using MFilesAPI;
using System;
using System.Configuration;
using System.Linq;

namespace VaultMap.Helpers
{
    class SystemVault
    {
        private static MFilesAPI.Vault _instance;
        /// <summary>
        /// Settings name that _instance was opened with; SingleInstance compares it with
        /// ConnectionStringSettings to detect a switch.
        /// </summary>
        private static string _instanceSettings;

        /// <summary>
        /// Static, so whichever value was set last, for example by an MFilesContext constructor,
        /// picks the vault for every caller in the process.
        /// </summary>
        public static string ConnectionStringSettings { get; set; }
        private static bool _useObjectCaching = false;

        public static bool UseObjectCaching
        {
            get
            {
                return _useObjectCaching;
            }
        }

        /// <summary>
        /// Lazily connects and logs in, then reuses the same vault until ConnectionStringSettings
        /// names other settings; the check is not locked, so two first callers may each connect.
        /// </summary>
        internal static MFilesAPI.Vault SingleInstance
        {
            get
            {
                if (_instance == null || _instanceSettings != ConnectionStringSettings)
                {
                    // The metadata and objects cached from the vault of the last settings must not
                    // be taken for those of the new vault.
                    if (_instance != null)
                    {
                        VaultMap.Caching.GlobalCache.SingleInstance.Clear();
                    }

                    var server = new MFilesAPI.MFilesServerApplication();

                    // An unknown name makes the indexer return null, so this throws. Keys must
                    // start their segment exactly: in "VaultGuid=x; AuthType=1" the second segment
                    // is " AuthType=1" and is not found.
                    var connArr = ConfigurationManager.ConnectionStrings[ConnectionStringSettings].ConnectionString.Split(';').ToList();

                    // VaultGuid is required; First throws InvalidOperationException when it is
                    // missing. Replace strips every occurrence of the prefix, not only the leading
                    // one.
                    var vaultGUID = connArr.Where(x => x.StartsWith("VaultGuid=")).First().Replace("VaultGuid=", string.Empty);

                    // AuthType is given as a number and cast to the enum; "AuthType=3" yields
                    // (MFAuthType)3, and a non-numeric value throws FormatException.
                    var authenticationType = (MFAuthType)Convert.ToInt32(
                        connArr.Where(x => x.StartsWith("AuthType=")).First().Replace("AuthType=", string.Empty)
                        );

                    // The optional keys that follow each default to string.Empty when absent and
                    // are passed to Connect unchanged.
                    string username = string.Empty;
                    var userNameSnippet = connArr.Where(x => x.StartsWith("UserName=")).FirstOrDefault();
                    if (!string.IsNullOrEmpty(userNameSnippet))
                    {
                        username = userNameSnippet.Replace("UserName=", string.Empty);
                    }

                    string password = string.Empty;
                    var passwordSnippet = connArr.Where(x => x.StartsWith("Password=")).FirstOrDefault();
                    if (!string.IsNullOrEmpty(passwordSnippet))
                    {
                        password = passwordSnippet.Replace("Password=", string.Empty);
                    }

                    string domain = string.Empty;
                    var domainSnippet = connArr.Where(x => x.StartsWith("Domain=")).FirstOrDefault();
                    if (!string.IsNullOrEmpty(domainSnippet))
                    {
                        domain = domainSnippet.Replace("Domain=", string.Empty);
                    }

                    string protocol = string.Empty;
                    var protocolSnippet = connArr.Where(x => x.StartsWith("Protocol=")).FirstOrDefault();
                    if (!string.IsNullOrEmpty(protocolSnippet))
                    {
                        protocol = protocolSnippet.Replace("Protocol=", string.Empty);
                    }

                    string networkAddress = string.Empty;
                    var addressSnippet = connArr.Where(x => x.StartsWith("Address=")).FirstOrDefault();
                    if (!string.IsNullOrEmpty(addressSnippet))
                    {
                        networkAddress = addressSnippet.Replace("Address=", string.Empty);
                    }

                    string port = string.Empty;
                    var portSnippet = connArr.Where(x => x.StartsWith("Port=")).FirstOrDefault();
                    if (!string.IsNullOrEmpty(portSnippet))
                    {
                        port = portSnippet.Replace("Port=", string.Empty);
                    }

                    server.Connect(authenticationType, username, password, domain, protocol, networkAddress, port, "", false);

                    _instance = server.LogInToVaultAdministrative(vaultGUID);
                    // Recorded only after login succeeds, so a failed Connect leaves the old
                    // settings in place and the next access tries again.
                    _instanceSettings = ConnectionStringSettings;

                    // Caching defaults to off and is read on each connection, so UseObjectCaching
                    // reports false until SingleInstance has been accessed.
                    bool useCache = false;

                    var useCacheSnippet = connArr.Where(x => x.StartsWith("UseObjectCaching=")).FirstOrDefault();
                    if (!string.IsNullOrEmpty(useCacheSnippet))
                    {
                        // Convert.ToBoolean accepts "true" or "false" in any letter case and
                        // throws FormatException for other text.
                        useCache = Convert.ToBoolean(useCacheSnippet.Replace("UseObjectCaching=", string.Empty));
                    }

                    _useObjectCaching = useCache;
                }

                return _instance;
            }
        }
    }
}
