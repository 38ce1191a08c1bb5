namespace App.Responses
{
    /// <summary>
    /// Raised before the browser control navigates; setting Cancel stops the navigation.
    /// </summary>
    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel);
}
