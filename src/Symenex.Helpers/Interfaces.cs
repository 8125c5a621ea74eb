using System;

namespace Symenex.Helpers.Interfaces
{
    /// <summary>
    /// DELEGATE: CloseEventHandler
    /// USAGE: Raised once when the object's document is closed.
    /// </summary>
    public delegate void CloseEventHandler(object sender, EventArgs e);

    /// <summary>
    /// INTERFACE: ICloseable
    /// USAGE: An object that tells when its document closes.
    /// </summary>
    public interface ICloseable
    {
        event CloseEventHandler Close;
    }
}
