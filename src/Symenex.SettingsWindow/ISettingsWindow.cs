using System;

namespace Symenex.SettingsWindow
{
    /// <summary>
    /// INTERFACE: ISettingsWindow
    /// USAGE: A settings window that tells when the user saved.
    /// </summary>
    public interface ISettingsWindow
    {
        event EventHandler SettingsSaved;
    }
}
