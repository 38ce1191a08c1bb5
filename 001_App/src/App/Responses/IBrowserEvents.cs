/*
 * Declares, for COM interop, the event side of a browser control's DWebBrowserEvents2 interface,
 * exposing only its BeforeNavigate2 event for handlers to subscribe to.
 */
using System.Runtime.InteropServices;

namespace App.Responses
{
    [ComImport]
    [Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
    [ComEventInterface(typeof(DWebBrowserEvents2), typeof(DWebBrowserEvents2))]
    [TypeIdentifier("eab22ac0-30c1-11cf-a7eb-0000c05bae0b", "SHDocVw.DWebBrowserEvents2_Event")]
    public interface IBrowserEvents
    {
        event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
    }
}
