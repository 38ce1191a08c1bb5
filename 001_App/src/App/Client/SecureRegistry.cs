using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace App.Client
{
    /// <summary>
    /// Values under HKCU\keyPath kept as JSON encrypted for the current user (binary values).
    /// </summary>
    public static class SecureRegistry
    {
        public static T LoadEncrypted<T>(string keyPath, string valueName)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
                {
                    byte[] data = key?.GetValue(valueName) as byte[];
                    if (data == null) return default(T);
                    byte[] plain = ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser);
                    return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(plain));
                }
            }
            catch (Exception e)
            {
                AppState.LogError("SecureRegistry : Load " + valueName + " : " + e.Message);
                return default(T);
            }
        }

        public static void SaveEncrypted<T>(string keyPath, string valueName, T value)
        {
            byte[] plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));
            byte[] data = ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                key.SetValue(valueName, data, RegistryValueKind.Binary);
            }
        }
    }
}
