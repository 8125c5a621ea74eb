using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;

namespace Symenex.IQ.Build
{
    /// <summary>
    /// CLASS: DataResult
    /// USAGE: The results of one analysis (report): its top-level groups, each with its children,
    /// the same groups as an observable list for a panel, and the delegates a panel calls.
    /// </summary>
    public class DataResult : IDisposable
    {
        private readonly Dispatcher _dispatcher;
        private readonly ObservableCollection<GroupWordsIQ> _resultsWatch = new ObservableCollection<GroupWordsIQ>();

        public DataResult(string stringDataType, Dispatcher dispatcher)
        {
            DataType = stringDataType;
            Header = stringDataType;
            _dispatcher = dispatcher;
            Results = new Dictionary<GroupWordsIQ, GroupWordsIQ>();
            DataDelegates = new Dictionary<int, Dictionary<string, object[]>>();
            FirstLoad = true;
            Gui = true;
        }

        public string DataType { get; private set; }
        public string Header { get; set; }
        public bool FirstLoad { get; set; }
        public bool Gui { get; set; }
        public Dictionary<GroupWordsIQ, GroupWordsIQ> Results { get; private set; }
        public object ResultsWatch { get { return _resultsWatch; } }
        public Dictionary<int, Dictionary<string, object[]>> DataDelegates { get; private set; }

        /// <summary>
        /// FUNCTION: SetResults
        /// USAGE: Replaces the results with the given top-level groups.
        /// </summary>
        public void SetResults(IEnumerable<GroupWordsIQ> groups)
        {
            Reset();
            foreach (GroupWordsIQ group in groups)
            {
                AddTopLevel(group);
            }
        }

        public void Reset()
        {
            Results.Clear();
            RunOnDispatcher(() => _resultsWatch.Clear());
        }

        /// <summary>
        /// FUNCTION: MoveGroupWordsIQFromLevelZeroToOne
        /// USAGE: Moves a top-level group under the word-less group whose text is the tag, made when missing.
        /// </summary>
        public bool MoveGroupWordsIQFromLevelZeroToOne(string stringTag, GroupWordsIQ group)
        {
            if (!Results.ContainsKey(group))
            {
                return false;
            }
            RemoveTopLevel(group);
            GroupWordsIQ groupTag = Results.Keys.FirstOrDefault(g => g.Words.Count == 0 && g.Text == stringTag);
            if (groupTag == null)
            {
                groupTag = new GroupWordsIQ(stringTag, stringTag, _dispatcher);
                AddTopLevel(groupTag);
            }
            groupTag.AddChild(group);
            return true;
        }

        /// <summary>
        /// FUNCTION: MoveGroupWordsIQFromLevelOneToZero
        /// USAGE: Moves a group from under its parent back to the top level.
        /// </summary>
        public bool MoveGroupWordsIQFromLevelOneToZero(GroupWordsIQ group)
        {
            if (group.Parent == null || group.LevelDeep != 1)
            {
                return false;
            }
            group.Parent.RemoveChild(group);
            AddTopLevel(group);
            return true;
        }

        public void Dispose()
        {
            Reset();
            DataDelegates.Clear();
        }

        private void AddTopLevel(GroupWordsIQ group)
        {
            group.DataResult = this;
            foreach (GroupWordsIQ child in group.Children.Values)
            {
                child.DataResult = this;
            }
            Results[group] = group;
            RunOnDispatcher(() => _resultsWatch.Add(group));
        }

        private void RemoveTopLevel(GroupWordsIQ group)
        {
            Results.Remove(group);
            RunOnDispatcher(() => _resultsWatch.Remove(group));
        }

        private void RunOnDispatcher(Action action)
        {
            if (_dispatcher == null || _dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                _dispatcher.BeginInvoke(action);
            }
        }
    }

    /// <summary>
    /// CLASS: DataResultDated
    /// USAGE: A cached result with the time it was made.
    /// </summary>
    public class DataResultDated
    {
        public DataResultDated(DataResult dataResult)
        {
            DataResultData = dataResult;
            Created = DateTime.Now;
        }

        public DataResult DataResultData { get; private set; }
        public DateTime Created { get; private set; }
    }

    /// <summary>
    /// CLASS: DescriptionIQ
    /// USAGE: Where a set of definitions comes from, such as a linked document, with its definitions.
    /// </summary>
    public class DescriptionIQ
    {
        private readonly List<GroupWordsIQ> _listDefinitions = new List<GroupWordsIQ>();

        public DataObjectIQ DataObjectIQ { get; set; }
        public string PatternPrefix { get; set; }
        public string PatternSuffix { get; set; }
        public bool Linked { get; set; }
        public string DocumentId { get; set; }
        public eDescriptionType DescriptionType { get; set; }
        public eDescriptionSubType DescriptionSubtype { get; set; }

        public List<GroupWordsIQ> Definitions { get { return _listDefinitions; } }

        /// <summary>
        /// FUNCTION: AddDefinitionLock
        /// USAGE: Adds the definition; locked comes back true when this description already holds
        /// a definition of the same text, which then stays the one in force.
        /// </summary>
        public void AddDefinitionLock(GroupWordsIQ group, ref bool boolLocked)
        {
            boolLocked = _listDefinitions.Any(d => d.Text == group.Text);
            _listDefinitions.Add(group);
        }
    }
}
