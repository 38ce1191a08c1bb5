/*
 * Declares the contract for an application-information object (names, paths, host list, page
 * addresses, host lookup, port selection and status text), together with the delegates and enums
 * that client code uses for progress, status, screen-area and notification callbacks. Every member
 * here is a signature or a named constant.
 */
namespace App.Client
{
    using System;
    using System.Collections.Generic;

    public interface IAppInfo
    {
        string AppName { get; }
        string AppVersion { get; }
        string AppPath { get; }
        string AppRegistryName { get; }

        List<HostEntry> HostList { get; set; }
        string MainHostName { get; }

        string BasePath { get; }

        string HomePage { get; }
        string HomePageAddressBook { get; }

        string HelpUrl { get; }
        string NoticeUrl { get; }
        string RegisterUrl { get; }
        string FindIDUrl { get; }
        string FindPWUrl { get; }

        string GetHostAddress();

        void SetPort(int portIndex);

        string GetStatus();
    }

    public delegate void ProgressHandler(object instance, long bytesRead, long totalBytes);

    public enum DisplayMode
    {
        Primary = 0,
        PrimaryAlt = 1,
        Secondary = 2,
        SecondaryAlt = 3
    }

    public delegate void StatusHandler(DisplayMode mode, string message);

    /// <summary>
    /// Members start at 1, so default(ChoiceOption), which is 0, matches no named member.
    /// </summary>
    public enum ChoiceOption
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Fifth = 5,
        Sixth = 6,
    }

    /// <summary>
    /// Each member's value equals the port it names, so casting a member to int gives that port
    /// number.
    /// </summary>
    public enum PortNumber
    {
        Port0 = 0,
        Port7000 = 7000,
        Port8000 = 8000,
        Port8888 = 8888,
        Port9000 = 9000,
        Port9999 = 9999,
        Port10000 = 10000,
        Port10001 = 10001,
        Port11000 = 11000,
        Port11001 = 11001,
    }

    public delegate void RegionHandler(System.Drawing.Rectangle area);

    public delegate void NotifyHandler(object sender, EventArgs e);

    /// <summary>
    /// The default value, 0, is Disabled.
    /// </summary>
    public enum SyncOption
    {
        Disabled = 0,
        Enabled = 1,
        Forced = 2,
    }

    public delegate void Callback();
}
