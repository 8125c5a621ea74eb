namespace Symenex.IQ.Build
{
    public enum eDescriptionType
    {
        Undefined,
        LinkedDocumentTerms,
        SourceWithEdition,
        TableWithSourceWithEdition
    }

    public enum eDescriptionSubType
    {
        Undefined,
        TableBody
    }

    public enum eGroupWordsIQType
    {
        NotAssigned,
        Definition,
        Use
    }

    /// <summary>
    /// ENUM: eCompareTypeSpacesHyphenes
    /// USAGE: How spaces and hyphens count when texts are compared; SpaceHyphen_nvt keeps them as they are.
    /// </summary>
    public enum eCompareTypeSpacesHyphenes
    {
        SpaceHyphen_nvt
    }

    /// <summary>
    /// ENUM: eSideFilterRegexProcessingScope
    /// USAGE: Which end of a group, or which neighbour, a side filter looks at.
    /// </summary>
    public enum eSideFilterRegexProcessingScope
    {
        Rule_Left_Beginning_Pattern,
        Rule_Right_Ending_Pattern,
        Rule_Left_Ending_Pattern,
        Rule_Right_Beginning_Pattern,
        Rule_Right_Ending_Phrase,
        Rule_Left_Beginning_Phrase,
        Proximity_Left,
        Proximity_Right
    }

    /// <summary>
    /// ENUM: eSideFilterType
    /// USAGE: The kinds of side filter in the settings data (DataObjectIQ.SideFilters).
    /// </summary>
    public enum eSideFilterType
    {
        Application_Settings,
        CheckSpellingSecondary,
        SmartTagExclusionList
    }

    /// <summary>
    /// ENUM: eSideFilterTriggersCollectionType
    /// USAGE: The kinds of trigger collection under a side filter tag.
    /// </summary>
    public enum eSideFilterTriggersCollectionType
    {
        IQGuiAction,
        GroupWords,
        TriggerWord
    }
}
