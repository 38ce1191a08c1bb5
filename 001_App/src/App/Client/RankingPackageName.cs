using Microsoft.Win32;

namespace App.Client
{
    /// <summary>
    /// Makes the host program's embedded web browser control render as IE11 (edge mode).
    /// </summary>
    public static class RankingPackageName
    {
        const string FeatureKey = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

        public static void Register(string exeFileName)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(FeatureKey))
            {
                key.SetValue(exeFileName, (int)PortNumber.Port11001, RegistryValueKind.DWord);
            }
        }
    }
}
