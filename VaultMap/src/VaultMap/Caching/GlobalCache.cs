namespace VaultMap.Caching
{
    // Global application-wide provider for a InMemory cache.
    internal class GlobalCache
    {
        /// <summary>
        /// Created lazily; the outer null check skips the lock once the instance exists.
        /// </summary>
        static CacheService _instance = null;
        private static readonly object thisLock = new object();

        internal static CacheService SingleInstance
        {
            get
            {
                if (_instance == null)
                {
                    CreateGlobalCacheInstance();
                }
                return _instance;
            }
        }

        internal static void CreateGlobalCacheInstance()
        {
            // When there are 2 or 3 'cache miss' threads. We want them to queue here, not try to set the instance again.
            lock (thisLock)
            {
                // Checked again inside the lock because a thread that waited may find the instance
                // already created.
                if (_instance == null)
                {
                    _instance = new CacheService();
                }
            }
        }
    }
}
