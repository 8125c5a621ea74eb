using System.Collections.Generic;
using System.Linq;

namespace Symenex.IQ.Build.SettingsAssistant
{
    /// <summary>
    /// CLASS: RecommendedReports
    /// USAGE: The reports recommended for the document.
    /// </summary>
    public class RecommendedReports : IRecommendedSettings
    {
        public RecommendedReports(List<string> listReports)
        {
            Reports = listReports;
        }

        public List<string> Reports { get; private set; }
    }

    /// <summary>
    /// CLASS: ReportsSettingsAssistant
    /// USAGE: Recommends the reports that apply to the document: each report of the settings data
    /// is run over the document's model, and those that find something are recommended. It runs
    /// on its own when the settings assistant is enabled.
    /// </summary>
    public class ReportsSettingsAssistant : ISettingsAssistant
    {
        public bool IsRun(DataObjectIQ dataObjectIQ)
        {
            return dataObjectIQ.SettingsAssistantEnabled;
        }

        public IRecommendedSettings Run(DataObjectIQ dataObjectIQ, DocumentIQ documentIQ)
        {
            Dictionary<string, DataResultDated> dictionaryResults = new Dictionary<string, DataResultDated>();
            Filters filters = new Filters(null, documentIQ, null);
            foreach (string stringReport in DataObjectIQ.Reports)
            {
                filters.CreateDataResult(dictionaryResults, stringReport, stringReport, null);
            }
            new PreProcess(null).Process(dictionaryResults, filters.FilteringObjects, documentIQ, dataObjectIQ, null, null);
            filters.Process(dictionaryResults, documentIQ, dataObjectIQ, null);
            return new RecommendedReports(dictionaryResults.Where(pair => pair.Value.DataResultData.Results.Count > 0).Select(pair => pair.Key).ToList());
        }
    }
}
