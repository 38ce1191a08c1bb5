using Bririnor;

namespace App.Client
{
    /// <summary>
    /// Opt-out texts for advertising and election messages (header, footer, free 080 number).
    /// </summary>
    public class SmsGuide
    {
        public bool IsLoaded { get; private set; }
        public string AdTop { get; private set; }
        public string AdBottom { get; private set; }
        public string AdFree080 { get; private set; }
        public string ElectionTop { get; private set; }
        public string ElectionBottom { get; private set; }
        public string ElectionFree080 { get; private set; }

        public void ApplyGuide(SmsGuideResponseData data)
        {
            AdTop = data.AdInfo?.Top;
            AdBottom = data.AdInfo?.Bottom;
            AdFree080 = data.AdInfo?.Free080;
            ElectionTop = data.ElectionInfo?.Top;
            ElectionBottom = data.ElectionInfo?.Bottom;
            ElectionFree080 = data.ElectionInfo?.Free080;
            IsLoaded = true;
        }
    }
}
