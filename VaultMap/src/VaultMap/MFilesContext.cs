/*
 * Selects which configured vault the static SystemVault uses and forwards add, update and delete
 * calls to ObjectHelper. Dispose only sets a flag and does not release the vault connection.
 */
using System;
using System.Collections.Generic;
using VaultMap.Helpers;

namespace VaultMap
{
    public class MFilesContext : IDisposable
    {
        public MFilesContext(string connectionStringSettingsName)
        {
            // The setting is static, so creating a second context with another name switches all
            // existing contexts to that vault.
            SystemVault.ConnectionStringSettings = connectionStringSettingsName;
        }

        public long Add(object obj)
        {
            // Add and Update share SaveObject, differing only in the flag; only Add returns its
            // long result.
            return VaultMap.Helpers.ObjectHelper.SaveObject(true, obj);
        }

        public void Update(object obj)
        {
            VaultMap.Helpers.ObjectHelper.SaveObject(false, obj);
        }

        public void Delete(object obj)
        {
            VaultMap.Helpers.ObjectHelper.DeleteObject(obj);
        }

        public void UpdateObjects(Type objectType, Dictionary<int, object> objectsToSaveByID)
        {
            VaultMap.Helpers.ObjectHelper.UpdateObjects(objectsToSaveByID, objectType);
        }

        #region IDisposable Support
        private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
