using System;

namespace Symenex.IQ.Build
{
    public delegate void Function_Void_NP();
    public delegate void Function_Void_1P_Bool(bool value);
    public delegate void Function_Void_1P_String(string value);
    public delegate bool Function_Bool_1P_String(string value);
    public delegate void Function_Void_2P_String_String(string value1, string value2);
    public delegate void Function_Void_1P_GroupWordsIQ(GroupWordsIQ groupWordsIQ);
    public delegate bool Function_Bool_1P_GroupWordsIQ(GroupWordsIQ groupWordsIQ);
    public delegate void Function_Void_2P_GroupWordsIQ_GroupWordsIQ(GroupWordsIQ groupWordsIQ1, GroupWordsIQ groupWordsIQ2);

    /// <summary>
    /// DELEGATE: IQ_ActionRequestInfo
    /// USAGE: The model asks its host (the Word extension) for information or an action on the document.
    /// </summary>
    public delegate void IQ_ActionRequestInfo(object sender, IQEventArgs e);

    /// <summary>
    /// DELEGATE: IQ_GuiActionRequest
    /// USAGE: The model asks its host to reload or rerun the analysis.
    /// </summary>
    public delegate void IQ_GuiActionRequest(object sender, IQGuiOperation e);

    /// <summary>
    /// CLASS: ProcessHelpers
    /// USAGE: Shared state of the running analysis. Abort is set by a Cancel and read by every long loop.
    /// </summary>
    public static class ProcessHelpers
    {
        private static volatile bool _boolAbort;

        public static bool Abort
        {
            get { return _boolAbort; }
            set { _boolAbort = value; }
        }
    }

    /// <summary>
    /// CLASS: HelperIQ
    /// USAGE: Home of the analysis helpers; named by the extension only.
    /// </summary>
    public static class HelperIQ
    {
    }
}
