namespace Symenex.IQ.Build.SettingsAssistant
{
    /// <summary>
    /// INTERFACE: IRecommendedSettings
    /// USAGE: What a settings assistant recommends for the document.
    /// </summary>
    public interface IRecommendedSettings
    {
    }

    /// <summary>
    /// INTERFACE: ISettingsAssistant
    /// USAGE: Looks at the document's model and recommends settings for it.
    /// </summary>
    public interface ISettingsAssistant
    {
        bool IsRun(DataObjectIQ dataObjectIQ);
        IRecommendedSettings Run(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ);
    }
}
